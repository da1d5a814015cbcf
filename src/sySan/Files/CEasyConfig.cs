/*
 * Serializable settings holder for a port configuration string and user display options, with
 * defaults of an empty port string, display type "None" and the display switched on.
 */
using System;

namespace VELSATO.Files
{
    [Serializable]
    public class CEasyConfig
    {
        private String _PortConfig;
        private string _UserDisplayType;
        private bool _UserDisplay;

        public String PortConfig
        {
            get { return _PortConfig; }
            set { _PortConfig = value; }
        }

        public String UserDisplayType
        {
            get { return _UserDisplayType; }
            set { _UserDisplayType = value; }
        }

        public Boolean UserDisplay
        {
            get { return _UserDisplay; }
            set { _UserDisplay = value; }
        }

        public CEasyConfig()
        {
            _PortConfig = "";

            _UserDisplayType = "None";
            _UserDisplay = true;
        }
    }
}
