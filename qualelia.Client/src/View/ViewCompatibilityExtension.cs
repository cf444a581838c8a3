/*
 * Lets any view write its configuration into a general XmlWriter. SaveToXml prefers the IView3
 * overload, then passes an XmlTextWriter straight through. Otherwise it gives the view a new
 * XmlTextWriter whose bytes go into XmlStream, a write-only stream that turns them back into
 * characters and writes them raw into the target writer.
 */
using System;
using System.IO;
using System.Xml;

namespace qualelia.Client.View
{
    public static class ViewCompatibilityExtension
    {
        private class XmlStream : Stream
        {
            private readonly XmlWriter xmlOut;
            private long length;

            public XmlStream(XmlWriter xmlOut)
            {
                this.xmlOut = xmlOut;
                length = 0;
            }

            public override bool CanRead => false;

            public override bool CanSeek => false;

            public override bool CanWrite => true;

            /// <summary>
            /// Length and Position both report the total number of bytes written.
            /// </summary>
            public override long Length => length;

            public override long Position
            {
                get => length;
                set => throw new NotSupportedException();
            }

            public override void Flush()
            {
                xmlOut.Flush();
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                throw new NotSupportedException();
            }

            public override long Seek(long offset, SeekOrigin origin)
            {
                throw new NotSupportedException();
            }

            public override void SetLength(long value)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// The inner writer encodes UTF-16 little-endian without a byte order mark, so every 2
            /// bytes make one char: 8 bytes become 4 chars, copied bytewise, which lines up on a
            /// little-endian platform. WriteRaw adds them unescaped because the inner writer has
            /// already escaped them.
            /// </summary>
            public override void Write(byte[] buffer, int offset, int count)
            {
                char[] chars = new char[count / 2];
                Buffer.BlockCopy(buffer, offset, chars, 0, count);
                xmlOut.WriteRaw(chars, 0, chars.Length);
                length += count;
            }
        }

        public static void SaveToXml(this IView view, XmlWriter xmlOut)
        {
            if (view is IView3 view3)
                view3.SaveToXml(xmlOut);
            else if (xmlOut is XmlTextWriter writer)
                view.SaveToXml(writer);
            else
            {
                var stream = new XmlStream(xmlOut);
                // Disposing newWriter at the end of the block flushes its output through
                // XmlStream. XmlStream does not override disposal, so xmlOut stays open for the
                // caller.
                using (var newWriter = new XmlTextWriter(stream, new System.Text.UnicodeEncoding(false, false)))
                {
                    // Indentation follows the target writer's settings.
                    newWriter.Formatting = xmlOut.Settings.Indent ? Formatting.Indented : Formatting.None;
                    try
                    {
                        view.SaveToXml(newWriter);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }
        }
    }
}
