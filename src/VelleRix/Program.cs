/*
 * Entry point: sets visual styles and the text-rendering default before any window exists, then
 * runs Main until it closes.
 */
using System;
using System.Windows.Forms;

namespace VelleRix
{
    static class Program
    {
        /// <summary>
        /// Starts the configuration editor.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Main());
        }
    }
}
