/*
 * Describes a built-in expression function: its precedence, name, allowed argument count, result
 * type, prototype text, localized description and an optional help bitmap. The main constructor
 * builds the description from the resource id, then appends extra notes for text-handling
 * functions and for prototypes that contain '*'. The bitmap is loaded only on first access to
 * HelpImage. The static FillInParameterInPrototype replaces one quoted parameter in a prototype
 * string; cytaRioServerFunctionInfo reuses it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using qualelia.Utility;
using qualelia.Expressions.Plugin;

namespace qualelia.Expressions.Functions
{
	public class FunctionInfo: PluginFunctionInfo
	{
		public int Precedence;
		public string LowerName;
		public FunctionType type;
		private string helpImageName;
        private Image helpImage;

        /// <summary>
        /// Operator form: exactly two arguments and no flags, with the precedence supplied by the
        /// caller.
        /// </summary>
        public FunctionInfo(int pr, string n, FunctionType fType, ResultTypeEnum resType, string resId, string protoType)
            : this(pr, n, 2, 2, fType, resType, resId, protoType, 0) 
        { }

        /// <summary>
        /// Named-function form, which always uses precedence 8.
        /// </summary>
        public FunctionInfo(string n, int minA, int maxA, FunctionType fType, ResultTypeEnum resType, string resId, string protoType, FunctionFlags flags)
            : this(8, n, minA, maxA, fType, resType, resId, protoType, flags) 
        { }

        public FunctionInfo(int pr, string n, int minA, int maxA, FunctionType fType, ResultTypeEnum resType, string resId, string protoType, FunctionFlags flags) : base(n, minA, maxA, resType, protoType, resId)
		{
			Precedence = pr;
			Name = n;
			// Lowercase copy of the name, computed once here.
			LowerName = n.ToLower();
			MinArguments = minA;
			MaxArguments = maxA;
			type = fType;
			ResultType = resType;
            helpImage = null;
            helpImageName = null;
            Prototype = protoType;
            if (!string.IsNullOrEmpty(resId))
            {
                Description = Localizer.GetString(resId + ".Description");
                // The bitmap name is stored only if the resource exists, and loading waits until
                // HelpImage is read.
                if (Localizer.IsBitmapAvailable(resId + ".png"))
                    helpImageName = resId + ".png";
            }
            else
            {
                Description = "";
            }
			switch(fType)
			{
				case FunctionType.CompareText:
				case FunctionType.FindText:
				case FunctionType.ConcatText:
                case FunctionType.ReplaceText:
                case FunctionType.InsertText:
					// A description that already ends in CRLF gets one more CRLF; any other gets
					// two. Either way a blank line separates the note, so "Compares\r\n" becomes
					// "Compares\r\n\r\n" followed by the note.
					Description += (Description.EndsWith("\r\n") ? "\r\n" : "\r\n\r\n") + Localizer.GetString("StringLiteralInfo");
					break;
			}

            // Position 0 is excluded by the "> 0" test, so a prototype that begins with '*' gets
            // no note.
            if (Prototype.IndexOf('*') > 0)
                Description += (Description.EndsWith("\r\n") ? "\r\n" : "\r\n\r\n") + Localizer.GetString("StaticParametersInfo");

            Flags = flags;
        }


        public FunctionInfo Clone()
        {
            // The empty resource id skips the resource lookups. Any notes the constructor appends
            // are discarded when Description is overwritten with the source's text, which already
            // contains them. The loaded bitmap is not copied; the clone loads its own on first
            // access.
            FunctionInfo info = new FunctionInfo(Precedence, Name, MinArguments, MaxArguments, type, ResultType, string.Empty, Prototype, Flags);
            info.Description = Description;
            info.helpImageName = helpImageName;
            return info;
        }

        public void FillInParameterInPrototype(int parameterIndex, string newParameter)
        {
            Prototype = FillInParameterInPrototype(Prototype, parameterIndex, newParameter);
        }

        public Image HelpImage
        {
            get
            {
                // Returns null when no bitmap exists; otherwise the first call loads and caches
                // it.
                if (helpImageName == null)
                    return null;
                if (helpImage == null)
                {
                    helpImage = Localizer.GetBitmap(helpImageName);
                }
                return helpImage;
            }
        }

        /// <summary>
        /// After the first '(' the scan toggles between outside (state 1) and inside (state 2)
        /// single quotes, and each closing quote advances the parameter counter. The chosen span
        /// runs from its opening quote through its closing quote and is replaced whole. Example:
        /// "F('a','b')" with index 1 gives start 6 and end 9, so the result is "F('a',X)".
        /// </summary>
        public static string FillInParameterInPrototype(string prototype, int parameterIndex, string newParameter)
        {
            if (string.IsNullOrEmpty(prototype))
                return prototype;

            int nDividePos = prototype.IndexOf('(');
            if (nDividePos < 0)
                return prototype;

            const char text_marker = '\'';
            int state = 1;
            int startIndex = -1, endIndex = -1;
            int currIndex = 0;
            for (int i = nDividePos + 1; i < prototype.Length; i++)
            {
                if (prototype[i] == text_marker)
                {
                    if (state == 1)
                    {
                        if (currIndex == parameterIndex)
                            startIndex = i;
                        state = 2;
                    }
                    else //state == 2
                    {
                        state = 1;
                        if (currIndex == parameterIndex)
                            endIndex = i + 1;
                        currIndex++;
                    }
                }
            }

            // If the parameter is missing or its quote never closes, an index stays -1 and the
            // prototype is returned unchanged.
            if (startIndex < 0 || startIndex >= prototype.Length)
                return prototype;
            if (endIndex < 0 || endIndex > prototype.Length)
                return prototype;

            if (endIndex <= startIndex)
                return prototype;

            int diff = endIndex - startIndex;
            return prototype.Remove(startIndex, diff).Insert(startIndex, newParameter);
        }
	}



}
