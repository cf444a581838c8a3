/*
 * Resolves the text encoding for a chars-to-text conversion from the first argument, given either
 * as an encoding name or as a numeric code page. It then sizes a byte buffer holding one encoded
 * character for each remaining argument. An unknown encoding, or one whose single-character size
 * is not 1, 2 or 4 bytes, raises an exception with a localized message.
 */
using qualelia.Expressions.Data;
using qualelia.Utility;
using System;
using System.Text;

namespace qualelia.Expressions.Functions
{
    internal class CharsToTextFunction : ExpressionFunction
    {
        public CharsToTextFunction(FunctionInfo info) : base(info) { }

        Encoding encoding = null;
        byte[] buffer = null;
        int nVals = 0;
        int bytesPerChar = 0;

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            encoding = null;
            int codepage;
            ITextChannelDataIterator textsig = arguments[0] as ITextChannelDataIterator;
            if (textsig != null)
            {
                string textCodePage = textsig.CurrentString;
                // Text that parses as an integer is used as a code page below; any other text is
                // looked up as an encoding name.
                if (!int.TryParse(textCodePage, out codepage))
                {
                    try
                    {
                        encoding = Encoding.GetEncoding(textCodePage);
                    }
                    catch (System.ArgumentException)
                    {
                        throw new Exception(Localizer.Format("UnsupportedEncoding", textCodePage));
                    }
                }
            }
            else
                codepage = (int)arguments[0].CurrentDouble;

            if (encoding == null)
            {
                try
                {
                    encoding = Encoding.GetEncoding(codepage);
                }
                catch (ArgumentException)
                {
                    throw new Exception(Localizer.Format("UnsupportedCodePage", codepage));
                }
            }

            nVals = arguments.Length - 1;
            // Measures the bytes of a single NUL character and uses that as the fixed width of
            // every character slot in the buffer; for UTF-16 this is 2.
            bytesPerChar = encoding.GetByteCount(new char[1]);
            if (bytesPerChar != 1 && bytesPerChar != 2 && bytesPerChar != 4)
                throw new Exception(Localizer.Format("UnsupportedEncoding", encoding.EncodingName));
            // One slot per value argument: for example, 3 value arguments with a 2-byte encoding
            // give a 6-byte buffer.
            buffer = new byte[nVals * bytesPerChar];
        }
    }
}
