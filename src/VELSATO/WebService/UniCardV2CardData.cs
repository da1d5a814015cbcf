/*
 * Card data extending BasicCardData with chip, wallet and sequence values plus a list of
 * BasicTypeEntry items.
 */
namespace VELSATO.WebService
{
    using System.Collections.Generic;

    public class UniCardV2CardData : BasicCardData
    {
        private List<BasicTypeEntry> _WsData;
        public string ChipID;
        public int SequenceNumber;
        public string WalletID;

        public UniCardV2CardData()
        {
            // Starts empty, so WsData is non-null unless the setter assigns null.
            this._WsData = new List<BasicTypeEntry>();
        }

        ~UniCardV2CardData()
        {
            this.ChipID = "";
            this.SequenceNumber = 0;
            this.WalletID = "";
            // Guards against a null list assigned through WsData.
            if (this._WsData != null)
            {
                foreach (BasicTypeEntry entry in this._WsData)
                {
                    entry.Clear();
                }
                this._WsData.Clear();
            }
        }

        /// <summary>
        /// Setter stores the given list reference as is.
        /// </summary>
        public List<BasicTypeEntry> WsData { get => this._WsData;  set => this._WsData = value; }
    }
}
