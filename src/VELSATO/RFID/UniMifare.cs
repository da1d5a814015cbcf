/*
 * Reads and writes a fixed layout of named fields on a Mifare Classic card through a
 * MifarePCSCReader. InitializeSysData sets the default keys and defines where each field sits:
 * data in blocks 4 to 6, sector trailers in blocks 3 and 7. It also creates the _DataFields list
 * that DecodeCard fills and EncodeCard reads. The active key set is shared state:
 * SetToTransportKeys and SetToCustomerKeys rebuild the key list in _MfSysData and push it to the
 * reader, and every later read or write uses whichever set was pushed last. EncodeCard rewrites
 * both trailers to transport keys and then to customer keys, and writes the data blocks only after
 * the customer trailers succeed, each block only if the previous write returned 0.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;
using System.Threading;


namespace VELSATO.RFID
{
    public class UniMifare : BasicMifareApp
    {
        #region Fields

        /// <summary>
        /// Customer keys as hex text; index 0 goes into the trailer written to block 3 and index 1
        /// into block 7. They can only be set from outside, and InitializeSysData gives them
        /// defaults.
        /// </summary>
        protected string _CustomerKeyA0;
        protected string _CustomerKeyB0;
        protected string _CustomerKeyA1;
        protected string _CustomerKeyB1;
        #endregion

        #region Properties

        public string CustomerKeyA0
        {
            set { _CustomerKeyA0 = value; }
        }

        public string CustomerKeyB0
        {
            set { _CustomerKeyB0 = value; }
        }

        public string CustomerKeyA1
        {
            set { _CustomerKeyA1 = value; }
        }

        public string CustomerKeyB1
        {
            set { _CustomerKeyB1 = value; }
        }


        #endregion

        #region Constructors
        
        /// <summary>
        /// Without a reader, the SetToTransportKeys call inside InitializeSysData does nothing, and
        /// DecodeCard and EncodeCard return -1.
        /// </summary>
        public UniMifare()
        {
            _Reader = null;
            InitializeSysData();
        }

        /// <summary>
        /// _Reader is assigned before InitializeSysData so that its SetToTransportKeys call reaches
        /// the reader; the key set is then pushed once more.
        /// </summary>
        public UniMifare(MifarePCSCReader Reader)
        {
            _Reader = Reader;
            InitializeSysData();
            _Reader.SetAuthentificationData(_MfSysData);
        }
        #endregion

        #region Overrides

        // reads a single data field with the customer keys
        public override KeyValuePair<string, byte[]> ReadCardData(string DataField)
        {
            // Reads one field, defined by name in InitializeSysData, with the customer keys
            // active; a non-zero reader code gives the name paired with null data.
            byte[] data = new byte[16];
            SetToCustomerKeys();
            int returncode = _Reader.ReadData(DataField, ref data);
            if (returncode != 0)
            {
                data = null;
            }
            KeyValuePair<string, byte[]> result = new KeyValuePair<string, byte[]>(DataField, data);
            return result;
        }

        /// <summary>
        /// Clears every field first. With a reader holding a card, it stores the trimmed UID and
        /// then reads the R_ fields in order. Each read runs only while all earlier ones returned
        /// 0, so the first failure stops the rest, leaves their fields null and becomes the result;
        /// -1 means no reader or no card.
        /// </summary>
        public override int DecodeCard()
        {

            int returncode = -1;
            
            // reset datafields
            foreach (BasicTypeEntry b in _DataFields)
            {
                b.Value = null;
            }

            // Check if there is an reader with card
            if (_Reader != null && _Reader.CardInReader)
            {
                // read UID
                _DataFields.Find(x => x.Name == "UID").Value = _Reader.CardNrId.Trim();

                byte[] v = new byte[16];
                string s;

                // The R_ definitions name key type A, so the customer key set must be pushed
                // before these reads.
                SetToCustomerKeys();

                returncode = _Reader.ReadData("R_MAT_NR", ref v);
                if (returncode == 0)
                {
                    // Takes the first 10 characters and trims the left padding that EncodeMatNr
                    // adds, so "     12345" becomes "12345".
                    _DataFields.Find(x => x.Name == "MAT_NR").Value = Encoding.ASCII.GetString(v).Substring(0, 10).Trim();
                }

                if (returncode == 0)
                {
                    v = new byte[16];
                    returncode = _Reader.ReadData("R_UNI_CODE", ref v);
                    if (returncode == 0)
                    {
                        _DataFields.Find(x => x.Name == "UNI_CODE").Value = Encoding.ASCII.GetString(v).Substring(0, 1).Trim();
                    }
                }

                if (returncode == 0)
                {
                    v = new byte[16];
                    returncode = _Reader.ReadData("R_LFD_NR", ref v);
                    if (returncode == 0)
                    {
                        // Parsed to Int16 to match the Int16Entry for LFD_NR. No try surrounds
                        // this parse, so text that is not a number throws FormatException out of
                        // DecodeCard.
                        _DataFields.Find(x => x.Name == "LFD_NR").Value = Convert.ToInt16(Encoding.ASCII.GetString(v));
                    }
                }

                if (returncode == 0)
                {
                    v = new byte[16];
                    returncode = _Reader.ReadData("R_CARD_TYPE", ref v);
                    if (returncode == 0)
                    {
                        _DataFields.Find(x => x.Name == "CARD_TYPE").Value = Encoding.ASCII.GetString(v).Substring(0,3).Trim();
                    }
                }

                if (returncode == 0)
                {
                    v = new byte[16];
                    returncode = _Reader.ReadData("R_GEB_DAT", ref v);
                    if (returncode == 0)
                    {
                        s = "";
                        try
                        {
                            // Inserting at 4 before 2 keeps index 2 valid: "24121999" becomes
                            // "2412.1999", then "24.12.1999", which Convert.ToDateTime parses
                            // under the current culture. Text that does not parse leaves the field
                            // null instead of failing the decode.
                            s = Encoding.ASCII.GetString(v).Substring(0, 8);
                            s = s.Insert(4, ".");
                            s = s.Insert(2, ".");
                            DateTime dt = Convert.ToDateTime(s);
                            _DataFields.Find(x => x.Name == "GEB_DAT").Value = dt;
                        }
                        catch
                        {
                            _DataFields.Find(x => x.Name == "GEB_DAT").Value = null;
                        }
                    }
                }

                if (returncode == 0)
                {
                    v = new byte[16];
                    returncode = _Reader.ReadData("R_CARD_VER", ref v);
                    if (returncode == 0)
                    {
                        // Same unguarded Int16 parse as LFD_NR, here for the CARD_VER bytes.
                        _DataFields.Find(x => x.Name == "CARD_VER").Value = Convert.ToInt16(Encoding.ASCII.GetString(v));
                    }
                }

                if (returncode == 0)
                {
                    v = new byte[16];
                    returncode = _Reader.ReadData("R_GUELTIG_BIS", ref v);
                    if (returncode == 0)
                    {
                        s = "";
                        try
                        {
                            // Same dot insertion and parse as GEB_DAT, for the block 6 field.
                            s = Encoding.ASCII.GetString(v).Substring(0, 8);
                            s = s.Insert(4, ".");
                            s = s.Insert(2, ".");
                            DateTime dt = Convert.ToDateTime(s);
                            _DataFields.Find(x => x.Name == "GUELTIG_BIS").Value = dt;
                        }
                        catch
                        {
                            _DataFields.Find(x => x.Name == "GUELTIG_BIS").Value = null;
                        }
                    }
                }
            }
            // The result is the code of the last read attempted.
            return returncode;
        }
        
        //writes the data to the card
        public override int EncodeCard()
        {
            // -1 means no reader and -2 no card; otherwise the result is the code of the last step
            // that ran.
            int returncode = -1;

            if (_Reader != null)
            {
                // check if card in reader
                if (!_Reader.CardInReader)
                {
                    returncode = -2;
                    Logg("No card in reader!", true);
                }
                else
                {                   
                    // Here the UID is stored untrimmed, unlike in DecodeCard.
                    _DataFields.Find(x => x.Name == "UID").Value = _Reader.CardNrId;
                    Logg("Card with UID present: " + _Reader.CardNrId, true);
                    
                    // Important!!
                     returncode = ResetCardToTransportKeys();
                    // The reset's code is only logged and the next assignment replaces it, so
                    // SetCardToCustomerKeys runs whether or not the reset succeeded.
                    Logg("ResetCardToTransportKeys() ended with: " + returncode.ToString(), true);
                    
                    Thread.Sleep(2000);
                    
                    returncode = SetCardToCustomerKeys();
                    Logg("SetCardToCustomerKeys() ended with: " + returncode.ToString(), true);
                    
                    Thread.Sleep(500);

                    // writing data to card
                    if (returncode == 0)
                    {                        
                        // change to customer keys..
                        SetToCustomerKeys();
                        Thread.Sleep(500);

                        // EncodeBlock1's bytes go to C_MAD, which InitializeSysData defines with
                        // key type B on block 1.
                        byte[] block = EncodeBlock1();
                        Thread.Sleep(500);
                        Logg("DATA >> Block1: \"" + Encoding.ASCII.GetString(block) + "\"", true);

                        returncode = _Reader.WriteData("C_MAD", block);

                        if (returncode == 0)
                        {
                            block = EncodeBlock4();
                            Thread.Sleep(500);
                            Logg("DATA >> Block4: \"" + Encoding.ASCII.GetString(block) + "\"", true);
                            // The whole 16-byte block 4 is written under the MAT_NR name, whose
                            // definition starts at byte 0 of block 4; GEB_DAT likewise starts
                            // block 5. GUELTIG_BIS is not written anywhere in EncodeCard.
                            returncode = _Reader.WriteData("MAT_NR", block);
                            if (returncode == 0)
                            {
                                block = EncodeBlock5();
                                Thread.Sleep(500);
                                Logg("DATA >> Block5: \"" + Encoding.ASCII.GetString(block) + "\"", true);
                                returncode = _Reader.WriteData("GEB_DAT", block);
                                if (returncode == 0)
                                {
                                    Logg("UNIMIFARE SUCCESFULLY WRITTEN TO CARD!", true);
                                }
                            }
                        }                        
                    }
                    else
                    {
                        Logg("Keys could not be set!", true);
                    }
                }
            }
            else
            {
                Logg("No reader selected!", true);
            }

            if(returncode != 0)
                Logg("ERROR at UNIMIFARE TO CARD: "+returncode.ToString(), true);
                        
            return returncode;
        }

        /// <summary>
        /// Writes the customer trailers while the transport keys are active. Each 16-byte block
        /// holds the 6-byte key A at offset 0, the 4 access bytes at 6 and the 6-byte key B at 10.
        /// Sector 0's trailer goes to T_ACB and sector 1's to T_ACB_S1, the second only if the
        /// first returned 0. EncodeCard pushes the customer keys before writing data afterwards.
        /// </summary>
        protected override int SetCardToCustomerKeys()
        {
            int returncode = -1;

            SetToTransportKeys();
            byte[] block = new byte[16];
            byte[] key = new byte[6];
            byte[] accesssbits = new byte[4];
            byte[] SectorAccessBits = new byte[6];
            
            StringUtils.ConvertAsciiHexString2ByteArray(ref key, _CustomerKeyA0);
            StringUtils.ConvertAsciiHexString2ByteArray(ref accesssbits, _AccessBits0);
            // SectorAccessBits receives the key B bytes, taken from _CustomerKeyB0.
            StringUtils.ConvertAsciiHexString2ByteArray(ref SectorAccessBits, _CustomerKeyB0);
            
            Buffer.BlockCopy(key, 0, block, 0, key.Length);
            Buffer.BlockCopy(accesssbits, 0, block, key.Length, accesssbits.Length);
            Buffer.BlockCopy(SectorAccessBits, 0, block, key.Length + accesssbits.Length, SectorAccessBits.Length);
            returncode = _Reader.WriteData("T_ACB", block);
            
            Thread.Sleep(250);
            
            if (returncode == 0)
            {
                StringUtils.ConvertAsciiHexString2ByteArray(ref key, _CustomerKeyA1);
                StringUtils.ConvertAsciiHexString2ByteArray(ref accesssbits, _AccessBits1);
                StringUtils.ConvertAsciiHexString2ByteArray(ref SectorAccessBits, _CustomerKeyB1);
                
                // The block array is reused; the three copies cover all 16 bytes, so nothing of
                // sector 0's trailer remains.
                Buffer.BlockCopy(key, 0, block, 0, key.Length);
                Buffer.BlockCopy(accesssbits, 0, block, key.Length, accesssbits.Length);
                Buffer.BlockCopy(SectorAccessBits, 0, block, key.Length + accesssbits.Length, SectorAccessBits.Length);
                returncode = _Reader.WriteData("T_ACB_S1", block);
                Thread.Sleep(250);
            }

            return returncode;
        }

        // resets the card to transport keys
        public override int ResetCardToTransportKeys()
        {
            // Mirrors SetCardToCustomerKeys: with the customer keys active it writes the transport
            // trailer through the C_ definitions, which name key type B. Block 3 is written first
            // and, if that returned 0, block 7. Both sectors get the same transport key A, access
            // bits and key B.
            int returncode = -1;
            SetToCustomerKeys();
            
            byte[] block = new byte[16];
            byte[] key = new byte[6];
            byte[] accesssbits = new byte[4];
            byte[] SectorAccessBits = new byte[6];
            
            StringUtils.ConvertAsciiHexString2ByteArray(ref key, _TransportKeyA);
            StringUtils.ConvertAsciiHexString2ByteArray(ref accesssbits, _TransportAccessBits);
            StringUtils.ConvertAsciiHexString2ByteArray(ref SectorAccessBits, _TransportKeyB);

            Buffer.BlockCopy(key, 0, block, 0, key.Length);
            Buffer.BlockCopy(accesssbits, 0, block, key.Length, accesssbits.Length);
            Buffer.BlockCopy(SectorAccessBits, 0, block, key.Length + accesssbits.Length, SectorAccessBits.Length);
            returncode = _Reader.WriteData("C_ACB", block);
            
            Thread.Sleep(250);

            if (returncode == 0)
            {
                StringUtils.ConvertAsciiHexString2ByteArray(ref key, _TransportKeyA);
                StringUtils.ConvertAsciiHexString2ByteArray(ref accesssbits, _TransportAccessBits);
                StringUtils.ConvertAsciiHexString2ByteArray(ref SectorAccessBits, _TransportKeyB);
                
                Buffer.BlockCopy(key, 0, block, 0, key.Length);
                Buffer.BlockCopy(accesssbits, 0, block, key.Length, accesssbits.Length);
                Buffer.BlockCopy(SectorAccessBits, 0, block, key.Length + accesssbits.Length, SectorAccessBits.Length);
                returncode = _Reader.WriteData("C_ACB_S1", block);
                Thread.Sleep(250);
            }
            
            return returncode;
        }

        #endregion

        #region private methods

        // encodes datafields of block 1
        private byte[] EncodeBlock1()
        {
            // convert
            byte[] encode = new byte[16];

            // Only the first four bytes are kept, matching C_MAD's length of 4; bytes 4 to 15 are
            // zeroed whatever the conversion left in them.
            StringUtils.ConvertAsciiHexString2ByteArray(ref encode, _MAD);

            for (int x = 4; x < 16; x++)
                encode[x] = 0x00;
            return encode;
        }

        // encodes the datafields of block 4
        private byte[] EncodeBlock4()
        {
            string matnr = EncodeMatNr();
            string unicode = EncodeUnicode();
            string lfnr = EncodeLfnr();
            string cardtype = EncodeCardType();
            byte[] block = new byte[16];

            // Bytes 0–9, 10, 11–12 and 13–15 match the MAT_NR, UNI_CODE, LFD_NR and CARD_TYPE
            // definitions. The fixed counts need each helper to return exactly that width; a
            // helper whose catch returned "" makes BlockCopy throw ArgumentException. Characters
            // outside ASCII become '?'.
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(matnr), 0, block, 0, 10);
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(unicode), 0, block, 10, 1);
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(lfnr), 0, block, 11, 2);
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(cardtype), 0, block, 13, 3);

            for(int x=16;x<16;x++)
                block[x] = 0x00;
            return block;
        }

        // encodes the datafields of block 5
        private byte[] EncodeBlock5()
        {
            string gebdat = EncodeGebDat();
            string ver = EncodeCardVer();

            byte[] block = new byte[16];

            // GEB_DAT fills bytes 0–7 and CARD_VER bytes 8–9; the rest are zero.
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(gebdat), 0, block, 0, 8);
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(ver), 0, block, 8, 2);

            for (int x = 10; x < 16; x++)
                block[x] = 0x00;
            return block;
        }

        /// <summary>
        /// Trims the value, keeps the first two characters and pads with leading zeros, so "7"
        /// gives "07" and "123" gives "12". Any exception, such as no field with that name, gives
        /// an empty string.
        /// </summary>
        private string EncodeLfnr()
        {
            string sLfnr = "";

            try
            {
                sLfnr = _DataFields.Find(x => x.Name == "LFD_NR").GetValueString();

                sLfnr = sLfnr.Trim();

                // restrict to 2 chars
                if (sLfnr.Length > 2)
                {
                    sLfnr = sLfnr.Substring(0, 2);
                }

                while (sLfnr.Length < 2)
                {
                    // pad left with 0
                    sLfnr = "0" + sLfnr;
                }
            }
            catch
            {
                sLfnr = "";
            }

            return sLfnr;
        }

        /// <summary>
        /// Trimmed, cut to three characters and padded on the left with spaces, so "AB" gives "
        /// AB"; an exception gives "".
        /// </summary>
        private string EncodeCardType()
        {
            string sCardType = "";

            try
            {
                sCardType = _DataFields.Find(x => x.Name == "CARD_TYPE").GetValueString();

                sCardType = sCardType.Trim();

                // restrict to 3 chars
                if (sCardType.Length > 3)
                {
                    sCardType = sCardType.Substring(0, 3);
                }

                while (sCardType.Length < 3)
                {
                    // pad left with spaces to be 3 chars long
                    sCardType = " " + sCardType;
                }
            }
            catch
            {
                sCardType = "";
            }

            return sCardType;
        }

        /// <summary>
        /// Exactly one character: the first of the trimmed value, or a space when the value is
        /// empty.
        /// </summary>
        private string EncodeUnicode()
        {
            string sUnicode = "";

            try
            {
                sUnicode = _DataFields.Find(x => x.Name == "UNI_CODE").GetValueString();
                sUnicode = sUnicode.Trim();

                // restrict to 1 chars
                if (sUnicode.Length > 1)
                {
                    sUnicode = sUnicode.Substring(0, 1);
                }

                while (sUnicode.Length < 1)
                {
                    // pad left with blanks
                    sUnicode = " " + sUnicode;
                }
            }
            catch
            {
                sUnicode = "";
            }
            return sUnicode;
        }

        /// <summary>
        /// Ten characters, right-aligned with leading spaces, so "12345" gives "     12345", which
        /// DecodeCard trims back; an exception gives "".
        /// </summary>
        private string EncodeMatNr()
        {
            string sMatNr = "";

            try
            {
                sMatNr = _DataFields.Find(x => x.Name == "MAT_NR").GetValueString();
                sMatNr = sMatNr.Trim();

                // restrict to 10 chars
                if (sMatNr.Length > 10)
                {
                    sMatNr = sMatNr.Substring(0, 10);
                }
                // fill to 10 chars, pad left, if not maximum
                while (sMatNr.Length < 10)
                {
                    sMatNr = " " + sMatNr;

                }
            }
            catch
            {
                sMatNr = "";
            }
            return sMatNr;
        }

        /// <summary>
        /// Two characters with leading zeros, like EncodeLfnr, so "5" gives "05".
        /// </summary>
        private string EncodeCardVer()
        {
            string sCardVer = "";

            try
            {
                sCardVer = _DataFields.Find(x => x.Name == "CARD_VER").GetValueString();

                sCardVer = sCardVer.Trim();

                // restrict to 2 chars
                if (sCardVer.Length > 2)
                {
                    sCardVer = sCardVer.Substring(0, 2);
                }

                while (sCardVer.Length < 2)
                {
                    // pad left with 0
                    sCardVer = "0" + sCardVer;
                }
            }
            catch
            {
                sCardVer = "";
            }

            return sCardVer;
        }

        /// <summary>
        /// Drops the dots, then cuts or pads to eight characters. A value string "24.12.1999" gives
        /// "24121999", the form DecodeCard turns back into a date by reinserting the dots.
        /// </summary>
        private string EncodeGebDat()
        {
            string sGebDat = "";

            try
            {
                sGebDat = _DataFields.Find(x => x.Name == "GEB_DAT").GetValueString();
                sGebDat = sGebDat.Trim();

                sGebDat = sGebDat.Replace(".", "");

                // restrict to 8 chars
                if (sGebDat.Length > 8)
                {
                    sGebDat = sGebDat.Substring(0, 8);
                }
                // fill to 8 chars, pad left
                while (sGebDat.Length < 8)
                {
                    sGebDat = " " + sGebDat;

                }
            }
            catch
            {
                sGebDat = "";
            }
            return sGebDat;
        }

        /// <summary>
        /// Sets the default keys and access bits, then the field definitions. T_ names use key type
        /// A and C_ names key type B for the same MAD and trailer blocks. Data names without a
        /// prefix use B and R_ names use A; EncodeCard writes through the unprefixed names and
        /// DecodeCard reads through the R_ names.
        /// </summary>
        protected override void InitializeSysData()
        {
            _MAD = "6E015802";
            TransportKeyA = "FFFFFFFFFFFF";
            TransportKeyB = "FFFFFFFFFFFF";
            _CustomerKeyA0 = "A0A1A2A3A4A5";
            _CustomerKeyB0 = "B0B1B2B3B4B5";
            _CustomerKeyA1 = "FFFFFFFFFFFF";
            _CustomerKeyB1 = "B0B1B2B3B4B5";
            _TransportAccessBits = "FF078069";
            _AccessBits0 = "787788C2";
            _AccessBits1 = "787788C2";

            _MfSysData = new MifareChipReaderData();

            // Datafield-Definitions for unimifare sys file
            _MfSysData.AddDataDef("T_MAD", "A", 1, 0, 4);
            _MfSysData.AddDataDef("T_ACB", "A", 3, 0, 16);
            _MfSysData.AddDataDef("T_ACB_S1", "A", 7, 0, 16);

            _MfSysData.AddDataDef("C_MAD", "B", 1, 0, 4);
            _MfSysData.AddDataDef("C_ACB", "B", 3, 0, 16);
            _MfSysData.AddDataDef("C_ACB_S1", "B", 7, 0, 16);

            // In block 4 the offsets and lengths add up to 16 bytes and match EncodeBlock4's copy
            // positions; block 5 matches EncodeBlock5 in the same way.
            _MfSysData.AddDataDef("MAT_NR", "B", 4, 0, 10);
            _MfSysData.AddDataDef("UNI_CODE", "B", 4, 10, 1);
            _MfSysData.AddDataDef("LFD_NR", "B", 4, 11, 2);
            _MfSysData.AddDataDef("CARD_TYPE", "B", 4, 13, 3);
            _MfSysData.AddDataDef("GEB_DAT", "B", 5, 0, 8);
            _MfSysData.AddDataDef("CARD_VER", "B", 5, 8, 2);
            _MfSysData.AddDataDef("GUELTIG_BIS", "B", 6, 0, 8);

            _MfSysData.AddDataDef("R_MAT_NR", "A", 4, 0, 10);
            _MfSysData.AddDataDef("R_UNI_CODE", "A", 4, 10, 1);
            _MfSysData.AddDataDef("R_LFD_NR", "A", 4, 11, 2);
            _MfSysData.AddDataDef("R_CARD_TYPE", "A", 4, 13, 3);
            _MfSysData.AddDataDef("R_GEB_DAT", "A", 5, 0, 8);
            _MfSysData.AddDataDef("R_CARD_VER", "A", 5, 8, 2);
            _MfSysData.AddDataDef("R_GUELTIG_BIS", "A", 6, 0, 8);

            // set to Transport Keys for Reading of Unimifare-Cards
            SetToTransportKeys();

            // Data-Fields Definition for use in complete Reader
            _DataFields = new List<BasicTypeEntry>();
            // DecodeCard and the Encode helpers find fields by these names, so a rename must be
            // made in both. The entry types match the parsing: Int16 for LFD_NR and CARD_VER,
            // dates for GEB_DAT and GUELTIG_BIS.
            _DataFields.Add(new StringEntry("UID"));
            _DataFields.Add(new StringEntry("MAT_NR"));
            _DataFields.Add(new StringEntry("UNI_CODE"));
            _DataFields.Add(new Int16Entry("LFD_NR"));
            _DataFields.Add(new StringEntry("CARD_TYPE"));
            _DataFields.Add(new DateEntry("GEB_DAT"));
            _DataFields.Add(new Int16Entry("CARD_VER"));
            _DataFields.Add(new DateEntry("GUELTIG_BIS"));
        }

        /// <summary>
        /// Replaces the key list with the four customer keys, key types A and B for indexes 0 and
        /// 1, and pushes it to the reader. Without a reader or key data it does nothing, and the
        /// keys pushed before stay active.
        /// </summary>
        protected override void SetToCustomerKeys()
        {
            if (_Reader != null && _MfSysData != null)
            {
                _MfSysData.ClearKeys();
                _MfSysData.AddKey('A', 0, _CustomerKeyA0);
                _MfSysData.AddKey('B', 0, _CustomerKeyB0);
                _MfSysData.AddKey('A', 1, _CustomerKeyA1);
                _MfSysData.AddKey('B', 1, _CustomerKeyB1);
                _Reader.SetAuthentificationData(_MfSysData);
            }
        }
        /// <summary>
        /// All four slots get _TransportKeyA, so _TransportKeyB only appears in the trailer that
        /// ResetCardToTransportKeys writes.
        /// </summary>
        protected override void SetToTransportKeys()
        {
            if (_Reader != null && _MfSysData != null)
            {
                _MfSysData.ClearKeys();
                _MfSysData.AddKey('A', 0, _TransportKeyA);
                _MfSysData.AddKey('B', 0, _TransportKeyA);
                _MfSysData.AddKey('A', 1, _TransportKeyA);
                _MfSysData.AddKey('B', 1, _TransportKeyA);
                _Reader.SetAuthentificationData(_MfSysData);
            }
        }
        #endregion
    }
}
