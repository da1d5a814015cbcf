// Stand-in for the EXIF extractor of the Fennovia.EXIF code (its Rational.cs is in src/VELSATO/Fennovia/EXIF; the extractor is not):
// only what CardCreator calls, read from the image's System.Drawing property items.
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;

namespace Fennovia.EXIF
{
    public class EXIFextractor
    {
        private static readonly Hashtable TagNames = new Hashtable { { 0x0112, "Orientation" } };
        private readonly Hashtable properties = new Hashtable();

        /// <summary>
        /// Reads the known tags of bmp; sp is the separator of multi-value texts.
        /// </summary>
        public EXIFextractor(ref Bitmap bmp, string sp)
        {
            foreach (PropertyItem p in bmp.PropertyItems)
            {
                string name = TagNames[p.Id] as string;
                if (name != null && p.Type == 3 && p.Len >= 2)
                    properties[name] = BitConverter.ToUInt16(p.Value, 0);
            }
        }

        public object this[string index]
        {
            get { return properties[index]; }
        }
    }
}
