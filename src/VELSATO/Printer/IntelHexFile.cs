/*
 * Reads an Intel HEX file into a list of parsed lines, one IntelHexFileLine per text line in file
 * order, and records whether any line was an extended linear address record. Lines are parsed one
 * after another on the calling thread, which matters because the line parser carries the upper
 * address bits of the last such record into later lines.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace VELSATO.Printer {
    public class IntelHexFile {
        public enum eRecordType {
            DataRecord = 00, // Data
            EndOfFileRecord = 01, // End of File
            ExtendedSegmentAddressRecord = 02, // Extended Segment Address
            StartSegmentAddressRecord = 3, // Start Segment Address
            ExtendedLinearAddressRecord = 4, // Extended Linear Address
            StartLinearAddressRecord = 5, // Start Linear Address
        }; // enum eRecordType

        bool _Is32BitAdress = false;
        public bool Is32BitAddress {
            get { return _Is32BitAdress; }
        } // Is32BitAddress

        List<IntelHexFileLine> _HexFileLines;
        public List<IntelHexFileLine> HexFileLines { get { return _HexFileLines; } }

        string _Filename = "";
        public string Filename { get { return _Filename; } }

        public IntelHexFile() {
            _HexFileLines = new List<IntelHexFileLine>();
        } // IntelHexFile

        /// <summary>
        /// A missing file raises ArgumentException, and a failure to open it is rethrown as a plain
        /// Exception. A bad line stops loading but keeps the lines read so far, and a second call
        /// appends to the same list.
        /// </summary>
        public void LoadFile(string vsFilename) {
            if (!File.Exists(vsFilename)) {
                throw new ArgumentException(String.Format("Die Datei '{0}' existiert nicht", vsFilename));
            } // if

            _Filename = vsFilename;
            string line;
            FileStream fs;
            StreamReader sr;
            try {
                fs = new FileStream(vsFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                sr = new StreamReader(fs);
            } catch {
                throw new Exception(String.Format("Fehler beim Öffnen der Datei '{0}'", vsFilename));
            } // try/catch

            try {
                while (!sr.EndOfStream) {
                    line = sr.ReadLine();
                    IntelHexFileLine l = new IntelHexFileLine(line);
                    // One such record anywhere marks the whole file as 32-bit.
                    _Is32BitAdress |= l.Is32BitAddress;
                    _HexFileLines.Add(l);
                    System.Threading.Thread.Sleep(0);
                } // while 
            } catch (Exception ex) {
                throw ex;
            } finally {
                sr.Close();
                fs.Close();
            }  // try/catch
        } // LoadFile

    } // class IntelHexFile
} // namespace VELSATO.Printer
