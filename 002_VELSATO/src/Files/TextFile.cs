/*
 * Static helpers that write a string to a file, read a text file back into one string, and split a
 * backslash-separated path into folder and file name. Read and write errors are shown in a message
 * box and do not reach the caller.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace VELSATO.Files
{
    public static class TextFile
    {
        public static void WriteToFile(String strText, String strFileName, FileMode fmMode)
        {
            // Both start null so the finally block can tell which of the two objects was created
            // before a failure.
            FileStream fsFs = null;
            StreamWriter fwSw = null;
            //Try Catch needet, otherwise it is not possible to close the Files if a write-error occurs
            try
            {
                // fmMode decides whether the file is created, truncated or appended to; for
                // example, FileMode.Append adds strText at the end.
                fsFs = new FileStream(strFileName, fmMode);
                fwSw = new StreamWriter(fsFs);
                fwSw.Write(strText);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            finally
            {
                if (fwSw != null)
                {
                    fwSw.Close();
                    fwSw.Dispose();
                }
                if (fsFs != null)
                {
                    fsFs.Close();
                    fsFs.Dispose();
                }
            }
        }

        public static void ReadFromFile(ref String strText, String strFileName)
        {
            // The reader is opened outside the try, so a missing or locked file throws to the
            // caller instead of showing a message box.
            StreamReader srSR = new StreamReader(strFileName);
            //Try Catch needet, otherwise it is not possible to close the Files if a write-error occurs
            try
            {
                strText = "";
                // Lines are joined with no separator, so a file with "ab" and "cd" on two lines
                // yields "abcd". For an empty file the single ReadLine returns null and strText
                // stays "".
                do
                {
                    strText = strText + srSR.ReadLine();
                } while (!srSR.EndOfStream);
                srSR.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            finally
            {
                srSR.Dispose();
            }
        }

        public static void GetPathAndFilename(ref String strPathFilename, ref String strPath, ref String strFilename)
        {
            // Example: "C:\data\in.txt" gives strPath "C:\data\" and strFilename "in.txt". A name
            // without a backslash gives an empty strPath and the whole string as strFilename.
            String[] substrings = strPathFilename.Split(new Char[] { '\\' });
            int iCount = substrings.Length;
            strPath = "";
            for (int i = 0; i < iCount - 1; i++)
            {
                strPath = strPath + substrings[i] + "\\";
            }
            strFilename = substrings[iCount - 1];
        }

    }
}
