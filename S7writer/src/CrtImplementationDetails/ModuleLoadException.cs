using System;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using System.Runtime.ConstrainedExecution;
using System.Runtime.CompilerServices;

namespace CrtImplementationDetails
{
    [Serializable]
    internal class ModuleLoadException : System.Exception
    {
        /// <summary>
        /// This text marks a second failure raised while the first load failure was being handled.
        /// </summary>
        public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";
        protected ModuleLoadException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
        public ModuleLoadException(string message, System.Exception innerException) : base(message, innerException)
        {
        }
        public ModuleLoadException(string message) : base(message)
        {
        }
    }

    [Serializable]
    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

        private System.Exception nestedException;

        protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Reads the value under the same key that GetObjectData writes, so both must change
            // together.
            NestedException = (System.Exception)info.GetValue("NestedException", typeof(System.Exception));
            GC.KeepAlive(this);
        }

        public ModuleLoadExceptionHandlerException(string message, System.Exception innerException, System.Exception nestedException) : base(message, innerException)
        {
            NestedException = nestedException;
        }

        public System.Exception NestedException
        {
            get
            {
                return nestedException;
            }
            set
            {
                nestedException = value;
            }
        }

        public override string ToString()
        {
            string nestedText;
            string innerText;
            // Null parts become empty strings, so the format never prints "null" and never throws.
            if (InnerException != null)
            {
                innerText = InnerException.ToString();
            }
            else
            {
                innerText = string.Empty;
            }
            if (NestedException != null)
            {
                nestedText = NestedException.ToString();
            }
            else
            {
                nestedText = string.Empty;
            }
            object[] args = new object[4];
            string nestedArg;
            string innerArg;
            string messageArg;
            args[0] = GetType();
            if (Message != null)
            {
                messageArg = Message;
            }
            else
            {
                messageArg = string.Empty;
            }
            args[1] = messageArg;
            if (innerText != null)
            {
                innerArg = innerText;
            }
            else
            {
                innerArg = string.Empty;
            }
            args[2] = innerArg;
            if (nestedText != null)
            {
                nestedArg = nestedText;
            }
            else
            {
                nestedArg = string.Empty;
            }
            args[3] = nestedArg;
            // The output shows the type, the message, the primary exception and then the nested
            // one, each between marker lines.
            string result = string.Format(formatString, args);
            GC.KeepAlive(this);
            return result;
        }

        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // The base class data is written first, then the nested exception is stored under its
            // own key.
            info.AddValue("NestedException", NestedException, typeof(System.Exception));
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// Keeps cleanup handlers on a stack that runs them once when the domain unloads or the process
    /// exits.
    /// </summary>
    internal class ModuleUninitializer : System.Collections.Stack
    {
        private static object lockObject;

        internal static ModuleUninitializer _ModuleUninitializer;

        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            bool lockTaken = false;
            // The lock is taken inside a constrained region, and the flag records whether it was
            // acquired. The finally block therefore only releases a lock that is held.
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(lockObject, ref lockTaken);
                // The handler is prepared ahead of time, so it can run during unload without
                // further preparation.
                RuntimeHelpers.PrepareDelegate(handler);
                Push(handler);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(lockObject);
                }
            }
        }

        [SecurityCritical]
        static ModuleUninitializer()
        {
            // lockObject is created before the singleton, because the instance and its handlers
            // use it.
            lockObject = new object();
            _ModuleUninitializer = new ModuleUninitializer();
        }

        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            EventHandler handler = SingletonDomainUnload;
            // Both events are hooked, so the handlers run whether the domain unloads or the
            // process ends.
            AppDomain.CurrentDomain.DomainUnload += handler;
            AppDomain.CurrentDomain.ProcessExit += handler;
        }

        [SecurityCritical]
        [PrePrepareMethod]
        private void SingletonDomainUnload(object source, EventArgs arguments)
        {
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(lockObject, ref lockTaken);
                System.Collections.IEnumerator enumerator = GetEnumerator();
                try
                {
                    // A Stack enumerates last in first out, so the most recently added handler
                    // runs first.
                    while (enumerator.MoveNext())
                    {
                        ((EventHandler)enumerator.Current)(source, arguments);
                    }
                }
                finally
                {
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(lockObject);
                }
            }
        }
    }
}
