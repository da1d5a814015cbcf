/*
 * Checks the terminal card against License.xml. VerifyTk reads 10 bytes of card data from the
 * terminal card, encrypts them with DES in CBC mode with PKCS7 padding under the fixed key,
 * encodes the result as Base64 and asks VerifyCardNumber whether that string is listed.
 * VerifyCardNumber looks at every Setting element whose Name attribute is Schulkennzahlen, splits
 * the text of its first child at spaces and commas, and returns 1 on an exact match, 0 otherwise,
 * which becomes true or false.
 */
using System;
using System.Security.Cryptography;
using System.Diagnostics;
using System.Xml;

namespace EduCardLibrary
{
    /// <summary>
    /// Checks the terminal card against the license file
    /// </summary>
    public class VerifyTkValid
    {
        public bool VerifyTk()
        {
            TerminalCard Tk = new TerminalCard();

            Tk.Activate();

            Byte[] Response = new Byte[10];

            bool Ret = Tk.GetCardData(ref Response);

            Tk.Deactivate();
            
            byte[] ByteKey = { 0x01, 0x23, 0x45, 0x67, 0x89, 0xAB, 0xCD, 0xEF };

            DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
            DES.Key = ByteKey; DES.IV = new Byte[8];
            DES.Mode = CipherMode.CBC;
            DES.Padding = PaddingMode.PKCS7;

            ICryptoTransform CT = DES.CreateEncryptor();

            // Ten input bytes plus six padding bytes give two 8-byte blocks, so the Base64 string
            // is 24 characters.
            byte[] CypheredBytes = CT.TransformFinalBlock(Response, 0, Response.Length);

            DES.Clear();

            string Crypt = System.Convert.ToBase64String(CypheredBytes);

            int Temp = VerifyCardNumber(Crypt);

            Ret = System.Convert.ToBoolean(Temp);

            return Ret;
        }

        private int VerifyCardNumber(string License){

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;

            try{
                // A missing or unreadable file is only logged; the empty document then yields no
                // Setting nodes and the method returns 0.
                doc.Load("License.xml");
            }
            catch(Exception ex){
                Debug.WriteLine(ex.Message);
            }

            XmlNodeList XmlNodes = doc.SelectNodes("//Setting");

            foreach (XmlNode XmlNode in XmlNodes) {
                // Every Setting element needs a Name attribute; without one Att is null and the
                // next line throws NullReferenceException.
                XmlAttribute Att = XmlNode.Attributes["Name"];

                if (Att.InnerText == "Schulkennzahlen") {
                    string t = XmlNode.ChildNodes[0].InnerText;

                    char[] delimiterChars = { ' ', ',' };

                    // Consecutive delimiters give empty entries, which cannot match the non-empty
                    // Base64 string.
                    string[] cards = t.Split(delimiterChars);

                    if (Array.IndexOf(cards, License) >= 0) return 1;
                }
            }

            return 0;
        }
   }
}
