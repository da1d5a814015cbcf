namespace VELSATO.RFID
{
  public enum ChipReaderTypes
  {
    MIFARE_MARS=0           //  0
    ,LEGIC_TAGNOLOGY=1      //  1
    ,MIFARE_ACS=2
    ,MIFARE_CLASSIC=3       //  3
    ,MIFARE_MIXED=4         //  4
    ,GIGATEK_EPS3=5         //  5
    ,GIGATEK_SERIAL=6       //  6
    ,TWN3_EPS3=7            //  7
    ,STRONGLINK_SL032_EPS3=8// 8
    ,ACR38U_ACS=9           //  9
    ,UNI_MIFARE=10          // 10      // universal Mifare Reader
    ,INI_FILE=11            // 11      // RFID-Nr aus Ini-Datei
    ,ICODELIB_DLL=12        // 12
    ,EDU_CM5000=13          // 13
    ,TWN3_SERIAL=14         // 14   
    ,STRONGLINK_SL032_SERIAL = 15//15
    ,UNI_DESFIRE = 16       // 16 Multiapplication RFID See also UNI_MIFARE=10
    ,TUM_SERIAL=17          // 17
    ,UPAS_SERIAL=18         // 18
    ,UREG_SERIAL=19         // 19
    ,TWN4_SERIAL=20         // 20   TWN4 Serial
    ,TWN4_EPS3=21           // 21   Currently same as TWN3_EPS3
    ,ACR38_ACS122=22        // 22
    ,BIXI_DESFIRE =23		    // 23 Desfire Port through COM + RS485
    ,TWN4_MIFARE_EPS3=24    // 24
    ,JKU_CM5000=25          // 25
    ,SMARTCARD_DLL=26       // 26   // SMARTCARD Javacard Interface for Electronic signatures
    ,UID_TWN4=27            // 27   returns the uid only for Mifare cards, for EPS compatibility
    ,TWN4SimpleProtocol=28  // 28
    // GlobalConfig.xml stores the reader type by name; VelleRix, MainApplication and
    // CardValidation name the same readers differently. These names share the value of the
    // reader that the code around each use sets up.
    ,MarsMifare = MIFARE_MARS, MARS = MIFARE_MARS                                  // MarsMifareReader
    ,EasyPrinterLegic = LEGIC_TAGNOLOGY, LEGIC = LEGIC_TAGNOLOGY, LogITLegicPrime = LEGIC_TAGNOLOGY // LegicReader on COM
    ,ProJet = MIFARE_ACS, PCSC = MIFARE_ACS, SMART = MIFARE_ACS, MIFARE = MIFARE_ACS, ChipreaderPCSC = MIFARE_ACS // MifarePCSCReader
    ,CG_Mifare = MIFARE_CLASSIC, MIFAREASK = UNI_MIFARE, Chipcard = TWN4_MIFARE_EPS3
    ,MifareSmartHybrid = MIFARE_MIXED, Hybrid = MIFARE_MIXED, Keyboard = MIFARE_MIXED, Mifare_Contact_Cherry = MIFARE_MIXED
    ,GIGATEK125kHzEasyPrinter = GIGATEK_EPS3, GIGATEK_125khz = GIGATEK_EPS3     // reader in the printer
    ,TWN3LegicEasyPrinter = TWN3_EPS3, Twn4_EpsPrinter = TWN3_EPS3, TWN3ASK = TWN3_EPS3 // Legic data, reader in the printer
    ,StrongLink = STRONGLINK_SL032_EPS3
    ,ACS_ACR38_U = ACR38U_ACS, siemensChip = ACR38U_ACS, ContactChip = ACR38U_ACS // contact (EduCard) reader, PC/SC
    ,HybridMifareDecode = INI_FILE, LogITPassive = INI_FILE                      // IniFileReader
    ,TWN3LegicEasyPrinter_v1_4 = TWN3_SERIAL, Legic = TWN3_SERIAL, LogITLegicASK = TWN3_SERIAL
    ,HybridUsbExtension = UNI_DESFIRE                                            // DESFire, COM or PC/SC
    ,TWN4LegicEasyPrinterSerial = TWN4_SERIAL, Twn4_Legic = TWN4_SERIAL
    ,TWN4EasyPrinter = TWN4_EPS3, TWN4 = TWN4_EPS3, TWN4_3578 = TWN4_EPS3, TWN4_15693 = TWN4_EPS3, TWN4MasterLegicPrime = TWN4_EPS3
    ,ACS_ACR122U_PCSC = ACR38_ACS122
    ,ExtEncodingUsbHCL = TWN4SimpleProtocol, TwnImitat = UID_TWN4
  }
  public enum DesfireFileType
  {
    StandardFile,
    StdDataFile = StandardFile,
    BackupFile,
    ValueFile,
    CyclicRecordFile
  }

  public enum EncryptionType : byte
  {
    Default = 0x00,
    LEGIC_ENC,
    DES,
    TRIPLEDES,
    AES_128,
    AES_256
  }

  /// <summary>
  /// Error codes are negative and 0 means success; callers compare them as int after a cast.
  /// </summary>
  public enum ChipcardErrors : long
  {
    NO_ERROR=0,
    AUTH_ERROR=-1001,
    NO_CARD=-1002,
    DEFECTIVE_CARD=-1003,
    READER_IN_USE=-1004,
    NO_CARD_POWER=-1005,
    CANT_STARTUP=-1006,
    READ_ERROR=-1007,
    WRITE_ERROR=-1008,
    UNKNOWN_CARD=-1009,
    KEY_NOT_AVAILABLE=-1010,
    READER_NOT_AVAILABLE=-1011,
    READER_NOT_OPEN=-1012,
    READER_ERROR_AQUIRE_CARD=-1013
  }


  public interface I_BasicChipReader
	{
		string CardNrId {get;}
    bool CardInReader { get; }


    int Open(string strPortName);
		int Open(VELSATO.Printer.BasicPrinter Printer);
		int Close();
	}
}
