/*
 * Keeps two replaceable texts, DatabaseValidityText and ConvertedCardText, for the unlimited-card
 * case. The constructor fills both from the Std_ constants, and the properties let callers
 * overwrite either; nothing in this class compares, parses or converts them.
 */
namespace VELSATO.Files
{
    public class UnlimitedCardReplacement
    {
        public const string Std_DatabaseValidityText = "31.12.2200";
        public const string Std_ConvertedCardText = "Unbefristet";

        //changes in these variables must be reflected in "HashFilesSavedInDB"
        private string _DatabaseValidityText;
        private string _ConvertedCardText;

        public UnlimitedCardReplacement()
        {
            _DatabaseValidityText = UnlimitedCardReplacement.Std_DatabaseValidityText;
            _ConvertedCardText = UnlimitedCardReplacement.Std_ConvertedCardText;
        }


        public string DatabaseValidityText
        {
            get { return _DatabaseValidityText; }
            set { _DatabaseValidityText = value; }
        }

        public string ConvertedCardText
        {
            get { return _ConvertedCardText; }
            set { _ConvertedCardText = value; }
        }
    }
}
