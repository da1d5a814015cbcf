/*
 * Holds configuration for a DESFire EV1 card: a card master key with its settings, and a list of
 * applications that each hold numbered keys and file definitions. Each class exposes plain
 * properties, and most have a CopyTo that fills an existing target.
 * MifareDesfireEV1ChipReaderData.CopyTo clones down through DesFireAppData.CopyTo and
 * DesfireFile.CopyTo. GetAuthMethod turns an application's KeySettings2 into the matching crypto
 * object, and ConvertApplicationID turns a 3-byte hex id into the numeric form stored in
 * DesFireAppData.ID.
 */
using System;
using System.Collections.Generic;
using VELSATO.Crypto;
using VELSATO.RFID;
using System.Security.Cryptography;

namespace VELSATO.RFID
{
    /// <summary>
    /// One numbered key of an application, with its version and a display text. ToString returns
    /// that text, so lists of keys show their descriptions.
    /// </summary>
    public class DesfireKeySet
    {
        private int _KeyNr;
        private byte[] _Key;
        private byte _KeyVersion; // new V9.44
        private string _Descritption;

        public int KeyNr
        {
            get { return _KeyNr; }
            set { _KeyNr = value; }
        }
        public byte[] Key
        {
            get { return _Key; }
            set { _Key = value; }
        }
        public byte KeyVersion
        {
            get { return _KeyVersion; }
            set { _KeyVersion = value; }
        }

        public string Descritption
        {
            get { return _Descritption; }
            set { _Descritption = value; }
        }

        // Default
        public DesfireKeySet()
        {
            // The default key number and version are zero, and the key is 16 bytes parsed from a
            // hex string.
            _KeyNr = 0x00;
            _KeyVersion = 0x00;
            _Key = StringUtils.HexStringToByte("00000000000000000000000000000000");
            _Descritption = "Standard Key";
        }

        // Eig. Konstruktor
        public DesfireKeySet(Byte KeyNo, byte[] AppKey, string Desc)
        {
            // The key array is stored by reference, not copied, and the version starts at zero.
            _KeyNr = KeyNo;
            _Key = AppKey;
            _Descritption = Desc;
            _KeyVersion = 0x00;
        }

        // V9.44 with Key-Version
        public DesfireKeySet(Byte KeyNo, byte[] AppKey, string Desc, byte KeyVer)
        {
            _KeyNr = KeyNo;
            _Key = AppKey;
            _Descritption = Desc;
            _KeyVersion = KeyVer;
        }

        // V9.44 Clone
        public void CopyTo(DesfireKeySet Target)
        {
            // Allocates a new key array for the target, so changing the bytes of Target.Key
            // afterwards leaves this key untouched. A null Key throws here.
            DesfireKeySet mask = this;

            Target.KeyNr = mask.KeyNr;
            Target.KeyVersion = mask.KeyVersion;
            Target.Descritption = mask.Descritption;
            Target.Key = new byte[mask.Key.Length];
            for (int i = 0; i < mask.Key.Length; i++)
            {
                Target.Key[i] = mask.Key[i];
            }
        }

        public override string ToString()
        {
            return _Descritption;
        }

    }

    /// <summary>
    /// One file definition of an application. The default constructor describes a 1024-byte
    /// standard file with number 0 and access rights 0xEEEE.
    /// </summary>
    public class DesfireFile
    {
        private DesfireFileType _FileType; // V 9.45
        private byte _FileNumber;
        private UInt16 _Filesize;
        private byte _CommSettings;
        private UInt16 _AccessRights;
        private string _Description;

        public DesfireFileType FileType
        {
            get { return _FileType; }
            set { _FileType = value; }
        }
        public byte FileNumber
        {
            get { return _FileNumber; }
            set { _FileNumber = value; }
        }
        public UInt16 Filesize
        {
            get { return _Filesize; }
            set { _Filesize = value; }
        }
        public byte CommSettings
        {
            get { return _CommSettings; }
            set { _CommSettings = value; }
        }
        public UInt16 AccessRights
        {
            get { return _AccessRights; }
            set { _AccessRights = value; }
        }
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }


        public DesfireFile()
        {
            _FileType = DesfireFileType.StandardFile;
            _FileNumber = 0x00;
            _Filesize = 1024;
            _CommSettings = 0x00;
            _AccessRights = 0xEEEE;
            _Description = "Common standard data file";
        }

        public DesfireFile(byte FileNr, UInt16 Size, byte ComSet, UInt16 AccessRight)
        {
            _FileType = DesfireFileType.StandardFile;
            _FileNumber = FileNr;
            _Filesize = Size;
            _CommSettings = ComSet;
            _AccessRights = AccessRight;
            _Description = "Custom Standard data file";
        }

        public DesfireFile(byte FileNr, DesfireFileType FileType, UInt16 Size, byte ComSet, UInt16 AccessRight)
        {
            _FileType = FileType;
            _FileNumber = FileNr;
            _Filesize = Size;
            _CommSettings = ComSet;
            _AccessRights = AccessRight;
            // The description defaults to the enum name of the file type.
            _Description = FileType.ToString();
        }

        public void CopyTo(DesfireFile Target)
        {
            // All members are value types or strings, so this copy is complete and independent of
            // the source.
            DesfireFile mask = this;

            Target.FileType = mask.FileType;
            Target.FileNumber = mask.FileNumber;
            Target.Filesize = mask.Filesize;
            Target.CommSettings = mask.CommSettings;
            Target.AccessRights = mask.AccessRights;
            Target.Description = mask.Description;
        }
    }


    /// <summary>
    /// One application: its keys, its files, its settings bytes and an ID meant to fit in 3 bytes,
    /// in the form produced by ConvertApplicationID.
    /// </summary>
    public class DesFireAppData
    {
        private List<DesfireKeySet> _Keys;
        private List<DesfireFile> _Files;

        private byte _CommSettings;
        private byte _KeySettings;
        private byte _KeySettings2;
        private UInt32 _ID; // 3 Byte
        private string _Description;


        public List<DesfireKeySet> Keys
        {
            get { return _Keys; }
            set { _Keys = value; }
        }

        public List<DesfireFile> Files
        {
            get { return _Files; }
            set { _Files = value; }
        }


        public byte CommSettings
        {
            get { return _CommSettings; }
            set { _CommSettings = value; }
        }
        public byte KeySettings
        {
            get { return _KeySettings; }
            set { _KeySettings = value; }
        }
        public byte KeySettings2
        {
            get { return _KeySettings2; }
            set { _KeySettings2 = value; }
        }
        public UInt32 ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        // Const
        public DesFireAppData()
        {
            // Both lists start empty. CopyTo relies on the target's lists existing, because it
            // clears and then fills them.
            _Keys = new List<DesfireKeySet>();
            _Keys.Clear();

            _Files = new List<DesfireFile>();
            _Files.Clear();

            // With the default KeySettings2 of 0x0E the top two bits are 0, so GetAuthMethod
            // returns the 3DES object for a new application.
            _CommSettings = 0x00;
            _KeySettings = 0x0B; // Default: Master-Key changeable etc.
            _KeySettings2 = 0x0E; // 3k3DES, 14 keys
            _ID = 1;
            _Description = "";
        }


        public void AddKey(byte KeyNo, byte[] AppKey, string Desc="")
        {
            // Any existing entry with the same key number is removed before the new one is
            // appended, so a replaced key moves to the end of the list. The key array is stored by
            // reference.
            for (int i = 0; i < _Keys.Count; i++)
            {
                if (KeyNo == _Keys[i].KeyNr)
                {
                    _Keys.RemoveAt(i);
                } 
            }

            _Keys.Add(new DesfireKeySet(KeyNo, AppKey, Desc));
        }

        // 9.44 with key version
        public void AddKey(byte KeyNo, byte[] AppKey, byte KeyVer, string Desc = "" )
        {
            // Works like the other AddKey, but also records the key version.
            for (int i = 0; i < _Keys.Count; i++)
            {
                if (KeyNo == _Keys[i].KeyNr)
                {
                    _Keys.RemoveAt(i);
                }
            }

            _Keys.Add(new DesfireKeySet(KeyNo, AppKey, Desc, KeyVer));
        }

   

        public DesfireKeySet GetKey(byte KeyNo)
        {
            DesfireKeySet Result = null;
            // Scans the whole list, so when numbers are duplicated the last match wins. Null means
            // no key with that number exists.
            foreach (DesfireKeySet k in _Keys)
            {
                if (k.KeyNr == KeyNo)
                {
                    Result = k;
                }
            }
            return Result;
        }

        public void CopyTo(DesFireAppData Target)
        {
            DesFireAppData mask = this;
            // Clone of V9.44

            Target.CommSettings = mask.CommSettings;
            Target.KeySettings = mask.KeySettings;
            Target.KeySettings2 = mask.KeySettings2;
            Target.ID = mask.ID;
            Target.Description = mask.Description;
            
            // Keys are rebuilt through AddKey, so the target gets new DesfireKeySet objects but
            // shares the same key byte arrays with this object. Files, by contrast, get new
            // DesfireFile copies.
            Target.Keys.Clear();
            for(int i=0; i<mask.Keys.Count; i++)
            {
                Target.AddKey((byte)mask.Keys[i].KeyNr, mask.Keys[i].Key, mask.Keys[i].KeyVersion, mask.Keys[i].Descritption);
            }

            Target._Files.Clear();
            for (int i = 0; i < mask.Files.Count; i++)
            {
                DesfireFile f1 = new DesfireFile();
                mask.Files[i].CopyTo(f1);
                Target.Files.Add(f1);
            }
        }

    }

    /// <summary>
    /// Card-level settings for a DESFire EV1 reader: the administration master key, its settings
    /// and the list of applications.
    /// </summary>
    public class MifareDesfireEV1ChipReaderData : BasicChipReaderData
    {
        private byte[] _StandardKey = StringUtils.HexStringToByte("00000000000000000000000000000000"); // 16x 
        private string _ReaderName;
        private byte[] _CardAdministrationMasterKey;
        private byte _CommSettings;
        private UInt16 _AccessRights;
        private byte _MasterKeyDef;
        private byte _MasterKeySettings;
        private List<DesFireAppData> _Applications;

        public byte[] StandardKey
        {
            get { return _StandardKey; }
            set { _StandardKey = value; }
        }

        public string ReaderName
        {
            get { return _ReaderName; }
            set { _ReaderName = value; }
        }
        public byte[] CardAdministrationMasterKey
        {
            get { return _CardAdministrationMasterKey; }
            set { _CardAdministrationMasterKey = value; }
        }
        public byte CommSettings
        {
            get { return _CommSettings; }
            set { _CommSettings = value; }
        }
        public UInt16 AccessRights
        {
            get { return _AccessRights; }
            set { _AccessRights = value; }
        }
        public byte MasterKeyDef
        {
            get { return _MasterKeyDef; }
            set { _MasterKeyDef = value; }
        }
        public byte MasterKeySettings
        {
            get { return _MasterKeySettings; }
            set { _MasterKeySettings = value; }
        }
        public List<DesFireAppData> Applications
        {
            get { return _Applications; }
            set { _Applications = value; }
        }

        public MifareDesfireEV1ChipReaderData()
        {
            _ReaderName = "";
            // The master key starts as 16 bytes parsed from a hex string. The master key settings
            // start at 0x0B, the same KeySettings default that DesFireAppData uses.
            _CardAdministrationMasterKey = StringUtils.HexStringToByte("00000000000000000000000000000000");
            _CommSettings = 0x00;
            _AccessRights = 0xEEEE;
            _MasterKeySettings = 0x0B;
            _MasterKeyDef = 0x00;
            _Applications = new List<DesFireAppData>();
            _Applications.Clear();
        }

        ~MifareDesfireEV1ChipReaderData()
        {
            _Applications = null;
        }

        public void CopyTo(MifareDesfireEV1ChipReaderData Target)
        {
            // Copies the actual Data into Target
            // copies V9.26,1630
            MifareDesfireEV1ChipReaderData mask = this;
            // Also copies the three inherited members PortName, HybridData and PrinterInterface by
            // assignment, then copies the local fields.
            Target.PortName = mask.PortName;
            Target.HybridData = mask.HybridData;
            Target.PrinterInterface = mask.PrinterInterface;

            Target.ReaderName = mask.ReaderName;
            Target.CommSettings = mask.CommSettings;
            Target.AccessRights = mask.AccessRights;
            Target.MasterKeySettings = mask.MasterKeySettings;
            Target.MasterKeyDef = mask.MasterKeyDef;
            Target.StandardKey = new byte[mask.StandardKey.Length];
            // The loop bound reads this.StandardKey, which is the same array as mask.StandardKey,
            // so the new array is filled completely. Both key arrays are copied byte by byte
            // rather than shared.
            for (int i = 0; i < StandardKey.Length; i++)
            {
                Target.StandardKey[i] = mask.StandardKey[i];
            }
          

            Target.CardAdministrationMasterKey = new byte[mask.CardAdministrationMasterKey.Length];
            for (int i = 0; i < CardAdministrationMasterKey.Length; i++)
            {
                Target.CardAdministrationMasterKey[i] = mask.CardAdministrationMasterKey[i];
            }

            // Selbst clone da sie komplex sind, selbstverständlich werden solche neue Objekte erstellt.
            Target.Applications.Clear(); // Erzeugt
            // Each application is cloned into a new DesFireAppData. Target.Applications must not
            // be null, because it is cleared first.
            for (int i = 0; i < mask.Applications.Count; i++)
            {
                DesFireAppData ds1 = new DesFireAppData();
                mask.Applications[i].CopyTo(ds1);
                Target.Applications.Add(ds1);
            }
        }
  
        /// <summary>
        /// V9.50
        /// Depending on the KeySettings2, return the correct crypto object
        /// 
        /// </summary>
        /// <param name="KeySettings2"></param>
        /// <returns></returns>
        public static IDesfireNativeCrypto GetAuthMethod(byte KeySettings2)
        {
            IDesfireNativeCrypto pc12;

            // Selects on bits 7 and 6 of KeySettings2. 0x0E gives (0x0E & 0xC0) >> 6 = 0 and the
            // 3DES object, and 0x8E gives 2 and the AES object. The values 1 and 3 return null, so
            // callers have to check for null.
            switch ((KeySettings2 & (3 << 6)) >> 6)
            {
                case 0: // 3k3DES
                    pc12 = new TDES_DesfireNative();
                    break;
                case 1: // Invalid
                    pc12 = null;
                    break;
                case 2: //AES
                    pc12 = new AES_DesfireNative();
                    break;
                default:
                    pc12 = null;
                    break;
            }
        
            return pc12;
        }

        public static UInt32 ConvertApplicationID(string HexString3Byte)
        {
            // Packs the first three bytes big-endian into one value: for example, bytes 0x12,
            // 0x34, 0x56 give 0x123456. Fewer than three bytes throws IndexOutOfRangeException,
            // and extra bytes are ignored.
            byte[] bAId = StringUtils.HexStringToByte(HexString3Byte);
            UInt32 AId = ((uint)(bAId[0]) << 16) | ((uint)(bAId[1]) << 8) | ((uint)(bAId[2]));
            return AId;
        }
    }

    /// <summary>
    /// Plain holder for a file's type, communication settings, access rights and size. Each field
    /// starts at the maximum value of its type.
    /// </summary>
    public class MifareDesfireFileSettings
    {
        public byte FileType;
        public byte ComSettings;
        public ushort AccesRights;
        public UInt32 FileSize;

        public MifareDesfireFileSettings()
        {
            FileType = 0xFF;
            ComSettings = 0xFF;
            AccesRights = 0xFFFF;
            FileSize = 0xFFFFFFFF;
        }
    }

    // Template data for education card chips.
    public class ChipcardReaderData : BasicChipReaderData
    {
        /// <summary>
        /// Text fields for an education card, with fixed default strings. The dates are kept as
        /// dd.MM.yyyy text and are not parsed in this class.
        /// </summary>
        private bool _CodeEduCardChip;
        private string _EduCardKlasse;
        private string _EduCardValidFrom;
        private string _EduCardValidTo;
        private string _TkReaderName;

        public bool CodeEduCardChip
        {
            get { return _CodeEduCardChip; }
            set { _CodeEduCardChip = value; }
        }

        public string EduCardKlasse
        {
            get { return _EduCardKlasse; }
            set { _EduCardKlasse = value; }
        }
        public string EduCardValidFrom
        {
            get { return _EduCardValidFrom; }
            set { _EduCardValidFrom = value; }
        }
        public string EduCardValidTo
        {
            get { return _EduCardValidTo; }
            set { _EduCardValidTo = value; }
        }

        public string TkReaderName
        {
            get { return _TkReaderName; }
            set { _TkReaderName = value; }
        }

        // Const
        public ChipcardReaderData()
        {
            _TkReaderName = "";
            _CodeEduCardChip = false;
            _EduCardKlasse = "Klasse";
            _EduCardValidFrom = "01.01.2011";
            _EduCardValidTo = "02.02.2012";
        }
    }
}
