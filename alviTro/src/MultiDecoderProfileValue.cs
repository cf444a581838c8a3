/*
 * Plain holder for one multi-decoder entry: a name and two comments, defaulting to empty strings,
 * with a bracketed text form.
 */
using System;

namespace cytaRio.Shared
{
    public class MultiDecoderProfileValue
    {
        #region properties

        public string Name { get; set; }
        public string Comment1 { get; set; }
        public string Comment2 { get; set; }
        
        #endregion //properties

        #region constructor
        public MultiDecoderProfileValue() : this(String.Empty, String.Empty, String.Empty)
        {
        }

        public MultiDecoderProfileValue(string name, string comment1, string comment2)
        {
            Name = name;
            Comment1 = comment1;
            Comment2 = comment2;
        }
        #endregion //constructor
        #region base stuff

        /// <summary>
        /// Example: name A with empty comments gives Name=[A]; Comment1=[]; Comment2=[].
        /// </summary>
        public override string ToString()
        {
            return "Name=[" + Name + "]; Comment1=[" + Comment1 + "]; Comment2=[" + Comment2 + "]";
        }

        #endregion
    }
}
