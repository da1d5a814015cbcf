namespace VELSATO.RFID
{
    /// <summary>
    /// This interface defines the functions that are available for Mifare Desfire EV1 cards.
    /// </summary>
    public interface I_MifareDesfire
    {
        /// <summary>
        /// Gets or sets the crypto.
        /// </summary>
        /// <value>
        /// The crypto.
        /// </value>
        VELSATO.Crypto.IDesfireNativeCrypto Crypto { get; set; }

        /// <summary>
        /// Gets the version info of the card.
        /// This command is not encrypted.
        /// </summary>
        int GetVersionInfo(out ushort MemSizeB, out string HW_Version, out string SW_Version, out string UID, out string BatchNr, out string ProdWWYY);
        /// <summary>
        /// Gets the application IDs on PICC Level
        /// </summary>
        int GetApplicationIDs(out string[] AppIDs);
        /// <summary>
        /// Selects the application on which the following commands will be executed.
        /// </summary>
        int SelectApplication(string AppID_3Byte);    
        /// <summary>
        /// Gets the defined file IDs on APPLICATION level.
        /// </summary>
        int GetFileIDs(out byte[] FIDs);	        
        /// <summary>
        /// Retrieves the settings of a file.
        /// </summary>
        int GetFileSettings(byte FileNumber, out MifareDesfireFileSettings FS);
        /// <summary>
        /// Changes the access parameters of an already existing file
        /// </summary>
        int ChangeFileSettings(byte FileNumber, byte ComSettings, ushort AccessRights, bool UseDecipher, byte[] Key, byte[] IV);
        /// <summary>
        /// Gets the application keysettings and the available number of keys.
        /// </summary>
        int GetKeySettings(out byte KeySettings, out byte MaxNrOfKeys);
        /// <summary>
        /// Changes the access rights of the currently selected application.
        /// </summary>
        int ChangeKeySettings(byte KeySetting, byte KeySettingExt, byte[] SessionKey);
        /// <summary>
        /// Changes a key of the currently selected application.
        /// </summary>
        int ChangeKey(byte KeyNr,byte[] OldKey, byte[] NewKey, byte KeySetting, byte KeySettingExt, MifareDesfireChangeKeyMethod Method, byte[] SessionKey, byte KeyVersion = 0x00);
        /// <summary>
        /// Performs an authentication with the given key.
        /// </summary>
        int AuthenticateDesFire(byte KeyNr, byte[] Key, out byte[] SessionKey);
        /// <summary>
        /// Creates a new application
        /// </summary>
        int CreateApplication(string AID_3Byte, byte KeySetting, byte KeySettingExt, byte[] IsoFileID = null, byte[] IsoDfName = null);
        /// <summary>
        /// Deletes an existing application
        /// </summary>
        int DeleteApplication(string AID_3Byte);
        /// <summary>
        /// Format the information field of a Desfire card.
        /// Caution! This procedure cannot be reverted!
        /// </summary>
        int FormatPICC();
        /// <summary>
        /// Creates a standard file with the specified file settings settings
        /// </summary>
        int CreateStdFile(byte FileNumber, byte ComSettings, ushort AccessRights, uint FileSize, byte[] IsoFileID = null);
        /// <summary>
        /// Creates a backup file with the specified file settings and size.
        /// </summary>
        int CreateBackupFile(byte FileNumber, byte ComSettings, ushort AccessRights, uint FileSize, byte[] IsoFileID = null);
        /// <summary>
        /// Creates a cyclic record file with the specified file settings, size and record number.
        /// </summary>
        int CreateCyclicRecordFile(byte FileNumber, byte ComSettings, ushort AccessRights, uint RecordSize, uint MaxRecordsNbr, byte[] IsoFileID = null);
        /// <summary>
        /// Deletes the specified file
        /// </summary>
        int DeleteFile(byte FileNumber);
        /// <summary>
        /// Reads the data of the specified file.
        /// </summary>
        int ReadFileData(byte FileNumber, uint Offset, uint Length, out byte[] bFileData, bool UseDecipher, byte[] Key, byte[] IV);
        /// <summary>
        /// Reads the data of the specified file.
        /// </summary>
        int ReadFileData(byte FileNumber, uint Offset, uint Length, out byte[] bFileData, byte CommSettings, byte[] Key, byte[] IV);
        /// <summary>
        /// Writes the data to the specified file (Standard Data and Backup).
        /// </summary>
        int WriteFileData(byte FileNumber, uint Offset, uint Length, byte[] bFileData, bool UseDecipher, byte[] Key, byte[] IV);
        /// <summary>
        /// Gets the error message for the given error number.
        /// </summary>
        string GetErrorMessage(byte ErrorNumber);
        /// <summary>
        /// Commits the transaction.
        /// </summary>
        int CommitTransaction();
    }
}
