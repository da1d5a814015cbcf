/*
 * Defines the kinds of record item and the output formats, where several names are aliases sharing
 * one numeric value.
 */
namespace VELSATO
{
    public enum RecordItemType
    {
        Text = 0,
        Base64Image = 1,
        BasicTypeEntry = 2,
        /// <summary>
        /// Rec and ImageData equal Text and Base64Image, so a switch cannot list both an alias and
        /// its target.
        /// </summary>
        Rec = Text,
        ImageData = Base64Image
    }

    public enum RecordOutputType
    {
        XML = 0,
        XMLwithType = 1,
        XMLwithValueAttribute = 2,
        /// <summary>
        /// NoType and WithoutType both equal XML, and WithType equals XMLwithType.
        /// </summary>
        NoType = XML,
        WithoutType = XML,
        WithType = XMLwithType
    }
}
