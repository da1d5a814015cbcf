/*
 * Programs a DESFire card through another I_MifareDesfire reader that it wraps, and forwards every
 * interface call to that reader. FormatCard runs the whole sequence. It authenticates at the
 * master application 000000, then either formats the card or reads the applications already on it.
 * It then creates each configured application with its files, writes the application keys, and
 * finally sets the master key and key settings. Each step's result is kept in one int, nRet, where
 * 0 means success, and most steps run only while it is still 0. Settings and Reader must be
 * assigned before use, and the reader's Crypto is switched for each application and restored from
 * a saved value when authentication fails.
 */
using System;
using System.Collections.Generic;
using VELSATO.Crypto;
using VELSATO.Printer;

namespace VELSATO.RFID 
{
	public class MifareDesfireEncoding : I_MifareDesfire, I_BasicChipReader
	{
		#region Konstanten

		/// <summary>
		/// The selects and authentications in this class that use key number 0 with this ID act on
		/// card-level keys and settings rather than on one application.
		/// </summary>
		public const string C_MASTERAPPLICATIONID = "000000";

		#endregion

		#region Variablen

		/// <summary>
		/// Source of every key, key-settings byte and application list used by ResetMasterKey and
		/// FormatCard; both read it without a null check.
		/// </summary>
		private MifareDesfireEV1ChipReaderData _Settings;
		private I_MifareDesfire _Reader;

		#endregion

		#region Properties

		public MifareDesfireEV1ChipReaderData Settings
		{
			get { return _Settings; }
			set { _Settings = value; }
		}

		/// <summary>
		/// Reads and writes the wrapped reader's Crypto directly, so it throws
		/// NullReferenceException while no reader is set.
		/// </summary>
		public IDesfireNativeCrypto Crypto
		{
			get { return _Reader.Crypto; }
			set { _Reader.Crypto = value; }
		}

		public I_MifareDesfire Reader
		{
			get { return _Reader; }
			set { _Reader = value; }
		}

		#endregion

		#region Konstruktoren

		/// <summary>
		/// No reader yet: the BasicChipReader members then return "", false or -1, while the
		/// forwarding members throw until Reader is assigned.
		/// </summary>
		public MifareDesfireEncoding()
		{
			_Reader = null;
		}

		public MifareDesfireEncoding(I_MifareDesfire reader)
		{
			_Reader = reader;
		}


		#endregion

		#region Karte kodieren

		/// <summary>
		/// Selects the master application, authenticates key 0 with CardAdministrationMasterKey and
		/// then replaces key 0 with StandardKey using MasterKeySettings and extended setting 0x01.
		/// It returns 0 on success, -1 without a reader, or the first nonzero reader code.
		/// </summary>
		public int ResetMasterKey()
		{
			int nRet = 0;

			byte[] bSessionKey = null;

			//Master-PICC Kartenschlüssel mit CardAdministrationMasterKey authentifizieren

			if( _Reader == null )
			{
				nRet = -1;
				Logg("ERROR ResetMasterKey: " + nRet.ToString("X04") + " :: No Reader available!");
			}

			if (nRet == 0)
			{
				nRet = _Reader.SelectApplication(C_MASTERAPPLICATIONID);
			}

			if( nRet == 0 )
			{
				nRet = _Reader.AuthenticateDesFire(0x00, _Settings.CardAdministrationMasterKey, out bSessionKey);
			}

			//auf Bewohnerkartenschlüssel (_StandardKey) zürcksetzen

			if (nRet == 0)
			{
				// On failure the code is negated and its low byte is passed to GetErrorMessage;
				// for example, nRet = -0x1AE is logged as 01AE and looked up as 0xAE.
				nRet = _Reader.ChangeKey(0x00, _Settings.CardAdministrationMasterKey, _Settings.StandardKey, _Settings.MasterKeySettings, 0x01, MifareDesfireChangeKeyMethod.KeyNumberSameOrKeyChangeFree, bSessionKey);

				if (nRet == 0x00)
					Logg("ChangeDesFireMasterKey[0x00]: " + nRet.ToString());
				else
					Logg("ERROR ChangeDesFireMasterKey[0x00]: " + (nRet * -1).ToString("X04") + " :: " + _Reader.GetErrorMessage((byte)((nRet * -1) & 0xFF)));
			}

			return nRet;
		}

		/// <summary>
		/// Mode "ADD_UNI_APP" keeps the applications already on the card and adds only the missing
		/// ones. Mode "KABA" neither formats nor lists, and any other value formats the card first.
		/// ApplicationIDsToAdd null means every configured application; otherwise only IDs whose
		/// six-digit hex form appears in it are created. AddedApplicationIDs is assigned at the
		/// single return, even after a failure.
		/// </summary>
		public int FormatCard(string Mode, List<string> ApplicationIDsToAdd, out List<string> AddedApplicationIDs)
		{
			int nRet = 0;

			byte[] bSessionKey = null;
			byte[] bKey = null;

			AddedApplicationIDs = null;

			List<string> applicationsToSkip = new List<string>();
			List<string> addedApplications = new List<string>();

			//Master-PICC Kartenschlüssel mit CardAdministrationMasterKey authentifizieren

			if( Mode != "ADD_UNI_APP" )
			{
				// ResetMasterKey's result is not checked, so the authentication with StandardKey
				// below is what decides whether to continue.
				bKey = _Settings.StandardKey;

				ResetMasterKey();

				if (_Reader == null)
				{
					nRet = -1;
					Logg("ERROR ResetMasterKey: " + nRet.ToString("X04") + " :: No Reader available!");
				}

				if (nRet == 0)
				{
					nRet = _Reader.SelectApplication(C_MASTERAPPLICATIONID);
					Logg("SelectPiccApplication: " + nRet.ToString());
				}

				if (nRet == 0)
				{
					Logg("Authenticate - WorkingKey: ********");
					nRet = _Reader.AuthenticateDesFire(0x00, bKey, out bSessionKey);
					Logg("Authenticate: " + nRet.ToString());
				}
			}
			else
			{
				// In add mode the card is first tried with the admin master key. If that fails,
				// StandardKey is tried, and success clears Mode to "". The card is then formatted
				// and fully reconfigured like a non-add run.
				bKey = _Settings.CardAdministrationMasterKey;

				if (nRet == 0)
				{
					nRet = _Reader.SelectApplication(C_MASTERAPPLICATIONID);
					Logg("SelectPiccApplication: " + nRet.ToString());
				}

				if (nRet == 0)
				{
					Logg("Authenticate - WorkingKey: ********");
					nRet = _Reader.AuthenticateDesFire(0x00, bKey, out bSessionKey);
					Logg("Authenticate: " + nRet.ToString());
				}

				if (nRet != 0)
				{
					bKey = _Settings.StandardKey;

					//Alles OK
					nRet = 0;

					if (nRet == 0)
					{
						nRet = _Reader.SelectApplication(C_MASTERAPPLICATIONID);
						Logg("SelectPiccApplication: " + nRet.ToString());
					}

					if (nRet == 0)
					{
						Logg("Authenticate - WorkingKey: ********");
						nRet = _Reader.AuthenticateDesFire(0x00, bKey, out bSessionKey);
						Logg("Authenticate: " + nRet.ToString());
						if (nRet == 0)
						{
							Mode = "";
						}
					}
				}
			}

			// In KABA mode nothing is formatted or listed, so the skip list stays empty and
			// creation is attempted for every selected application.
			if (nRet == 0
				&& Mode != "KABA" )
			{
				if (Mode == "ADD_UNI_APP")
				{
					string[] aApplications = null;

					// Existing IDs are matched as exact strings against ID.ToString("X06"); for
					// example, ID 0x12AB compares as "0012AB".
					nRet = _Reader.GetApplicationIDs(out aApplications);

					if (nRet == 0)
					{
						if (aApplications != null)
						{
							applicationsToSkip.AddRange(aApplications);
						}

						Logg("GetApplicationIDs: " + nRet.ToString());
					}
				}
				else
				{
					nRet = _Reader.FormatPICC();
					Logg("FormatDesfirePICC: " + nRet.ToString());
				}
			}

			if (nRet == 0)
			{
				//Jede Applikation der Programmierdaten einzeln abarbeiten
				IDesfireNativeCrypto currentCrypto = _Reader.Crypto;

				foreach (DesFireAppData appData in _Settings.Applications)
				{
					// Skip and filter checks come before the error check, so an earlier failure
					// only ends the loop once an application passes both filters.
					if(applicationsToSkip.Contains(appData.ID.ToString("X06")))
						continue;
					
					if (ApplicationIDsToAdd != null) //only those applications in the list
					{
						if (!ApplicationIDsToAdd.Contains( appData.ID.ToString("X06") ) )
							continue;
					}

					if (nRet != 0)
						break;

					//Karten AdminKey erstmal mit Master-Settings authentifizieren
					_Reader.Crypto = MifareDesfireEV1ChipReaderData.GetAuthMethod(_Settings.MasterKeyDef);

					// Each application starts from the card level again, because creating an
					// application needs the master application selected and authenticated.
					if (nRet == 0)
					{
						nRet = _Reader.SelectApplication(C_MASTERAPPLICATIONID);
						Logg("SelectPiccApplication: " + nRet.ToString());
					}

					// This authentication runs even if the select failed; a failure leads to one
					// retry with the saved crypto, and the retry's result decides whether the
					// application is created.
					nRet = _Reader.AuthenticateDesFire(0x00, bKey, out bSessionKey);
					Logg("Authenticate: " + nRet.ToString());
					if (nRet != 0)
					{
						_Reader.Crypto = currentCrypto;

						nRet = _Reader.SelectApplication(C_MASTERAPPLICATIONID);
						Logg("SelectPiccApplication: " + nRet.ToString());

						nRet = _Reader.AuthenticateDesFire(0x00, bKey, out bSessionKey);
						Logg("Authenticate: " + nRet.ToString());
					}

					if (nRet == 0)
					{
						// The application ID goes to the reader as six hex digits together with
						// both key-settings bytes from the configuration.
						nRet = _Reader.CreateApplication(appData.ID.ToString("X06"), appData.KeySettings, appData.KeySettings2);
						Logg("CreateDesfireApplication: " + nRet.ToString());
					}
					if (nRet == 0)
					{
						// The ID is recorded as soon as creation succeeds and before its files are
						// made; the key pass below visits only recorded IDs.
						addedApplications.Add(appData.ID.ToString("X06"));
						nRet = _Reader.SelectApplication(appData.ID.ToString("X06"));
						Logg("SelectDesFireApplication: " + nRet.ToString());
					}

					if (nRet == 0)
					{
						//Hard-coded DES-Standardkarten-Key wiefer hinzufügen (bzw. initialisieren)

						byte[] nullKey = new byte[16];
						// Key number 0 of the new application is authenticated with this key set,
						// using the crypto chosen from the application's KeySettings2.
						DesfireKeySet keySet = new DesfireKeySet(0, nullKey, "NullKey");

						if (keySet == null)
						{
							Logg("Authentication failed! [Get App Master Key]: no key found!");
							nRet = -1;
						}

						//Wenn APP Einstellungen ANDERS sind, als Master-Applikationswerte müssen sie neu gesetzt werden
						if( nRet == 0 )
						{
							_Reader.Crypto = MifareDesfireEV1ChipReaderData.GetAuthMethod(appData.KeySettings2);
						}

						if (nRet == 0)
						{	
							nRet = _Reader.AuthenticateDesFire((byte)keySet.KeyNr, keySet.Key, out bSessionKey);
							Logg("Authenticate: " + nRet.ToString());
						}
					}

					//CreateFile(s)
					if (nRet == 0)
					{
						// Only StdDataFile and BackupFile entries are created, and other file
						// types are passed over without changing nRet; once a file fails, the
						// remaining files are skipped.
						foreach (DesfireFile file in appData.Files)
						{
							if (nRet == 0)
							{
								if (file.FileType == DesfireFileType.StdDataFile)
								{
									nRet = _Reader.CreateStdFile(file.FileNumber, file.CommSettings, file.AccessRights, file.Filesize);
									Logg("CreateDesfireStdFile[0x" + file.FileNumber.ToString("X02").ToUpper() + "]: " + nRet.ToString());
								}
								else if (file.FileType == DesfireFileType.BackupFile)
								{
									nRet = _Reader.CreateBackupFile(file.FileNumber, file.CommSettings, file.AccessRights, file.Filesize);
									Logg("CreateDesfireBackupFile[0x" + file.FileNumber.ToString("X02").ToUpper() + "]: " + nRet.ToString());
								}
							}
						}
					}
				}

				//Ruecksetzung der Applikationen auf Ihre KeyDefinitions
				//passendes "|" Bit setzen beachten!

				if (nRet == 0)
				{
					// Outside add mode the card still has StandardKey as key 0 at this point. The
					// code authenticates with it, trying the MasterKeyDef crypto first and the
					// saved crypto second. It then replaces key 0 with CardAdministrationMasterKey
					// and sets the extended setting to MasterKeyDef with bit 0 set; for example,
					// 0x80 becomes 0x81.
					if (Mode != "ADD_UNI_APP")
					{
						nRet = _Reader.SelectApplication(C_MASTERAPPLICATIONID);

						//Karten AdminKey erstmal mit Master-Settings authentifizieren
						if (nRet == 0)
						{
							_Reader.Crypto = MifareDesfireEV1ChipReaderData.GetAuthMethod(_Settings.MasterKeyDef);
						}
						if (nRet == 0)
						{
							nRet = _Reader.AuthenticateDesFire(0x00, bKey, out bSessionKey);
							Logg("Authenticate[000000]: " + nRet.ToString());
						}

						if (nRet != 0)
						{
							nRet = _Reader.SelectApplication(C_MASTERAPPLICATIONID);

							//Applikations AdminKey auch mit RESET-Settings authentifizieren falls die AdminSettings auf die Standardkarte zurückgerollt wurden
							if (nRet == 0)
							{
								_Reader.Crypto = currentCrypto;
							}
							if (nRet == 0)
							{
								nRet = _Reader.AuthenticateDesFire(0x00, bKey, out bSessionKey);
								Logg("Authenticate[000000]: " + nRet.ToString());
							}
						}

						if (nRet == 0)
						{
							//Applikationsspezifische Settings an der Masterapplikation anpassen
							nRet = _Reader.ChangeKey(0x00, bKey, _Settings.CardAdministrationMasterKey, 
								_Settings.MasterKeySettings, (byte)(_Settings.MasterKeyDef | 0x01), MifareDesfireChangeKeyMethod.KeyNumberSameOrKeyChangeFree, bSessionKey);

							if (nRet == 0x00)
								Logg("ChangeDesFireMasterKey[0x00]: " + nRet.ToString());
							else
								Logg("ERROR ChangeDesFireMasterKey[0x00]: " + (nRet * -1).ToString("X06"));
						}
					}

					//Applikationskeys in alle eigenen App's schreiben

					if (nRet == 0)
					{
						// Second pass over the recorded applications: select each one and
						// authenticate key 0 with appKey under its KeySettings2 crypto. Then
						// change its keys in the order of appData.Keys, using appKey as the old
						// key each time.
						foreach (DesFireAppData appData in _Settings.Applications)
						{
							string appId = appData.ID.ToString("X06");
							byte[] appKey = new byte[16];
							
							if (addedApplications.Contains(appId) == false)
								continue;

							if (nRet == 0)
								nRet = _Reader.SelectApplication(appId);

							//Karten AdminKey erstmal mit RESET-Settings authentifizieren 
							//da die AdminSettings auf die Grundeinstellungen zurückgerollt wurden
							if (nRet == 0)
							{
								_Reader.Crypto = MifareDesfireEV1ChipReaderData.GetAuthMethod(appData.KeySettings2);
							}
							if (nRet == 0)
							{
								nRet = _Reader.AuthenticateDesFire(0x00, appKey, out bSessionKey);
								Logg("Authenticate[" + appId + "]: " + nRet.ToString());
							}

							//ACHTUNG!!! Key0 als letztes ändern, da alle anderen Keys noch mit der Standardkonfiguration authentifizierbar ist!
							if (nRet == 0)
							{
								foreach (DesfireKeySet ks in appData.Keys)
								{
									if (nRet == 0)
									{
										//Applikationsspezifische Settings am Application-Master anpassen
										if (ks.KeyNr == 0x00)
											nRet = _Reader.ChangeKey((byte)ks.KeyNr, appKey, ks.Key, appData.KeySettings, appData.KeySettings2, MifareDesfireChangeKeyMethod.KeyNumberSameOrKeyChangeFree, bSessionKey, ks.KeyVersion);
										else
											nRet = _Reader.ChangeKey((byte)ks.KeyNr, appKey, ks.Key, appData.KeySettings, appData.KeySettings2, MifareDesfireChangeKeyMethod.KeyNumberDifferentAndKeyChangeNotFree, bSessionKey, ks.KeyVersion);

										if (nRet == 0x00)
											Logg("Change Application Key[0x" + ks.KeyNr.ToString("X02") + "]: " + nRet.ToString());
										else
											Logg("ERROR at Change Application Key[0x" + ks.KeyNr.ToString("X02") + "]: 0x" + (nRet * -1).ToString("X02") + " :: " + _Reader.GetErrorMessage((byte)((nRet * -1) & 0xFF)));
									}

									//Neuen AppKey zum Authentifizieren verwenden
									if (nRet == 0)
									{
										// After each change the session is reopened with the first
										// entry of appData.Keys, so the order of that list decides
										// which key authenticates the next change.
										DesfireKeySet firstKey = appData.Keys[0];
										nRet = _Reader.AuthenticateDesFire((byte)firstKey.KeyNr, firstKey.Key, out bSessionKey);
										Logg("Authenticate with new application key[0x" + appData.ID.ToString("X02") + "]: " + nRet.ToString());
									}
								}
							}
						} //foreach application
					}
				}

				//Master-Applikation neu konfigurieren. 
				//Das muss direkt am Schluss passieren, da danach evtl. die Authentifizierung abgeschaltet wird!
				//Shutdown authentifization mechanism!
				//Evt. gesetzten Bit im KeySettings Byte beachten!
				if (Mode != "ADD_UNI_APP")
				{
					// Key 0 of the master application is now CardAdministrationMasterKey, so that
					// key is used here, first with the MasterKeyDef crypto and then with the saved
					// one. In add mode this block is skipped and the master key and settings stay
					// as they were.
					if (nRet == 0)
					{
						nRet = _Reader.SelectApplication(C_MASTERAPPLICATIONID);

						//Karten AdminKey erstmal mit Master-Settings authentifizieren
						if (nRet == 0)
						{
							_Reader.Crypto = MifareDesfireEV1ChipReaderData.GetAuthMethod(_Settings.MasterKeyDef);
						}
						if (nRet == 0)
						{
							nRet = _Reader.AuthenticateDesFire(0x00, _Settings.CardAdministrationMasterKey, out bSessionKey);
							Logg("Authenticate[000000]: " + nRet.ToString());
						}

						if (nRet != 0)
						{
							nRet = _Reader.SelectApplication(C_MASTERAPPLICATIONID);

							//Applikations AdminKey auch mit RESET-Settings authentifizieren falls die AdminSettings auf die Standardkarte zurückgerollt wurden
							if (nRet == 0)
							{
								_Reader.Crypto = currentCrypto;
							}
							if (nRet == 0)
							{
								nRet = _Reader.AuthenticateDesFire(0x00, _Settings.CardAdministrationMasterKey, out bSessionKey);
								Logg("Authenticate[000000]: " + nRet.ToString());
							}
						}
					}

					if (nRet == 0)
					{
						//Königsdisziplin (hoffentlich waren wir jetzt erfolgreich)
						//Wenn nun das Applikations-Management deaktiviert wird
						//kann man ggf. keine Wiederholung der Prozedur mehr starten
						//und die Karte sitzt auf ewig auf 0x0F und muss entsorgt werden!
						nRet = _Reader.ChangeKeySettings(_Settings.MasterKeySettings, (byte)(_Settings.MasterKeyDef | 0x01), bSessionKey);

						Logg("ChangeKeySettings[000000]: " + nRet.ToString());
						if (nRet != 0)
						{
							Logg("Error at ChangeKeySettings[000000]: " + (nRet * -1).ToString("X02") + " :: " + _Reader.GetErrorMessage((byte)((nRet * -1) & 0xFF)));
						}
					}
				}
			}

			// Includes every application created before any failure, so a caller can see what was
			// partly written.
			AddedApplicationIDs = addedApplications;

			return nRet;
		}

		#endregion

		#region Schreib-/Lese- Funktionen

		#region Logging

		/// <summary>
		/// Messages reach the wrapped reader only if it implements I_Logging; with no reader, or
		/// one without logging, they are dropped without any error.
		/// </summary>
		private void Logg(string Data, bool bfLogToDebugView = true)
		{ 
			if( _Reader is I_Logging )
				(_Reader as I_Logging).Logg(Data, bfLogToDebugView);
		}

		#endregion

		#endregion

		#region BasicChipReader

		/// <summary>
		/// Each BasicChipReader member forwards only when the wrapped reader implements
		/// I_BasicChipReader and otherwise returns "", false or -1; a null reader also gets these
		/// fallbacks.
		/// </summary>
		public string CardNrId
		{
			get
			{
				if (_Reader is I_BasicChipReader)
					return (_Reader as I_BasicChipReader).CardNrId;
				else
					return "";
			}
		}

		public bool CardInReader
		{
			get
			{
				if (_Reader is I_BasicChipReader)
					return (_Reader as I_BasicChipReader).CardInReader;
				else
					return false;
			}
		}

		public int Open(string strPortName)
		{
			if (_Reader is I_BasicChipReader)
				return (_Reader as I_BasicChipReader).Open(strPortName);
			else
				return -1;
		}

		public int Open(BasicPrinter Printer)
		{
			if (_Reader is I_BasicChipReader)
				return (_Reader as I_BasicChipReader).Open(Printer);
			else
				return -1;
		}

		public int Close()
		{
			if (_Reader is I_BasicChipReader)
				return (_Reader as I_BasicChipReader).Close();
			else
				return -1;
		}

		#endregion

		#region I_MifareDesfire

		/// <summary>
		/// This member and the I_MifareDesfire members below pass their arguments and results
		/// through unchanged. They throw NullReferenceException while no reader is set.
		/// </summary>
		public int GetVersionInfo(out UInt16 MemSizeB, out string HW_Version, out string SW_Version, out string UID, out string BatchNr, out string ProdWWYY)
		{
			return _Reader.GetVersionInfo(out MemSizeB, out HW_Version, out SW_Version, out UID, out BatchNr, out ProdWWYY);
		}
		
		public int GetApplicationIDs(out string[] AppIDs)
		{
			return _Reader.GetApplicationIDs(out AppIDs);
		}

		public int SelectApplication(string AppID_3Byte)
		{
			return _Reader.SelectApplication(AppID_3Byte);
		}

		public int GetFileIDs(out Byte[] FIDs)
		{
			return _Reader.GetFileIDs(out FIDs);
		}

		public int GetKeySettings(out Byte KeySettings, out Byte MaxNrOfKeys)
		{
			return _Reader.GetKeySettings(out KeySettings, out MaxNrOfKeys);
		}

		public int ChangeKeySettings(byte KeySetting, byte KeySettingExt, byte[] SessionKey)
		{
			return _Reader.ChangeKeySettings(KeySetting, KeySettingExt, SessionKey);
		}

		public int ChangeKey(byte KeyNr, byte[] OldKey, byte[] NewKey, byte KeySetting, byte KeySettingExt, MifareDesfireChangeKeyMethod Method, byte[] SessionKey, Byte KeyVersion = 0)
		{
			return _Reader.ChangeKey(KeyNr, OldKey, NewKey, KeySetting, KeySettingExt, Method, SessionKey, KeyVersion);
		}

		public int AuthenticateDesFire(byte KeyNr, byte[] Key, out byte[] SessionKey)
		{
			return _Reader.AuthenticateDesFire(KeyNr, Key, out SessionKey);
		}

		public int CreateApplication(string AID_3Byte, byte KeySetting, byte KeySettingExt, byte[] IsoFileID = null, byte[] IsoDfName = null)
		{
			return _Reader.CreateApplication(AID_3Byte, KeySetting, KeySettingExt, IsoFileID, IsoDfName);
		}

		public int DeleteApplication(string AID_3Byte)
		{
			return _Reader.DeleteApplication(AID_3Byte);
		}

		public int FormatPICC()
		{
			return _Reader.FormatPICC();
		}

		public int GetFileSettings(byte FileNumber, out MifareDesfireFileSettings FS)
		{
			return _Reader.GetFileSettings(FileNumber, out FS);
		}

		public int ChangeFileSettings(Byte FileNumber, Byte ComSettings, UInt16 AccessRights, bool UseDecipher, byte[] Key, byte[] IV)
		{
			return _Reader.ChangeFileSettings(FileNumber, ComSettings, AccessRights, UseDecipher, Key, IV);
		}

		public int CreateStdFile(byte FileNumber, byte ComSettings, UInt16 AccessRights, UInt32 FileSize, byte[] IsoFileID = null)
		{
			return _Reader.CreateStdFile(FileNumber, ComSettings, AccessRights, FileSize, IsoFileID);
		}

		public int CreateBackupFile(byte FileNumber, byte ComSettings, UInt16 AccessRights, UInt32 FileSize, byte[] IsoFileID = null)
		{
			return _Reader.CreateBackupFile(FileNumber, ComSettings, AccessRights, FileSize, IsoFileID);
		}

		public int CreateCyclicRecordFile(byte FileNumber, byte ComSettings, UInt16 AccessRights, UInt32 RecordSize, UInt32 MaxRecordsNbr, byte[] IsoFileID = null)
		{
			return _Reader.CreateCyclicRecordFile(FileNumber, ComSettings, AccessRights, RecordSize, MaxRecordsNbr, IsoFileID);
		}

		public int DeleteFile(Byte FileNumber)
		{
			return _Reader.DeleteFile(FileNumber);
		}

		public int ReadFileData(byte FileNumber, UInt32 Offset, UInt32 Length, out byte[] bFileData, bool UseDecipher, byte[] Key, byte[] IV)
		{
			return _Reader.ReadFileData(FileNumber, Offset, Length, out bFileData, UseDecipher, Key, IV);
		}

		public int ReadFileData(byte FileNumber, UInt32 Offset, UInt32 Length, out byte[] bFileData, byte CommSettings, byte[] Key, byte[] IV)
		{
			return _Reader.ReadFileData(FileNumber, Offset, Length, out bFileData, CommSettings, Key, IV);
		}

		public int WriteFileData(byte FileNumber, UInt32 Offset, UInt32 Length, byte[] bFileData, bool UseDecipher, byte[] Key, byte[] IV)
		{
			return _Reader.WriteFileData(FileNumber, Offset, Length, bFileData, UseDecipher, Key, IV);
		}

		public string GetErrorMessage(byte ErrorNumber)
		{
			return _Reader.GetErrorMessage(ErrorNumber);
		}

		public int CommitTransaction()
		{
			return _Reader.CommitTransaction();
		}
		#endregion
	}
}
