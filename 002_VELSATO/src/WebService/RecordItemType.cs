/*
 * Marks a record item as plain text or a Base64 image.
 */
using System.Xml.Serialization;

namespace VELSATO.WebService
{
    #region Enumerations

    public enum RecordItemType
    {
        Text,
        Base64Image
    };

    #endregion
}
