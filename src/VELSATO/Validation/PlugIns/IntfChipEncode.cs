/*
 * Contract for chip-encoding plug-ins: read a key or data from a chip, read data through a web
 * service, and write a chip card; each returns an int.
 */
namespace VELSATO.Validation.PlugIns
{
    using VELSATO.RFID;
    using VELSATO.WebService;

    public interface IntfChipEncode
    {
        int ReadDatabaseSelector(BasicChipReader reader, ref string key);

        int ReadDataFromChip(BasicChipReader reader, ref BasicDataList data);

        int ReadDatabase(BasicWebService service, string key, ref BasicDataList data);

        int WriteChipCard(BasicChipReader reader, ref BasicWebService service, ref BasicDataList dataChip);
    }
}
