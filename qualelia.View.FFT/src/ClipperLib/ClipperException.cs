/*
 * Exception type that carries only a message string for ClipperLib errors.
 */
using System;

namespace ClipperLib
{
    internal class ClipperException : System.Exception
    {
        public ClipperException(string description) : base(description) { }
    }
} //end ClipperLib namespace
