/*
 * Serializable application settings holding a log file path and a nested admin section whose only
 * entry is the terminal name.
 */
using System;

namespace VELSATO.Files
{
    [Serializable()]
    public class CValidationAppConfig
    {
        private string _LogfileName;
        private CValidationAdminConfig _ValidationAdminConfig;

        public string LogfileName
        {
            get { return _LogfileName; }
            set { _LogfileName = value; }
        }

        public CValidationAdminConfig ValidationAdminConfig
        {
            get { return _ValidationAdminConfig; }
            set { _ValidationAdminConfig = value; }
        }

        public CValidationAppConfig()
        {
            // A relative path, so the log lands in the process's current working directory rather
            // than beside the executable.
            _LogfileName = ".\\Validation.log";
            // Created eagerly, so ValidationAdminConfig is non-null after construction unless a
            // caller sets it to null.
            _ValidationAdminConfig = new CValidationAdminConfig();
        }

        [Serializable()]
        public class CValidationAdminConfig
        {
            private string _TerminalName;

            public string TerminalName
            {
                get { return _TerminalName; }
                set { _TerminalName = value; }
            }

            public CValidationAdminConfig()
            {
                _TerminalName = "VELSATO Terminal";
            }
        }
    }
}
