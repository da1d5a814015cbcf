/*
 * Reads and changes one numbered point counter on a customer card through PC/SC reader wrappers.
 * The Punkte getter opens the customer card, reads the counter picked by the Börse number and
 * closes the card again. The three public change methods all go through ChangeCounterValue. It
 * reads the balance in its own session, checks the limits, then reopens the customer card and
 * either runs a MAC exchange with a terminal card in a second reader or sends a plain decrease. It
 * takes the new balance from the card's reply, or from Punkte when the reply is empty, and checks
 * it against the expected sum before handing it back through the ref argument.
 */
using System;

namespace EduCardLibrary
{
    public class EF_Punkte
    {
        private const int INC_VAL = 0;
        private const int DEC_VAL = 1;
        private const int DEC_UNSECURE_VAL = 2;

        private string mPunkte;
        private int mCcReaderNumber;
        /// <summary>
        /// Terminal-card reader index; the -1 set by the two-argument constructor makes
        /// TerminalCard.Activate(int) scan the readers for one tagged 'T' instead of using a fixed
        /// slot.
        /// </summary>
        private int mTcReaderNumber;
        /// <summary>
        /// Counter number; ChangeCounterValue accepts only 1 to 7 and throws for anything else,
        /// while Punkte passes it to GetCounter unchecked.
        /// </summary>
        private uint mBoersenNummer;
        public EF_Punkte(int CcReaderNumber, uint BoersenNummer)
        {
            mBoersenNummer = BoersenNummer;
            mCcReaderNumber = CcReaderNumber;
            mTcReaderNumber = -1;

        }
        public EF_Punkte(int CcReaderNumber, uint BoersenNummer, int TcReaderNumber)
        {
            mBoersenNummer = BoersenNummer;
            mCcReaderNumber = CcReaderNumber;
            mTcReaderNumber = TcReaderNumber;
        }

        /// <summary>
        /// Get the string value of Punkte
        /// </summary>
        public string Punkte
        {
            get
            {
                byte[] Response = new byte[10];
                int ResponseLength = Response.Length;
                uint _val;
                mPunkte = "";
                // A fresh CustomerCard for each read; the finally block calls Deactivate even when
                // Activate or GetCounter throws, so the reader is not left connected.
                CustomerCard mCard = new CustomerCard();
                try
                {
                    mCard.Activate(mCcReaderNumber);
                    mCard.GetCounter(out _val, mBoersenNummer);
                    mPunkte = Convert.ToString(_val);
                }
                finally
                {

                    mCard.Deactivate();
                }

                return mPunkte;
            }
        }

        /// <summary>
        /// change the counter of the EF by incrementing.
        /// TkReaderNumber is needed
        /// </summary>
        /// <param name="Value"></param>
        public void IncrementCounter(ref uint Value)
        {
            // Value carries the amount in and the new balance out; the bool result of
            // ChangeCounterValue is dropped here and in the other two callers.
            ChangeCounterValue(ref Value, INC_VAL);
        }
        /// <summary>
        /// change the counter of the EF by decrementing.
        /// TkReaderNumber is needed
        /// </summary>
        /// <param name="Value"></param>
        public void DecrementCounter(ref uint Value)
        {
            ChangeCounterValue(ref Value, DEC_VAL);
        }
        /// <summary>
        /// change the counter of the EF by decrementing insecure
        /// Terminal Card is Not Needed
        /// </summary>
        /// <param name="Value"></param>
        public void UnsecureDecrementCounter(ref uint Value)
        {
            ChangeCounterValue(ref Value, DEC_UNSECURE_VAL);
        }
        /// <summary>
        /// Returns false whenever it returns; the checks in this method throw
        /// TransactionErrorException, and the card classes may throw their own exceptions.
        /// </summary>
        private bool ChangeCounterValue(ref uint Value, int mode)
        {

            int ResponseLength = 32;
            byte[] Response = new byte[32];
            byte[] _RIcc = new byte[8];
            byte[] _DecValueBuf = new byte[3];
            byte[] _IncValueBuf = new byte[3];

            byte[] _MacIcc_dec = new byte[4];
            byte[] _MacIcc_inc = new byte[4];
            byte[] _DataBuf = new byte[8];

            byte _KeyId;
            byte _TkKeyId;
            ushort _EfId;
            bool _Ret;
            int i, j;
            uint CurrentValue;

            CustomerCard card = new CustomerCard();
            try
            {
                card.Activate(mCcReaderNumber);
                // get the counter
                card.GetCounter(out CurrentValue, mBoersenNummer);
            }
            finally
            {
                card.Deactivate();
            }

            uint _UseValue = Value;

            if (mode == INC_VAL)
            {
                // The increase ceiling is 999999: a balance of 999000 plus an amount of 1500 gives
                // 1000500, which is refused before the second card session opens.
                if (_UseValue + CurrentValue > 999999)
                {
                    throw new TransactionErrorException("Der Betrag ist fuer die Börse zu groß!");
                }
            }
            else
            {
                // A decrease may at most empty the counter: a balance of 2000 allows amounts up to
                // 2000, and 2001 is refused.
                if (Value > CurrentValue)
                {
                    throw new TransactionErrorException("Der Betrag ist zu groß!");
                }
            }

            // The balance is packed as three big-endian bytes for the terminal card, and bits
            // above the 24th are dropped; for example, 1500 = 0x0005DC becomes 00 05 DC.
            uint _ActValue = CurrentValue;

            // CurrentValue -> CurrentValueBuf
            _DecValueBuf[2] = Convert.ToByte(_ActValue & 0xFF);
            _ActValue >>= 8;
            _DecValueBuf[1] = Convert.ToByte(_ActValue & 0xFF);
            _ActValue >>= 8;
            _DecValueBuf[0] = Convert.ToByte(_ActValue & 0xFF);

            // The amount is packed the same way into _IncValueBuf, which the terminal-card and
            // customer-card commands both send as the amount, for increase and decrease alike.
            _ActValue = _UseValue;

            // IncValue -> IncValueBuf
            _IncValueBuf[2] = Convert.ToByte(_ActValue & 0xFF);
            _ActValue >>= 8;
            _IncValueBuf[1] = Convert.ToByte(_ActValue & 0xFF);
            _ActValue >>= 8;
            _IncValueBuf[0] = Convert.ToByte(_ActValue & 0xFF);

            uint PreviousValue = CurrentValue;

            // The counter number picks the matching customer-card key id, terminal key number and
            // EF id; a value outside 1 to 7 throws before the second session opens.
            switch (mBoersenNummer)
            {
                case 1:
                    _KeyId = KEYS.KID_KD_SI_1;
                    _TkKeyId = KEYS.KM_SI_1;
                    _EfId = KEYS.EF_PUNKTE_1;
                    break;
                case 2:
                    _KeyId = KEYS.KID_KD_SI_2;
                    _TkKeyId = KEYS.KM_SI_2;
                    _EfId = KEYS.EF_PUNKTE_2;
                    break;
                case 3:
                    _KeyId = KEYS.KID_KD_SI_3;
                    _TkKeyId = KEYS.KM_SI_3;
                    _EfId = KEYS.EF_PUNKTE_3;
                    break;
                case 4:
                    _KeyId = KEYS.KID_KD_SI_4;
                    _TkKeyId = KEYS.KM_SI_4;
                    _EfId = KEYS.EF_PUNKTE_4;
                    break;
                case 5:
                    _KeyId = KEYS.KID_KD_SI_5;
                    _TkKeyId = KEYS.KM_SI_5;
                    _EfId = KEYS.EF_PUNKTE_5;
                    break;
                case 6:
                    _KeyId = KEYS.KID_KD_SI_6;
                    _TkKeyId = KEYS.KM_SI_6;
                    _EfId = KEYS.EF_PUNKTE_6;
                    break;
                case 7:
                    _KeyId = KEYS.KID_KD_SI_7;
                    _TkKeyId = KEYS.KM_SI_7;
                    _EfId = KEYS.EF_PUNKTE_7;
                    break;
                default:
                    throw new TransactionErrorException("Ungültiger Zähler");
            }

            try
            {
                card.Activate(mCcReaderNumber);
                if (mode != DEC_UNSECURE_VAL)
                {
                    TerminalCard tcard = new TerminalCard();
                    try
                    {
                        tcard.Activate(mTcReaderNumber);

                        // Counters 1 to 6 use DF_SCHUELER_2 and counter 7 uses DF_MENSA; the
                        // unsecure decrease repeats the same choice.
                        ushort dfid = mBoersenNummer < 7 ? KEYS.DF_SCHUELER_2 : KEYS.DF_MENSA;

                        card.Authenticate(tcard, _KeyId, _TkKeyId, dfid, _EfId);

                        ResponseLength = 32;
                        card.GetChallangeRequest(Response, out ResponseLength);
                        for (i = 0; i < 8; i++)
                            _RIcc[i] = Response[i];

                        // The card number is read from bytes 11 to 18 of the ATR stored for the
                        // customer reader in the shared SCard reader state.
                        byte[] _KdNum = new byte[8];
                        for (i = 0; i < 8; i++)
                        {
                            _KdNum[i] = SCard.SCardReaderState[mCcReaderNumber].rgbAtr[11 + i];
                        }
                        ResponseLength = 32;

                        if (mode == INC_VAL)
                        {
                            tcard.SecureIncrease(KEYS.KM_SI_MAC_SCHUELER, _KdNum, KEYS.KID_KD_SI_MAC_SCHUELER, _DecValueBuf, _IncValueBuf, _RIcc, Response, out ResponseLength);
                        }
                        else
                        {
                            tcard.SecureDecrease(KEYS.KM_SI_MAC_SCHUELER, _KdNum, KEYS.KID_KD_SI_MAC_SCHUELER, _DecValueBuf, _IncValueBuf, _RIcc, Response, out ResponseLength);
                        }
                    }
                    finally
                    {
                        tcard.Deactivate();
                    }
                    // MAC_ICC und Daten aus der Response extrahieren
                    i = 0;
                    // The terminal reply is read like this: bytes 0 to 3 go to _MacIcc_dec, 4 to 7
                    // to _MacIcc_inc and 8 to 15 to _DataBuf; _MacIcc_dec is kept to check the
                    // card's reply later.
                    j = 0;
                    for (i = 0; i < 4; i++, j++) _MacIcc_dec[i] = Response[j];
                    for (i = 0; i < 4; i++, j++) _MacIcc_inc[i] = Response[j];
                    for (i = 0; i < 8; i++, j++) _DataBuf[i] = Response[j];

                    // Value is set to the old balance before the card command, so if that command
                    // throws, the caller's variable holds the balance as read rather than the
                    // requested amount.
                    Value = PreviousValue;
                    ResponseLength = 32;
                    if (mode == INC_VAL)
                    {
                        _Ret = card.SecureIncrease(KEYS.KID_KD_SI_MAC_SCHUELER, _IncValueBuf, _MacIcc_inc, _DataBuf, ref Response, out ResponseLength);
                    }
                    else
                    {
                        _Ret = card.SecureDecrease(KEYS.KID_KD_SI_MAC_SCHUELER, _IncValueBuf, _MacIcc_inc, _DataBuf, ref Response, out ResponseLength);
                    }

                }
                else
                {
                    ResponseLength = 32;
                    card.UnsecureDecrease(mBoersenNummer < 7 ? KEYS.DF_SCHUELER_2 : KEYS.DF_MENSA, _EfId, _IncValueBuf, ref Response, out ResponseLength);
                }
            }
            finally
            {
                card.Deactivate();
            }
            // A zero reply length makes the method read the balance again through Punkte in a
            // fresh session. Otherwise the first three reply bytes are the new balance in
            // big-endian order; for example, 00 01 F4 gives 500.
            if (ResponseLength == 0)
            {
                //unsichere Verrechnung muss gleich sein weil nicht im Statusword verrechnet wird
                CurrentValue = Convert.ToUInt32(Punkte);
            }
            else
            {
                // 3 Byte New Value, 4 Byte Mac
                CurrentValue = Convert.ToUInt32((Response[0] << 16)
                                                + (Response[1] << 8)
                                                + (Response[2]));

                // TK verriegelt bei false MAC Verification,
                // prueft ansonsten nochmal MAC_Icc
                if (mode != DEC_UNSECURE_VAL)
                {
                    // In the secure modes, reply bytes 6 to 9 must equal _MacIcc_dec byte for
                    // byte; otherwise the method throws, after the card command has already been
                    // sent.
                    i = 0;
                    j = 6;
                    for (i = 0; i < 4; i++, j++)
                    {

                        if (_MacIcc_dec[i] != Response[j])
                        {
                            throw new TransactionErrorException("Fehler bei MAC_ICC!");
                        }
                    }
                }
            }

            // For example, a previous balance of 2000 plus 1500 must read 3500, and 2000 minus
            // 1500 must read 500. A mismatch throws after the card was written, and Value then
            // keeps the old balance.
            if (mode == INC_VAL)
            {
                if ((PreviousValue + _UseValue) != CurrentValue)
                {
                    throw new TransactionErrorException("Es wurde falsch inkrementiert!");
                }
            }
            else
            {
                if ((PreviousValue - _UseValue) != CurrentValue)
                {
                    throw new TransactionErrorException("Es wurde falsch dekrementiert!");
                }
            }

            // Punkte aktualisieren
            Value = CurrentValue;
            // Value now holds the new balance read back from the card; the false result is ignored
            // by the public callers.
            return false;
        }

    }
}
