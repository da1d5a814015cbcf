/*
 * Holds Mifare Classic configuration data as objects that can be deep-copied.
 * MifareClassic_Configuration keeps a reverse-UID flag, a key list and a list of data definitions.
 * Each data definition extends the base definition with two macro-notation strings. CopyData
 * rebuilds both lists from another configuration through each element's copy constructor, so
 * afterwards the two configurations share no list and no element.
 */
using System.Collections.Generic;
using VELSATO.Files;

namespace VELSATO.RFID
{
    #region MifareClassicConfig

    /// <summary>
    /// Definition of one data definition entry
    /// </summary>
    public class MifareDataDefinitionMakro: MifareDataDefinition
    {
        #region fields

        // format definition strings in makro notation
        protected string _MakroPre;
        protected string _MakroPost;

        #endregion

        #region properties

        public string MakroPre
        {
            get { return _MakroPre; }
            set { _MakroPre = value; }
        }

        public string MakroPost
        {
            get { return _MakroPost; }
            set { _MakroPost = value; }
        }

        #endregion

        #region constructors

        public MifareDataDefinitionMakro()
        {
            _MakroPre = "";
            _MakroPost = "";
        }

        /// <summary>
        /// Copies the inherited fields through CopyData, then the two macro strings.
        /// </summary>
        public MifareDataDefinitionMakro(MifareDataDefinitionMakro t)
        {
            CopyData(t);
            _MakroPre = t.MakroPre;
            _MakroPost = t.MakroPost;
        }
        #endregion
    }

    #endregion

    #region Mifare Classic configuration class
    /// <summary>
    /// Mifare Classic Configuration class
    /// This class stores all relevant configuration data
    /// </summary>
    public class MifareClassic_Configuration: XMLConfig
    {
        #region fields

        public bool ReverseUID;
        public List<MifareKey> Keys;
        public List<MifareDataDefinitionMakro> Data;

        #endregion

        #region constructors

        public MifareClassic_Configuration()
        {
            ReverseUID = false;
            Keys = new List<MifareKey>();
            Data = new List<MifareDataDefinitionMakro>();
        }

        #endregion

        #region methods

        public override void CopyData(XMLConfig c)
        {
            base.CopyData(c);
            // c must be a MifareClassic_Configuration; any other XMLConfig makes this cast throw
            // InvalidCastException after the base fields have already been copied.
            MifareClassic_Configuration o = (MifareClassic_Configuration)c;
            ReverseUID = o.ReverseUID;

            // list of keys..
            Keys.Clear();

            // Clearing first means a repeated copy replaces entries instead of appending to them;
            // each key added is a new MifareKey built from the source key.
            foreach(MifareKey k in o.Keys)
            {
                Keys.Add(new MifareKey(k));
            }

            Data.Clear();

            // Same for the data definitions, through the macro copy constructor, so MakroPre and
            // MakroPost come along.
            foreach(MifareDataDefinitionMakro t in o.Data)
            {
                Data.Add(new MifareDataDefinitionMakro(t));
            }
        }
        
        #endregion
    }

    #endregion
}
