/*
 * Sends a one-character command over a serial port (8 data bits, no parity, one stop bit) and
 * reports whether the device answered with 'c'. Failures at any step, whether opening, writing or
 * a read timeout, give false rather than an exception.
 */
using System;
using System.IO.Ports;             // System.IO.Ports muss References hinzugefügt werden

namespace VELSATO.Peripheral
{
    public static class HardwareReset
    {
        // Funktion versendet Schaltimpuls
        public static bool HWResetPrinter(string ComName, int Baudrate)
        {
            bool bRet = false;
            char[] InBuffer = new char[1];

            try
            {
                // Porteinstellungen vorbereiten
                SerialPort DCCPort = new SerialPort(ComName, Baudrate, Parity.None, 8, StopBits.One);
                // The timeout is in milliseconds and bounds the read below, so a silent device
                // yields false after about five seconds.
                DCCPort.ReadTimeout = 5000;		// Wenn Antwort länger als 5000ms keine Questkarte vorhanden	

                try
                {
                    // + + + DCC-Port öffnen  + + + + + 
                    DCCPort.Open();
                    // WriteLine appends the port's NewLine, so the device receives "r" plus a line
                    // end.
                    DCCPort.WriteLine("r");

                    // Zurückgesendetes Zeichen abholen
                    try
                    {
                        // A space is preset so that a timed-out read, whose exception is
                        // swallowed, fails the 'c' test.
                        InBuffer[0] = ' ';
                        DCCPort.Read(InBuffer, 0, 1);
                    }
                    catch
                    {
                        ;		// Return Timeout!
                    }
                    DCCPort.Close();
                    DCCPort.Dispose();
                    DCCPort = null;
                    if (InBuffer[0] == 'c')
                    {
                        bRet = true;
                    }
                    else
                    {
                        bRet = false;
                    }
                }
                catch
                {
                    bRet = false;
                }
            }
            catch
            {
                bRet = false;
            }
            return bRet;
        }
    }
}
