using System;
using VELSATO.Files;

namespace VelleRix
{
    /// <summary>
    /// Recent-files list of the editor. Main shows slot i as menu entry "HistItem" + (i + 1),
    /// so it holds five paths, the newest first; unused slots are "".
    /// </summary>
    public class FileHistory
    {
        public const int MaxFiles = 5;

        private string[] _LastFiles;

        public string[] LastFiles
        {
            get { return _LastFiles; }
            set { _LastFiles = value; }
        }

        public FileHistory()
        {
            _LastFiles = new string[MaxFiles];
            for (int i = 0; i < MaxFiles; i++)
            {
                _LastFiles[i] = "";
            }
        }

        /// <summary>
        /// Puts the file at the top; an entry already in the list moves up, and the oldest drops out.
        /// </summary>
        public void AddFile(string file)
        {
            string[] files = new string[MaxFiles];
            files[0] = file;
            int n = 1;
            foreach (string f in _LastFiles)
            {
                if (n < MaxFiles && f != null && f != "" && f != file)
                {
                    files[n++] = f;
                }
            }
            for (; n < MaxFiles; n++)
            {
                files[n] = "";
            }
            _LastFiles = files;
        }
    }

    /// <summary>
    /// The editor's own settings (AppConfig.xml).
    /// </summary>
    public class XMLAppConfig : XMLConfig
    {
        private FileHistory _FileManager;

        public FileHistory FileManager
        {
            get { return _FileManager; }
            set { _FileManager = value; }
        }

        public XMLAppConfig()
        {
            _FileManager = new FileHistory();
        }

        public override void CopyData(XMLConfig c)
        {
            base.CopyData(c);
            XMLAppConfig a = c as XMLAppConfig;
            if (a != null && a.FileManager != null && a.FileManager.LastFiles != null)
            {
                // A file with fewer slots still gives five, as the menu expects.
                _FileManager = new FileHistory();
                for (int i = a.FileManager.LastFiles.Length - 1; i >= 0; i--)
                {
                    if (a.FileManager.LastFiles[i] != null && a.FileManager.LastFiles[i] != "")
                    {
                        _FileManager.AddFile(a.FileManager.LastFiles[i]);
                    }
                }
            }
        }
    }
}
