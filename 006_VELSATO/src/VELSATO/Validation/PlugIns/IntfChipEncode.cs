/*
 * Declares a plug-in contract for reading a key and data from a chip, fetching data by key through
 * a web service, and writing the card.
 */
using System;
using VELSATO.RFID;
using VELSATO.WebService;

namespace VELSATO.Validation.PlugIns
{
    public interface IntfChipEncode
    {
        int ReadDatabaseSelector(BasicChipReader reader, ref String key);
        int ReadDataFromChip(BasicChipReader reader, ref BasicDataList data);

        int ReadDatabase(BasicWebService service, String key, ref BasicDataList data);
        int WriteChipCard(BasicChipReader reader, ref BasicWebService service, ref BasicDataList dataChip);

    }
}
