/*
 * Reads Legic card data through a reader built into a printer, using the shared EasyPrinterComm
 * passed to Open(BasicPrinter); Open(string) does nothing. SetAuthentificationData must run first,
 * because each read branches on the ReaderMode of the stored settings. A read marks the printer as
 * waiting, sleeps two seconds and asks it for card data. It then splits the reply at carriage
 * returns into the card number and the other fields, and requires the card number to be a nonzero
 * decimal. Close only drops the reference, because other readers share the printer.
 */
using System;
using VELSATO.Printer;

namespace VELSATO.RFID
{
  public class TWN3LegicEasyPrinterChipReader  : BasicChipReader
  {
		#region PRIVATE

        /// <summary>
        /// Shared with other readers. Open casts the given printer to this type, and any other type
        /// ends in Open's catch as -1.
        /// </summary>
        private VELSATO.Printer.EasyPrinterComm _Printer;
        private LegicChipReaderData _Config;
        private string _LibraryNumber;
        private string _SSC;
        private string _SC;
        private string _ExtendedInfo;
        private string _ChipSerialNumber;
        private string _ChipSerialNumberHex;
        private string _CardType;
		
		#endregion

		#region PROPERTIES
        public string LibraryNumber
        {
            get { return _LibraryNumber;}
            set { _LibraryNumber = value;}
        }
        public string SSC
        {
            get { return _SSC; }
            set { _SSC = value; }
        }
        public string SC
        {
            get { return _SC; }
            set { _SC = value; }
        }
        public string ExtendedInfo
        {
            get { return _ExtendedInfo; }
            set { _ExtendedInfo = value; }
        }
        public string ChipSerialNumber
        {
            get { return _ChipSerialNumber; }
            set { _ChipSerialNumber = value; }
        }
        public string ChipSerialNumberHex
        {
            get { return _ChipSerialNumberHex; }
            set { _ChipSerialNumberHex = value; }
        }
        public string CardType
        {
            get { return _CardType;}
            set { _CardType = value;}
        }
		#endregion

		#region INTERFACE:
        public TWN3LegicEasyPrinterChipReader()
		{
			_Printer=null;
			_LibraryNumber = string.Empty;
			_SSC = string.Empty;
			_SC = string.Empty;
			_ExtendedInfo = string.Empty;
			_ChipSerialNumber= string.Empty;
			_ChipSerialNumberHex= string.Empty;
			_CardType= string.Empty;
		}
	
		~TWN3LegicEasyPrinterChipReader()
		{
			Close();
		}
	
		/// <summary>
		/// Returns 0 when the printer opens, -2 for null, and -1 when the cast or the open fails.
		/// </summary>
		public override int Open(BasicPrinter Printer)
		{
			int eReturn=0;
			try
			{
			if ( Printer != null)
			{
				_Printer=(EasyPrinterComm)Printer;
				_Printer.Open();
			}
			else
				eReturn= -2;
			}
			catch
				{
				eReturn= -1;
				}
			
			return eReturn;
		}	
		
		public override int Open(string strPortName)
		{
			return 0;
		}	
       
		public override int Close()
		{
			if(_Printer != null)
			{
				// _Printer will be closed by the main Printer Object !
				// The common Printer is used by other ChipReaders as  well !
				_Printer=null;
			}
			
			return 0;
		}

        /// <summary>
        /// Tries up to three times and returns the last result; each try sleeps two seconds, so a
        /// failing read takes at least six.
        /// </summary>
        public override int ReadChipCardNumber()
        {
            int eReturn = -1;
            // Handle Connection Problems:
            for (int i = 0; i < 3; i++)
            {
                eReturn = ReadChipCardNumberIntern();
                if (eReturn == (int)ChipcardErrors.NO_ERROR)
                    break;
            }
            return  eReturn;
        }
		
		private int ReadChipCardNumberIntern()
		{
			string sData = "";
			int eReturn= 0;
			string[] DataArr;
			if( _Printer != null)
			{
				_Printer.WaitForAnswer=true;
				_Printer.MessageToStateHandler=false;
				System.Threading.Thread.Sleep(2000);
				eReturn=_Printer.ReadRfidCardData( ref sData, _Config.ReaderMode);
				_Printer.WaitForAnswer=false;
				_Printer.MessageToStateHandler=true;
				
				if ( eReturn==(int)ChipcardErrors.NO_ERROR )
				{
					// Mode 3 only traces the reply and sets no fields, so the check at the end
					// runs on the card number left by an earlier read.
					if (_Config.ReaderMode == 3)
                    {
						System.Diagnostics.Trace.WriteLine("MODE3-DATA: " + sData); 					
					}
					else if (_Config.ReaderMode == 1)
					{
						// Mode 1 needs at least 77 characters and seven fields. The reply may use
						// the literal text "<cr>" as separator, which becomes a real CR before the
						// split. The fields are: type, card number, library number, extended info,
						// SSC, SC and chip serial in hex.
						if ( sData.Length >= 77 )
						{	
							try
							{
								sData = sData.Replace("<cr>", "\r");
								DataArr = sData.Split((char)13);
								
								if ( DataArr.Length >= 7 )
								{
									// hier setzen wir die den RFID-Code
									this._CardType = DataArr[0];
									this._CardNrId = DataArr[1];
									this._LibraryNumber = DataArr[2];
									this._ExtendedInfo = DataArr[3];
									this._SSC = DataArr[4];
									this._SC = DataArr[5];
									this._ChipSerialNumberHex = DataArr[6];
									
									if ( this._ChipSerialNumberHex=="E" )
										this._ChipSerialNumberHex ="0";
										
								
									try
									{
										// The hex serial becomes a decimal padded to at least 10
										// digits, e.g. "1A2B" gives 6699 and then "0000006699";
										// longer values stay as they are. Text that is not hex
										// clears the fields and gives READ_ERROR.
										this._ChipSerialNumber = Convert.ToInt64(this._ChipSerialNumberHex, 16).ToString();
										// mit den führenden "0" auf 10 Stellen bringen!
										while(this._ChipSerialNumber.Length < 10)
										{
											this._ChipSerialNumber = "0" + this._ChipSerialNumber; 
										}
									}
									catch
									{
										// ClearResult leaves both chip serial fields alone, so on
										// its other calls they keep the values from an earlier
										// read.
										this._ChipSerialNumber = string.Empty;
										this.ClearResult();
										eReturn = (int)ChipcardErrors.READ_ERROR;
									}
								}
								else
								{
									ClearResult();
									eReturn = (int)ChipcardErrors.READ_ERROR;
								}
							}
							catch
							{
								ClearResult();
								eReturn = (int)ChipcardErrors.READ_ERROR;
							}
						}
						else
						{
							ClearResult();
							eReturn = (int)ChipcardErrors.READ_ERROR;
						}
					}
					else
					{
						// Other modes need at least 68 characters and six fields, in the same
						// order but without the chip serial.
						if ( sData.Length >= 68 )
						{	
							try
							{
								sData = sData.Replace("<cr>", "\r");
								DataArr = sData.Split((char)13);
								
								if ( DataArr.Length >= 6 )
								{
									this._CardNrId = DataArr[1];
									this._LibraryNumber = DataArr[2];
									this._SSC = DataArr[4];
									this._SC = DataArr[5];
									this._ExtendedInfo = DataArr[3];
									this._CardType = DataArr[0];
								}
								else
								{
									ClearResult();
									eReturn = (int)ChipcardErrors.READ_ERROR;
								}
							}
							catch
							{
								ClearResult();
								eReturn = (int)ChipcardErrors.READ_ERROR;
							}
						}
						else
						{
							ClearResult();
							eReturn = (int)ChipcardErrors.READ_ERROR;
						}
					}
				}
				else
				{
					// Any nonzero result from the printer is reported as NO_CARD.
					ClearResult();
					eReturn= (int)ChipcardErrors.NO_CARD;
				}
			}
			else
			{
				ClearResult();
				eReturn = (int)ChipcardErrors.READER_NOT_AVAILABLE;
			}

			// The card number must parse as a nonzero decimal Int64. "12345" goes on to
			// FormatCardIdNr, while "0000" or non-digits clear the result and give READ_ERROR.
			if ( eReturn==(int)ChipcardErrors.NO_ERROR && _CardNrId != null)
			{
				Int64 iCardId = 0;
				try
				{ 
					iCardId= Convert.ToInt64( _CardNrId );
				}
				catch
				{
					iCardId=0;
				}
				
				if (iCardId == 0)
				{
					ClearResult();
					eReturn = (int)ChipcardErrors.READ_ERROR;
				}
				else
				{
					FormatCardIdNr();
				}
			}
		
			return eReturn ;
		}

		private void ClearResult()
		{
			_CardNrId = string.Empty;
			this._LibraryNumber= string.Empty;
			this._SSC= string.Empty;
			this._SC= string.Empty;
			this._ExtendedInfo= string.Empty;
			this._CardType= string.Empty;
		}

		/// <summary>
		/// A single attempt, with no retry and no use of _Config. From a reply of at least 10
		/// characters it takes six characters from index 4, e.g. "ABCD123456XY" gives "123456". The
		/// number is neither checked for zero nor formatted, and the other fields keep their
		/// values.
		/// </summary>
		public virtual int ReadChipCardNumberOnly()
		{
			int eReturn= 0;
			string sData="";
			if( _Printer != null)
			{
				_Printer.WaitForAnswer=true;
				_Printer.MessageToStateHandler=false;
				System.Threading.Thread.Sleep(2000);
				int  ret=_Printer.ReadRfidCardNumber( ref sData);
				_Printer.WaitForAnswer=false;
				_Printer.MessageToStateHandler=true;
				
				if ( ret==0 )
				{

					if ( sData.Length >= 10 )
					{	
						_CardNrId=sData.Substring(4,6);
					}
					else
					{
						_CardNrId=string.Empty;
						eReturn = (int)ChipcardErrors.READ_ERROR;
					}
				}
				else
				{
					_CardNrId=string.Empty;
					eReturn= (int)ChipcardErrors.NO_CARD;
				}
			}
			else
			{
				_CardNrId = string.Empty;
				eReturn = (int)ChipcardErrors.READER_NOT_AVAILABLE;
			}
		
			return eReturn ;
		}
		
		/// <summary>
		/// Stores the settings that ReadChipCardNumber branches on; any type other than
		/// LegicChipReaderData throws here.
		/// </summary>
		public override int SetAuthentificationData(BasicChipReaderData ChipreaderData)
		{
			_Config =(LegicChipReaderData)ChipreaderData ;
			return 0;
		}
        #endregion
    }
}
