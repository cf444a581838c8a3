/*
 * A StreamReader that can keep its stream open: when CloseStream is false, disposal passes
 * disposing=false to the base, which then leaves the stream open.
 */
using System.Text;
using System.IO;

namespace qualelia.Utility
{
    public class StreamReaderWithOptionalClose : StreamReader
    {
        public StreamReaderWithOptionalClose(Stream stream, Encoding encoding)
            : base(stream, encoding)
        {
            CloseStream = true;
        }

        public bool CloseStream
        {
            get;
            set;
        }

        protected override void Dispose(bool disposing)
        {
            if (!CloseStream)
                disposing = false;
            base.Dispose(disposing);
        }
    }
}
