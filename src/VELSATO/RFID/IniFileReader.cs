/*
 * Acts as a chip reader without a device. Every operation returns 0 and touches nothing, except
 * ReadChipCardNumber, which puts a random 32-bit number, written as eight uppercase hex digits,
 * into _CardNrId.
 */
using System;

namespace VELSATO.RFID
{
  public class IniFileReader: BasicChipReader
  {
    #region INTERFACE:
    public IniFileReader()
    {
      _CardNrId=""; // empty
    }


    ~IniFileReader()
    {
    }

    public override int Open(string strPortName)
    {
      return 0;
    }

    public override int Close()
    {
      return 0;
    }

    public override int ReadChipCardNumber()
    {
      int eReturn = 0;

      // Seeded from the low 32 bits of the clock ticks. d lies in [0, 1), so d = 0.5 gives
      // 2147483647, shown as "7FFFFFFF", and the largest result stays below UInt32.MaxValue.
      uint n=UInt32.MaxValue ;
      Random r = new Random((int) DateTime.Now.Ticks );
      double d=r.NextDouble () ;
      UInt32 cardnr=(UInt32)(d*n);
      _CardNrId = cardnr.ToString("X08");

      
      return eReturn;
    }

    public override int SetAuthentificationData(BasicChipReaderData ChipreaderData)
    {
      return 0;
    }

    public override int AuthenticateToRead(byte BlockNr, char KeyType, byte KeyNumber)
    {
      return 0;
    }

    public override int AuthenticateToWrite(byte BlockNr, char KeyType, byte KeyNumber)
    {
      return 0;
    }

    public override int Open(VELSATO.Printer.BasicPrinter Printer)
    {
      return 0;
    }

    public override int Read(int iBlockNr, int NrOfBytes, ref byte[] bData)
    {
      return 0;
    }

    public override int Write(int iBlockNr, int NrOfBytes, byte[] bData)
    {
      return 0;
    }
    #endregion
  }
}
