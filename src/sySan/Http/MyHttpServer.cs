/*
 * Runs a small status web interface on top of the base HttpServer. GET requests either return a
 * static file from beneath the assembly's folder, or build a JSON answer or an HTML page from
 * templates. POST requests may raise a device reset and then re-render the status page. Page data
 * comes from event subscribers: OnValidationAction fills a list of SystemInfo, OnLicenseAction
 * fills license lines and OnResetDeviceAction receives a device name. Templates are read from
 * http\www under the assembly directory, and their placeholder comments are replaced with
 * generated markup.
 */
using System;
using System.Drawing;
using System.IO;
using System.Web.Script.Serialization;
using VELSATO.Crypto;
using VELSATO.Imaging;
using VELSATO.License;
using System.Collections.Generic;

namespace VELSATO.Application.Http
{
    public class MyHttpServer : HttpServer
    {
        /// <summary>
        /// Empty means no trial notice; any other text is inserted as an h1 heading into the load,
        /// license and index pages. The constructor sets it to empty so the pages' != "" checks
        /// start out false.
        /// </summary>
        public String TrialVersion;

        /// <summary>
        /// Backing field for ShowCardStats, read directly by HtmlIndex to decide whether the four
        /// card counters are rendered.
        /// </summary>
        private bool _ShowCardStats;

        public MyHttpServer(int port)
            : base(port)
        {
            TrialVersion = "";
        }

        public bool ShowCardStats
        {
            get { return _ShowCardStats; }
            set { _ShowCardStats = value; }
        }

        /// <summary>
        /// Each handler receives the freshly created list the page will render and is expected to
        /// add entries to it; with no subscriber, the list stays empty.
        /// </summary>
        public event ValidationAction OnValidationAction;
        public event LicenseAction OnLicenseAction;
        /// <summary>
        /// Receives the device name posted by the reset form that HtmlIndex renders for devices
        /// with CanReset.
        /// </summary>
        public event ResetAction OnResetDeviceAction;

        /// <summary>
        /// Builds a complete HTTP/1.0 200 header block, ending with the blank line that separates
        /// it from the body. For example, ("", 10) yields Content-Type text/html and
        /// Content-Length: 10. The caller must pass the exact body byte count, because it is
        /// written as given.
        /// </summary>
        public string GetHeader(string sMIMEHeader, int iTotBytes)
        {
            string sBuffer = "";
            // if mime type is not provided set default to text/html
            if (sMIMEHeader.Length == 0)
            {
                sMIMEHeader = "text/html"; // Default Mime Type is text/html
            }
            sBuffer = sBuffer + "HTTP/1.0 200 OK " + "\r\n";
            sBuffer = sBuffer + "Server: statushost.example" + "\r\n";
            sBuffer = sBuffer + "Content-Type: " + sMIMEHeader + "\r\n";
            sBuffer = sBuffer + "Accept-Ranges: bytes" + "\r\n";
            sBuffer = sBuffer
                      + "Content-Length: " + iTotBytes + "\r\n\r\n";
            // The header text is encoded as ASCII, and the bytes are turned back into a string by
            // StringUtils.ByteArrayToString before being returned for writing.
            var sDataBytes = System.Text.Encoding.ASCII.GetBytes(sBuffer);
            return StringUtils.ByteArrayToString(sDataBytes);
        }

        public override void handleGETRequest(HttpProcessor p)
        {
            try
            {
                string uri = p.http_url;
                List<KeyValuePair<string, string>> lnkparam = new List<KeyValuePair<string, string>>();
                try
                {
                    // Splits the query off the path. For example, "/load?width=200&x=1" leaves uri
                    // "/load" and the pairs (width,200) and (x,1).
                    if (uri.Contains("?"))
                    {
                        lnkparam.Clear();
                        string[] parameters = uri.Substring(uri.IndexOf("?") + 1).Split(new[] {'&'});
                        // The path is stripped before the pairs are parsed. If a pair has no '=',
                        // indexing [1] throws, and the empty catch keeps the pairs read so far
                        // while routing still sees the stripped path.
                        uri = uri.Substring(0, uri.IndexOf("?"));
                        foreach (string param in parameters)
                        {
                            String key = param.Split(new[] {'='})[0];
                            String value = param.Split(new[] {'='})[1];
                            lnkparam.Add(new KeyValuePair<string, string>(key, value));
                        }
                    }
                }
                catch
                {
                }
                // Directory of the running assembly, taken from its CodeBase URI as a local path;
                // every served file and template is resolved against it.
                string strPath = Path.GetDirectoryName(new Uri(typeof(MyHttpServer).Assembly.CodeBase).LocalPath);
                // Maps the URL path onto the assembly folder, so "/http/www/Card.png" becomes
                // <assembly dir>\http\www\Card.png.
                uri = strPath + (uri.Replace('/', Path.DirectorySeparatorChar));
                // An existing file inside the assembly folder is served first, so a real file
                // whose name ends in json, license or load never reaches the page handlers.
                // Otherwise the suffix of the full path picks the page, and anything unmatched,
                // including "/", renders the index.
                if (File.Exists(uri) && IsInsideFolder(strPath, uri))
                {
                    ServeFile(p, uri);
                }
                else if(uri.EndsWith("json"))
                {
                    AnswerJSON(p);
                }
                else if (uri.EndsWith("license"))
                {
                    HtmlLicense(p, strPath, lnkparam);
                }
                else if (uri.EndsWith("load"))
                {
                    HtmlLoad(p, strPath, lnkparam);
                }
                else
                {
                    HtmlIndex(p, strPath, lnkparam);
                }
            }
            catch
            {
                // Any exception while routing or rendering is answered through the base class's
                // failure response.
                p.writeFailure();
            }
        }

        /// <summary>
        /// Decides whether path resolves to a location under baseFolder. Both sides go through
        /// Path.GetFullPath, so ".." segments are resolved before the comparison, and an empty base
        /// means the current directory.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            string fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            // The trailing separator stops a sibling such as C:\app2\x from matching a base of
            // C:\app.
            if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                fullBase += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(path);
            // Compared without regard to case, matching Windows file name rules.
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Picks the response format from the file extension, compared case-insensitively through
        /// ToUpper. Images are sent as binary, CSS is sent with an explicit length, and everything
        /// else is sent as HTML.
        /// </summary>
        private void ServeFile(HttpProcessor p, string filename)
        {
            string content;
            if (filename.ToUpper().EndsWith(".PNG") || filename.ToUpper().EndsWith(".JPG")
                || filename.ToUpper().EndsWith(".GIF"))
            {
                try
                {
                    byte[] arrData;
                    // PNG, JPG and GIF files are all decoded and re-encoded as PNG, so the header
                    // always says image/png and the length is that of the re-encoded bytes.
                    using (Bitmap b = (Bitmap) Image.FromFile(filename))
                    {
                        arrData = ImageConversion.ImageToByteArray(b, "PNG");
                    }
                    // The header goes through the text writer and is flushed before the body is
                    // written to the underlying BaseStream, so the header bytes precede the image
                    // bytes on the wire.
                    p.outputStream.Write(GetHeader("image/png", arrData.Length));
                    p.outputStream.Flush();
                    foreach (var dataByte in arrData)
                    {
                        p.outputStream.BaseStream.WriteByte(dataByte);
                    }
                    p.outputStream.Flush();
                }
                catch
                {
                    // A file that fails to decode as an image gets a failure response instead of a
                    // partial body.
                    p.writeFailure();
                }
            }
            else if (filename.ToUpper().EndsWith(".CSS"))
            {
                content = File.ReadAllText(filename);
                // Content-Length here is the character count of the text read from disk.
                p.outputStream.Write(GetHeader("text/css", content.Length));
                p.outputStream.Flush();
                p.outputStream.Write(content);
                p.outputStream.Flush();
            }
            else // HTML
            {
                content = File.ReadAllText(filename);
                // The HTML header comes from the base class's writeSuccess, and this code passes
                // it no length.
                p.writeSuccess("text/html");
                p.outputStream.Flush();
                p.outputStream.Write(content);
                p.outputStream.Flush();
            }
        }

        /// <summary>
        /// Asks the OnValidationAction subscriber for the current devices and returns them as a
        /// JSON array.
        /// </summary>
        private void AnswerJSON(HttpProcessor p)
        {
            string jsonText = "{\"devices\":[";
            List<SystemInfo> lstSystemInfo = new List<SystemInfo>();
            if (OnValidationAction != null)
            {
                OnValidationAction.Invoke(lstSystemInfo);
            }
            if (lstSystemInfo != null)
            {
                // JavaScriptSerializer writes the public properties of each SystemInfo; with no
                // subscriber, the body is the empty array "[]".
                var serializer = new JavaScriptSerializer();
                jsonText = serializer.Serialize(lstSystemInfo);
            }
            // Sent with an explicit utf-8 encoding, unlike the HTML pages.
            p.writeSuccessEnc("application/json","utf-8");
            p.outputStream.Flush();
            p.outputStream.Write(jsonText);
            p.outputStream.Flush();
        }

        /// <summary>
        /// Renders Load.htm with a fixed heading and an empty insert block, adding the trial
        /// heading when TrialVersion is set.
        /// </summary>
        private void HtmlLoad(HttpProcessor p, string strPath, List<KeyValuePair<string, string>> lnkparam)
        {
            string content = File.ReadAllText(strPath + "\\http\\www\\Load.htm");
            string tplInsert = "";

            content = content.Replace("<!-- SITE HEADER -->", "<h2>Terminal Load View</h2>");
            content = content.Replace("<!-- TEMPLATE INSERT HERE -->", tplInsert);

            //write license text if trial
            if (this.TrialVersion != "")
            {
                content = content.Replace("<!-- TEMPLATE LICENSE -->",
                    "<h1>" + this.TrialVersion + "</h1>");
            }

            p.writeSuccess("text/html");
            p.outputStream.Flush();
            p.outputStream.Write(content);
            p.outputStream.Flush();

        }

        /// <summary>
        /// Renders index.htm as a license page. Each line supplied by OnLicenseAction is wrapped in
        /// a paragraph with class "code" inside a LoggData div.
        /// </summary>
        private void HtmlLicense(HttpProcessor p, string strPath, List<KeyValuePair<string, string>> lnkparam)
        {
            string content = File.ReadAllText(strPath + "\\http\\www\\index.htm");
            string tplInsert = "";

            List<string> lstLic = new List<string>();
            if (OnLicenseAction != null)
            {
                OnLicenseAction.Invoke(lstLic);
            }
            if (lstLic != null)
            {
                string strWidth = "";
                if (lnkparam != null)
                {
                    try
                    {
                        // List.Find returns a default pair when no WIDTH key exists, so Value is
                        // then null rather than an exception being thrown.
                        strWidth = lnkparam.Find(x => x.Key.ToUpper() == "WIDTH").Value;
                    }
                    catch
                    {
                    }
                }
                tplInsert += "<div id=\"" + "LoggData" + "\">";
                foreach (string str in lstLic)
                {
                        tplInsert += "<p class=\"code\">" + str + "</p>";
                }
                tplInsert += "</div>";
            }
            content = content.Replace("<!-- SITE HEADER -->", "<h2>License View</h2>");
            content = content.Replace("<!-- TEMPLATE INSERT HERE -->", tplInsert);

            //write license text if trial
            if (this.TrialVersion != "")
            {
                content = content.Replace("<!-- TEMPLATE LICENSE -->",
                    "<h1>" + this.TrialVersion + "</h1>");
            }

            p.writeSuccess("text/html");
            p.outputStream.Flush();
            p.outputStream.Write(content);
            p.outputStream.Flush();
        }

        /// <summary>
        /// Builds the status page: one div per device reported by OnValidationAction, an optional
        /// reset form for each, and the trial heading both before and after the device blocks.
        /// </summary>
        private void HtmlIndex(HttpProcessor p, string strPath, List<KeyValuePair<string, string>> lnkparam)
        {
            string content = File.ReadAllText(strPath + "\\http\\www\\index.htm");
            string tplInsert = "";
            //write license text if trial
            if (this.TrialVersion != "")
            {
                tplInsert += "<h1>" + this.TrialVersion + "</h1>";
            }

            List<SystemInfo> lstSystems = new List<SystemInfo>();
            if (OnValidationAction != null)
            {
                OnValidationAction.Invoke(lstSystems);
            }
            if (lstSystems != null)
            {
                string strWidth = "";
                if (lnkparam != null)
                {
                    try
                    {
                        // Keys are matched case-insensitively. A missing key gives a null Value,
                        // which renders as "width: px;".
                        strWidth = lnkparam.Find(x => x.Key.ToUpper() == "WIDTH").Value;
                    }
                    catch
                    {
                        strWidth = "";
                    }
                }
                foreach (SystemInfo sys in lstSystems)
                {
                    // Each block gets the classes Terminal and the device Type, plus divError when
                    // ErrorMessage is non-empty, so the stylesheet can flag failing devices.
                    tplInsert += "<div style=\"width: " + System.Net.WebUtility.HtmlEncode(strWidth) + "px;\" class=\"Terminal " + sys.Type
                                    + (sys.ErrorMessage != "" ? " divError" : "") + "\" >";
                    // Properties are walked by reflection, and their order is whatever
                    // GetProperties returns. Each named case ends with continue to skip the
                    // generic line at the end of the loop, so only unlisted properties get the
                    // plain "Name: value" paragraph.
                    foreach (System.Reflection.PropertyInfo prop in sys.GetType().GetProperties())
                    {
                        switch (prop.Name)
                        {
                            // Excluded from the page for every device type.
                            case "CardsProcessedXMinutes":
                                continue;
                            case "Name":
                                tplInsert += "<h2>" + prop.GetValue(sys, null).ToString() + "</h2>";
                                continue;
                            case "PrinterState":
                                if (sys.Type == SystemInfo.SystemType.RFxx)
                                {
                                    continue;
                                }
                                else
                                {
                                    // The unboxing cast requires PrinterState to be a byte.
                                    // Example: 129 gives 129 & 95 = 1 and 129 & 128 = 128, so both
                                    // the card and exclamation icons show. A value of 32 gives 0
                                    // for both masks, so only the standby icon shows.
                                    byte bytState = (Byte) prop.GetValue(sys, null);
                                    string strstate = "";
                                    strstate += ((bytState & 95) != 0
                                        ? " <img src=\"/http/www/Card.png\" alt=\"\" />"
                                        : "");
                                    strstate += ((bytState & 128) == 128
                                        ? " <img src=\"/http/www/Exclamation.png\" alt=\"\" />"
                                        : "");
                                    if (strstate == "")
                                    {
                                        strstate += "<img src=\"/http/www/Standby.png\" alt=\"\" />";
                                    }
                                    tplInsert += "<p>" + "PrinterState" + ":" + strstate + "</p>";
                                    continue;
                                }
                            case "Type":
                                tplInsert += "<p>" + prop.Name + ": " + prop.GetValue(sys, null).ToString() + "</p>";
                                continue;
                            case "LastContact":

                                System.DateTime dtLastContact = DateTime.Now;
                                // The value is round-tripped through text. If TryParse fails, it
                                // overwrites the initial DateTime.Now with DateTime.MinValue, so
                                // the page then shows the minimum date.
                                System.DateTime.TryParse(prop.GetValue(sys, null).ToString(), out dtLastContact);

                                tplInsert += "<p>" + "LastContact" + ": "
                                             + dtLastContact.ToShortDateString() + " @ "
                                             + dtLastContact.ToLongTimeString() + "</p>";
                                continue;
                            case "Online":
                                // Compares the value's text, so a bool true (text "True") selects
                                // the good icon and anything else selects the bad one.
                                if (prop.GetValue(sys, null).ToString().ToUpper() == "TRUE")
                                {
                                    tplInsert += "<p>" + prop.Name + ":  "
                                                 + " <img src=\"/http/www/GOOD.png\" alt=\"\" /></p>";
                                }
                                else
                                {
                                    tplInsert += "<p>" + prop.Name + ":  "
                                                 + " <img src=\"/http/www/BAD.png\" alt=\"\" /></p>";
                                }
                                continue;
                            case "ErrorMessage":
                                // A non-empty message is styled with ErrorMsg and an exclamation
                                // icon; an empty one still prints its label.
                                if (prop.GetValue(sys, null).ToString().ToUpper() != "")
                                {
                                    tplInsert += "<p class=\"ErrorMsg\" >" + prop.Name + ": "
                                                 + prop.GetValue(sys, null).ToString() + " <img src=\"/http/www/Exclamation.png\" alt=\"\" /></p>";
                                }
                                else
                                {
                                    tplInsert += "<p class=\"\" >"
                                                 + prop.Name + ": " + prop.GetValue(sys, null).ToString() + "</p>";
                                }
                                continue;
                            case "CardsProcessed24h":
                                // All four card counters are hidden for RFxx devices and whenever
                                // ShowCardStats is false.
                                if ((sys.Type == SystemInfo.SystemType.RFxx) || !_ShowCardStats)
                                {
                                    continue;
                                }
                                else
                                {
                                    tplInsert += "<p>" + prop.Name + ": "
                                                 + prop.GetValue(sys, null).ToString() + "</p>";
                                }
                                continue;
                            case "CardsProcessed7d":
                                if ((sys.Type == SystemInfo.SystemType.RFxx) || !_ShowCardStats)
                                {
                                    continue;
                                }
                                else
                                {
                                    tplInsert += "<p>" + prop.Name + ": "
                                                 + prop.GetValue(sys, null).ToString() + "</p>";
                                }
                                continue;
                            case "CardsProcessed30d":
                                if ((sys.Type == SystemInfo.SystemType.RFxx) || !_ShowCardStats)
                                {
                                    continue;
                                }
                                else
                                {
                                    tplInsert += "<p>" + prop.Name + ": "
                                                 + prop.GetValue(sys, null).ToString() + "</p>";
                                }
                                continue;
                            case "CardsProcessedAll":
                                if ((sys.Type == SystemInfo.SystemType.RFxx) || !_ShowCardStats)
                                {
                                    continue;
                                }
                                else
                                {
                                    // The all-time counter is labelled "Cards Processed" rather
                                    // than with its property name.
                                    tplInsert += "<p>" + "Cards Processed" + ": "
                                    + prop.GetValue(sys, null).ToString() + "</p>";
                                }
                                continue;
                            case "CleaningCounter":
                                if (sys.Type == SystemInfo.SystemType.RFxx)
                                {
                                    continue;
                                }

                                Int32 cleanvalue = 0;
                                try
                                {
                                    // Text that doesn't convert to an integer becomes -1, which
                                    // falls through to the plain style.
                                    cleanvalue = Convert.ToInt32(prop.GetValue(sys, null).ToString());
                                }
                                catch
                                {
                                    cleanvalue = -1;
                                }
                                // Thresholds: 1001 and above use ErrorMsg, 801 to 1000 use
                                // WarnMsg, and 800 or less is unstyled.
                                if (cleanvalue > 1000)
                                {
                                    tplInsert += "<p class=\"ErrorMsg\">" + prop.Name
                                                 + ": " + prop.GetValue(sys, null).ToString() + "</p>";
                                }
                                else if (cleanvalue > 800)
                                {
                                    tplInsert += "<p class=\"WarnMsg\">" + prop.Name
                                                 + ": " + prop.GetValue(sys, null).ToString() + "</p>";
                                }
                                else
                                {
                                    tplInsert += "<p>" + prop.Name
                                                 + ": " + prop.GetValue(sys, null).ToString() + "</p>";
                                }
                                continue;
                            case "WsResult":
                                // Shown only for RFxx devices, the reverse of most other cases.
                                if (sys.Type != SystemInfo.SystemType.RFxx)
                                {
                                    continue;
                                }
                                tplInsert += "<p>" + prop.Name + ": "
                                             + prop.GetValue(sys, null).ToString() + "</p>";
                                continue;
                            case "ValidationState":
                                if (sys.Type == SystemInfo.SystemType.RFxx)
                                {
                                    // For RFxx devices, this value is labelled "Query" instead of
                                    // ValidationState.
                                    tplInsert += "<p>Query: "
                                                 + prop.GetValue(sys, null).ToString() + "</p>";
                                }
                                else
                                {
                                    tplInsert += "<p>" + prop.Name + ": "
                                                 + prop.GetValue(sys, null).ToString() + "</p>";
                                }
                                continue;
                            case "Firmware":
                                if (sys.Type == SystemInfo.SystemType.RFxx)
                                {
                                    continue;
                                }
                                tplInsert += "<p>" + prop.Name + ": "
                                             + prop.GetValue(sys, null).ToString() + "</p>";
                                continue;
                        }
                        tplInsert += "<p>" + prop.Name + ": " + prop.GetValue(sys, null).ToString() + "</p>";
                    }
                    // Reset Device POST button
                    if (sys.CanReset)
                    {
                        // The form has no action attribute, so the browser posts back to the
                        // current URL. handlePOSTRequest then reads the action and device fields
                        // from the body.
                        tplInsert += "<form  method=\"post\">";
                        tplInsert += "<input type=\"hidden\" name=\"action\" value=\"reset\">";
                        tplInsert += "<input type=\"hidden\" name=\"device\" value=\"" + sys.Name + "\">";
                        tplInsert += "<input type=\"submit\" value=\"RESET DEVICE\" />";
                        tplInsert += "</form>";
                    }
                    tplInsert += "</div>";
                }
            }
            //append license notice again for trial version
            if (this.TrialVersion != "")
            {
                tplInsert += "<h1>" + this.TrialVersion + "</h1>";
            }

            // Only the insert placeholder is replaced here; the header and license placeholders in
            // index.htm are left as they are in the template.
            content = content.Replace("<!-- TEMPLATE INSERT HERE -->", tplInsert);
            p.writeSuccess("text/html");
            p.outputStream.Flush();
            p.outputStream.Write(content);
            p.outputStream.Flush();
        }

        /// <summary>
        /// Reads the whole form body, fires OnResetDeviceAction when the body mentions a reset,
        /// then always answers with a freshly rendered index page.
        /// </summary>
        public override void handlePOSTRequest(HttpProcessor p, StreamReader inputData)
        {
            try
            {
                // The body is read in full before any parsing, so the reset check below sees the
                // raw text.
                string data = inputData.ReadToEnd();

                string uri = p.http_url;
                List<KeyValuePair<string, string>> lnkparam = new List<KeyValuePair<string, string>>();
                try
                {
                    if (uri.Contains("?"))
                    {
                        lnkparam.Clear();
                        string[] parameters = uri.Substring(uri.IndexOf("?") + 1).Split(new[] {'&'});
                        uri = uri.Substring(0, uri.IndexOf("?"));
                        foreach (string param in parameters)
                        {
                            String key = param.Split(new[] {'='})[0];
                            String value = param.Split(new[] {'='})[1];
                            lnkparam.Add(new KeyValuePair<string, string>(key, value));
                        }
                    }
                }
                catch
                {
                }
                List<KeyValuePair<string, string>> outputPost = new List<KeyValuePair<string, string>>();
                try
                {
                    if (data != null)
                    {
                        outputPost.Clear();
                        // Decodes form data. For example, "action=reset&device=Printer+1" gives
                        // (action,reset) and (device,Printer 1): '+' becomes a space first, then
                        // only the value is percent-unescaped. A pair without '=' stops parsing
                        // through the empty catch.
                        String[] postString = data.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (String postStr in postString)
                        {
                            String str1 = postStr.Replace("+", " ");
                            String key = str1.Split(new[] { '=' })[0];
                            String value = Uri.UnescapeDataString(str1.Split(new[] { '=' })[1]);
                            outputPost.Add(new KeyValuePair<string, string>(key, value));
                        }
                    }
                }
                catch
                {
                }

                string strPath = Path.GetDirectoryName(new Uri(typeof(MyHttpServer).Assembly.CodeBase).LocalPath);
                uri = strPath + (uri.Replace("/", "\\"));
                // Matches "RESET" anywhere in the raw body, case-insensitively, which covers the
                // form's action=reset field.
                if (data.ToUpper().Contains("RESET"))
                {
                    if (this.OnResetDeviceAction != null)
                    {
                        // If the body has no DEVICE key, Find returns a default pair and the
                        // handler receives null.
                        this.OnResetDeviceAction.Invoke(outputPost.Find(x => x.Key.ToUpper() == "DEVICE").Value);
                    }
                }
                // The page is re-rendered with null parameters, so the device blocks carry no
                // WIDTH value.
                HtmlIndex(p, strPath, null);
                return;
            }
            catch
            {
                p.writeFailure();
            }
        }
    }
}
