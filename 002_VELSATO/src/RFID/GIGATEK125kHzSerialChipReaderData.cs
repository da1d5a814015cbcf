/*
 * Adds nothing to MifareChipReaderData; the parameterless constructor only chains to the base
 * constructor.
 */
namespace VELSATO.RFID
{
  public class GIGATEK125kHzSerialChipReaderData : MifareChipReaderData
  {
    public GIGATEK125kHzSerialChipReaderData() : base()
    {
    }
  }
}
