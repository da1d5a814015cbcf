/*
 * Extends a card's validity. ProcessCard reads a key from the chip and asks the ODBC database for
 * a validity date and a library number. It writes that number onto the chip and, when ODBC is on,
 * stores the key, card number and date back in the database. ReadDatabaseKeyFromChip fills
 * _DatabaseKey, which ExtendValitity then uses unless _TestDatabaseKey overrides it;
 * ExtendValitity sets _ExpireDate and _ShortExpireDate for the caller. The reader is opened inside
 * ReadDatabaseKeyFromChip and closed at the end of ProcessCard, so every chip write runs between
 * those two points.
 */
namespace Validation
{
    using System;
    using System.Text;
    using System.Threading;
    using VELSATO.VELSATO_Utils;
    using VELSATO.Printer;

    /// <summary>
    ///   Verlängerung der Gültigkeit der jeweiligen UniCard für die Universität Brinetor
    /// </summary>
    public class CardValidationBrinetor: CardValidation
    {
        // Variablen welche im Chip gesetzt werden müssen
        private const byte SECTOR_SIZ = 4;
        /// <summary>
        /// Sector 4, block 2 is the location that ReadDatabaseKeyFromChip reads through its own
        /// local constants (block 4 * 4 + 2 = 18).
        /// </summary>
        private const byte SEC_MAT_NR = 4;
        private const byte BLK_MAT_NR = 2;
        private const byte OFF_MAT_NR = 0;
        private const byte LEN_MAT_NR = 10;

        // Bibliotheksnummer
        private const byte SEC_LIB_NR = 1;
        /// <summary>
        /// Sector 1 holds the library number; SetLibraryNumberOnMifare writes its first block, 1 *
        /// 4 = 4, and copies at most LEN_LIB_NR bytes into it.
        /// </summary>
        private const byte BLK_LIB_NR = 0;
        private const byte OFF_LIB_NR = 0;
        private const byte LEN_LIB_NR = 10;

        #region constructor/destructor

        public CardValidationBrinetor()
        {
        }


        public CardValidationBrinetor(VELSATO.RFID.ChipReaderTypes ChipReaderType):
        base(ChipReaderType)
        {
        }


        /// <summary>
        /// The finalizer hands cleanup to ClearRessources from the base class.
        /// </summary>
        ~CardValidationBrinetor()
        {
            ClearRessources();
        }
        #endregion

        #region virtual function

        /// <summary>
        /// Opens the reader and fills _DatabaseKey; returns 0 on success, -2000 if Open threw, and
        /// otherwise the code of the reader call that failed.
        /// </summary>
        public override int ReadDatabaseKeyFromChip()
        {
            var sb = new StringBuilder(8);
            var keyRaw = new byte[16];
            var iRet = 0;

            try
            {
                _log.LogToFile_Date("#### ReadDatabaseKeyFromChip()");
                _log.LogToFile_Date("#### Chipreader Error: " + _ChipReader.ErrorState);
                // The reader is opened here rather than in ProcessCard, and the one-second pause
                // runs after Open returns, whatever its result.
                iRet = _ChipReader.Open(_ChipReader.ReaderName);
                Thread.Sleep(1000);
            }
            catch (System.Exception ex)
            {
                iRet = -2000;
                _log.LogToFile_Date("Exception at Chipreader Open: " + ex.Message);
            }

            if (iRet == 0)
            {
                _log.LogToFile_Date("%%%% Chipreader Opened and closed!");
                // Set before ReadChipCardNumber so that it applies to CardNrId, which is the key
                // for NFC type 2 cards and is later stored by ProcessCard.
                _ChipReader.UseReverseUID = true;
                iRet = _ChipReader.ReadChipCardNumber();

                _log.LogToFile_Date("iRet = _ChipReader.ReadChipCardNumber(): " + iRet);
                if (iRet == 0)
                {
                    _log.LogToFile_Date("Kartentype: " + (_ChipReader as VELSATO.RFID.MifarePCSCReader).CardType);
                    _log.LogToFile_Date("Karten-ATR: " + (_ChipReader as VELSATO.RFID.MifarePCSCReader).ATR);
                    // Both casts assume the reader is a MifarePCSCReader. NFC type 2 cards skip
                    // authentication and the block read, and their card number itself becomes the
                    // key.
                    if ((_ChipReader as VELSATO.RFID.MifarePCSCReader).CardType == VELSATO.RFID.RfidCardType.TYPE_NFC_T2)
                    {
                        _DatabaseKey = _ChipReader.CardNrId;
                    }
                    else
                    {
                        // Authenticates to block 18, the same block that is read below, with key
                        // type 'A'.
                        iRet = _ChipReader.AuthenticateToRead(18, 'A', 1);
                        if (iRet == 0)
                        {
                            _log.LogToFile_Date("_DatabaseKey lesen...");

                            /**** Neue Matrikelnummer *****/
                            const int matriculationSector = 4;
                            const int matriculationBlock = 2;

                            // With 4 blocks per sector, the block is 4 * 4 + 2 = 18.
                            const int blockNbr = matriculationSector * 4 + matriculationBlock;
                            _log.LogToFile_Date("Blocknummer: " + blockNbr);
                            iRet = _ChipReader.Read(blockNbr, 16, ref keyRaw);

                            if (iRet == 0)
                            {
                                // Only the first 4 of the 16 bytes form the key, as lowercase
                                // two-digit hex; for example, bytes 00 12 ab 3f give "0012ab3f",
                                // which is trimmed to "12ab3f".
                                for (var i = 0; i < 4; i++)
                                {
                                    sb.Append(String.Format("{0:x2}", keyRaw[i]));
                                }

                                _DatabaseKey = sb.ToString().TrimStart('0');

                                _log.LogToFile_Date("_DatabaseKey: " + _DatabaseKey);
                            }
                            else
                            {
                                _DatabaseKey = string.Empty;

                                _log.LogToFile_Date("Error at DatabaseKey-Read: " + iRet);
                            }
                        }
                        else
                        {
                            // A failed authentication leaves _DatabaseKey as it was and clears
                            // _ExpireDate instead; iRet carries the error code out.
                            _ExpireDate = string.Empty;
                        }
                    }
                }
                else
                {
                    _ExpireDate = string.Empty;
                }
            }
            else
            {
                _ExpireDate = string.Empty;
                _log.LogToFile_Date("Chipreader could not be opened!" + iRet);
            }


            sb = null;
            keyRaw = null;

            return iRet;
        }


        /// <summary>
        ///   Funktion V.2 zum setzen der Bibliotheksnummer
        ///   mit Hilfe Mifare-Kommandos
        /// </summary>
        /// <param name="LibraryNumber">Bibliotheksnummer 10-stellig</param>
        /// <returns>0 bei Erfolg, im Fehlerfall kleiner 0 (int)</returns>
        public override int SetLibraryNumberOnChip(string LibraryNumber)
        {
            var iRet = 0;

            // Both supported reader types take the same Mifare path; any other type returns -1
            // without touching the chip.
            if (ChipReaderType == VELSATO.RFID.ChipReaderTypes.Mifare_Contact_Cherry)
            {
                iRet = SetLibraryNumberOnMifare(LibraryNumber);
            }
            else if (ChipReaderType == VELSATO.RFID.ChipReaderTypes.ChipreaderPCSC)
            {
                iRet = SetLibraryNumberOnMifare(LibraryNumber);
            }
            else
            {
                iRet = -1;
            }

            return iRet;
        }


        /// <summary>
        /// Builds a 16-byte block from _DateBuffer, overlays the ASCII library number from byte 0,
        /// and writes it to block 4. _DateBuffer must be at most 16 bytes, or BlockCopy throws. For
        /// example, "123456" replaces bytes 0-5, and bytes 6-15 keep _DateBuffer's content, or zero
        /// past its end.
        /// </summary>
        private int SetLibraryNumberOnMifare(string LibraryNumber)
        {
            var buf = new byte[16];

            Buffer.BlockCopy(_DateBuffer, 0, buf, 0, _DateBuffer.Length);
            // At most LEN_LIB_NR bytes of the library number are copied.
            var libBytes = Encoding.ASCII.GetBytes(LibraryNumber);
            Buffer.BlockCopy(libBytes, 0, buf, 0, Math.Min(libBytes.Length, LEN_LIB_NR));

            // SEC_LIB_NR * 4 gives block 4, authenticated with key B. The write runs only if
            // authentication returned 0; otherwise the authentication code is returned.
            var iRet = _ChipReader.AuthenticateToWrite(SEC_LIB_NR * 4, 'B', 1);
            if (iRet == 0)
            {
                iRet = _ChipReader.Write(SEC_LIB_NR * 4, 16, buf);
            }

            buf = null;
            return iRet;
        }


        /// <summary>
        /// Returns 0 on success, -1 if the chip key could not be read, -2 if all three extension
        /// attempts failed, and -7 if the database write-back failed.
        /// </summary>
        public override int ProcessCard()
        {
            var iRet = 0;

            DoInfoTranslation("ReadCard", PrinterFunc.None, -1);
            LogToFile("Karte wird gelesen...");

            // When the reader's error state is -1013 it is closed and reopened, and
            // ReadDatabaseKeyFromChip then opens it once more.
            if ((long)_ChipReader.ErrorState == -1013)
            {
                _ChipReader.Close();
                _ChipReader.Open(_ChipReader.ReaderName);
            }

            if (ReadDatabaseKeyFromChip() == 0)
            {
                LogToFile("Matrikelnummer: " + _DatabaseKey);
                LogToFile("Datenbank wird abgefragt...");
                DoInfoTranslation("DatabaseQuery", PrinterFunc.None, -1);

                var extendResult = -1;
                // Up to three attempts are made, and each one reruns the database query and, on
                // non-NFC cards, the library number write.
                for (var attempt = 0; attempt < 3; attempt++)
                {
                    extendResult = ExtendValitity("");
                    if (extendResult == 0)
                    {
                        break;
                    }
                }

                if (extendResult == 0)
                {
                    LogToFile("GültikeitDB: " + _ExpireDate);

                    // Stores the key, card number and validity date; a nonzero result turns the
                    // whole run into -7.
                    if (_OdbcCon.OdbcSettings.UseOdbc
                        && _OdbcCon.SetDBDataBrinetor(_DatabaseKey, _ChipReader.CardNrId, _ExpireDate) != 0)
                    {
                        iRet = -7;
                        LogToFile("Fehler beim Rückschreiben in die Datenbank!");
                    }
                }
                else
                {
                    iRet = -2;
                    LogToFile("Fehler bei Verlängerung!");
                }
            }
            else
            {
                iRet = -1;
                LogToFile("Fehler beim lesen der MifareID!");
            }

            // The reader is closed on every path, so each card opens it afresh in
            // ReadDatabaseKeyFromChip.
            if (_ChipReader != null)
            {
                _ChipReader.Close();
            }

            return iRet;
        }


        /// <summary>
        ///   Überladene abstrakte Funktion zum Verlängern der Gültigkeit
        /// </summary>
        /// <param name="TestKey"></param>
        public override int ExtendValitity(string TestKey = "")
        {
            // Returns 0 on success; -2 with ODBC off; -4 on a failed or throwing query; -3 with
            // fewer than two result fields or a date under eight characters; or the code of a
            // failed chip write.
            var iRet = 0;
            var dbValidDate = string.Empty;
            var dbLibNumber = string.Empty;

            LogToFile(" ---- " + _TestDatabaseKey);

            try
            {
                // A non-empty _TestDatabaseKey replaces the key that was read from the chip.
                if (_TestDatabaseKey != "")
                {
                    _DatabaseKey = _TestDatabaseKey;
                }
                LogToFile(_DatabaseKey);

                if (_OdbcCon.OdbcSettings.UseOdbc)
                {
                    // Logger transfer
                    _OdbcCon.Log = _log;

                    if (_OdbcCon.GetDBData(_DatabaseKey) == 0)
                    {
                        LogToFile("DB-Data ResultsCnt: " + _OdbcCon.Result.Count);
                        for (var i = 0; i < _OdbcCon.Result.Count; i++)
                        {
                            LogToFile("Result[" + i + "]: " + _OdbcCon.Result[i].String);
                        }

                        // Field 0 is the validity date and field 1 the library number; any further
                        // fields are only logged.
                        if (_OdbcCon.Result.Count > 1)
                        {
                            dbValidDate = _OdbcCon.Result[0].String;
                            dbLibNumber = _OdbcCon.Result[1].String;
                        }
                        else
                        {
                            LogToFile("Error: Zu wenige Felder!");
                            iRet = -3;
                        }
                    }
                    else
                    {
                        LogToFile("Error: Datenbankabfrage");
                        iRet = -4;
                    }
                }
                else
                {
                    iRet = -2;
                }
            }
            catch (System.Exception ex)
            {
                LogToFile("Error: Datenbankabfrage " + ex.Message);
                iRet = -4;
            }

            LogToFile("DB-Data GueltigBis: " + dbValidDate);
            LogToFile("DB-Data Bibliotheksnummer: " + dbLibNumber);

            // Assigned on every path, so a failed query leaves _ExpireDate empty.
            _ExpireDate = dbValidDate;

            // Datenbereich auf die Karte schreiben (Bibliotheksnummer)
            if (iRet == 0
                && (_ChipReader as VELSATO.RFID.MifarePCSCReader).CardType != VELSATO.RFID.RfidCardType.TYPE_NFC_T2
                && dbLibNumber != string.Empty)
            {
                // Skipped for NFC type 2 cards and for an empty library number; a failed write
                // makes the method fail even though _ExpireDate is already set.
                iRet = SetLibraryNumberOnChip(dbLibNumber);

                if (iRet == 0)
                {
                    LogToFile("Bibliotheksnummer erfolgreich auf MifareChip geschrieben!");
                }
                else
                {
                    LogToFile("Bibliotheksnummer NICHT auf MifareChip geschrieben!");
                    DoInfoTranslation("ErrorLibNumberNotWritten", PrinterFunc.None, -1);
                }
            }

            if (iRet == 0 && dbValidDate != string.Empty)
            {
                if (iRet == 0)
                {
                    // Keeps characters 0-5 and drops 6-7, so "ab.cd.efgh" becomes "ab.cd.gh"; a
                    // date shorter than 8 characters makes Substring throw, which yields -3.
                    const int monthPosition = 8;

                    try
                    {
                        var sec = dbValidDate.Substring(monthPosition, dbValidDate.Length - monthPosition);

                        _ShortExpireDate = dbValidDate.Substring(0, 6) + sec;
                    }
                    catch
                    {
                        iRet = -3;
                    }
                }
            }

            return iRet;
        }

        #endregion virtual function
    }
}
