/*
 * A StringWriter whose Encoding property reports the encoding passed to its constructor instead of
 * the default UTF-16.
 */
using System.Text;
using System.IO;


namespace VELSATO.Files
{
    public sealed class ExtentedStringWriter : StringWriter
    {
        private readonly Encoding stringWriterEncoding;
        public ExtentedStringWriter(StringBuilder builder, Encoding desiredEncoding) : base(builder)
        {
            this.stringWriterEncoding = desiredEncoding;
        }
        /// <summary>
        /// Only the reported encoding changes; the text still goes into the StringBuilder.
        /// </summary>
        public override Encoding Encoding
        {
            get
            {
                return this.stringWriterEncoding;
            }
        }
    }
}
