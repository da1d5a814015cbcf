/*
 * Checks the program's non-device layer: the global configuration, the macro processor, record
 * lists, finalizers, the XML helpers, encryption, the file container, a number control, DESFire
 * file encoding, dithering and the license check. Each test builds its input in memory or in a
 * file under the temp directory, runs it through the code under test and compares what comes back
 * with what went in. The assembly attribute below holds for the whole test assembly, DeviceTests
 * included, so no two tests ever run at the same time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Xunit;
using VELSATO.Crypto;
using VELSATO.Files;
using VELSATO.Imaging;
using VELSATO.License;
using VELSATO.Macro;
using VELSATO.XML;

// the tests share loopback ports (printer 50020, SNMP 161), pcscd and the Mono registry: one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VELSATO.Tests
{
    public class BaseLayerTests
    {
        /// <summary>
        /// Only a path is made and no file is created, so the caller's WriteToFile or
        /// CreateDirectory creates it; with an empty extension the path serves as a directory name.
        /// </summary>
        private static string TempFile(string ext)
        {
            return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ext);
        }

        [Fact]
        public void GlobalConfigWrittenAndReadBackHoldsTheSameValues()
        {
            string file = TempFile(".xml");
            var conf = new VELSATO_GlobalConfig();
            conf.WebServiceConfig.WebUrl = "http://127.0.0.1:8080/ws";
            conf.ValidationAppConfig.ChipReaderCardNrDigits = 8;
            conf.NetworkConfig.UdpServerPort = 4711;
            Assert.Equal(0, conf.WriteToFile(file));

            var read = new VELSATO_GlobalConfig();
            Assert.Equal(0, read.ReadFromFile(file));
            Assert.Equal("http://127.0.0.1:8080/ws", read.WebServiceConfig.WebUrl);
            Assert.Equal(4711, read.NetworkConfig.UdpServerPort);
            // ConfigDifferent is false after the round trip, and a single changed field makes it
            // true, so ChipReaderCardNrDigits, which is not read back directly above, is still
            // compared.
            Assert.False(read.ConfigDifferent(conf));

            read.ValidationAppConfig.ChipReaderCardNrDigits = 9;
            Assert.True(read.ConfigDifferent(conf));
        }

        [Fact]
        public void GlobalConfigWithWrongRootOrBrokenValueIsRefused()
        {
            string file = TempFile(".xml");
            new VELSATO_GlobalConfig().WriteToFile(file);
            // The XML text of a default configuration, changed two ways below; each change must
            // make ReadFromFile answer -1.
            string xml = File.ReadAllText(file);

            // Replace renames every occurrence, so the opening and the closing root tag both
            // become OtherConfig.
            File.WriteAllText(file, xml.Replace("VELSATO_GlobalConfig", "OtherConfig"));
            Assert.Equal(-1, new VELSATO_GlobalConfig().ReadFromFile(file));

            // UdpServerPort then starts with x and is no longer a number.
            File.WriteAllText(file, xml.Replace("<UdpServerPort>", "<UdpServerPort>x"));
            Assert.Equal(-1, new VELSATO_GlobalConfig().ReadFromFile(file));
        }

        [Fact]
        public void MacroScriptSetsConditionAndJumps()
        {
            var proc = new MacroProcessor();
            // SET stores NAME, CON compares it with Anna and on a match runs JMP to the label END,
            // so the CAT line with "skipped" must add nothing; the expected result comes only from
            // the CAT after the label.
            string result = proc.Process(new List<string>
            {
                "MC(SET;\"NAME\";\"Anna\")",
                "MC(CON;[NAME];\"==\";\"Anna\";MC(JMP;\"END\");\"no\")",
                "MC(CAT;\"skipped\";\"!\")",
                "GT:END",
                "MC(CAT;\"Hello \";[NAME])",
            });
            Assert.Equal("Hello Anna", result);
            // an imported image field is its bytes in Base64
            proc.ImportRecordList(new List<RecordItem> { new RecordItem("Photo", new byte[] { 1, 2, 3 }) });
            Assert.Equal("AQID", proc.Process("MC(CAT;[Photo];\"\")"));
        }

        [Fact]
        public void MacroWithTextAfterACommandGivesTheErrorText()
        {
            Assert.Equal("3MACRO UNBEKANNT!", new MacroProcessor().Process("MC(LEN;\"abc\")xyz"));
        }

        [Fact]
        public void RecordListSavedAndReadBack()
        {
            string file = TempFile(".xml");
            var list = new RecordList();
            var rec = new Record();
            rec.AddRecordItem(new RecordItem("CardNr", "4711"));
            rec.AddRecordItem(new RecordItem("Name", "Anna"));
            // The less-than sign checks that the saved XML escapes a value and that reading
            // restores it.
            rec.AddRecordItem(new RecordItem("Note", "a<b"));
            list.AddRecord(rec);
            Assert.Equal(0, list.SaveToFile(file));

            var read = new RecordList();
            Assert.Equal(0, read.ReadFromFile(file));
            Assert.Single(read.Records);
            Assert.Equal("Anna", read.Records[0].GetItemValueStringByName("Name"));
            Assert.Equal("a<b", read.Records[0].GetItemValueStringByName("Note"));
            // A missing file answers -2.
            Assert.Equal(-2, read.ReadFromFile(file + ".missing"));
        }

        /// <summary>
        /// NoInlining keeps the Record in its own frame, so after the return nothing but its item
        /// list is reachable and the collector may finalize the Record; if the method were inlined,
        /// the Record could stay alive, its finalizer would not run and the test would prove
        /// nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<RecordItem> ItemsOfADroppedRecord()
        {
            var rec = new Record();
            rec.AddRecordItem(new RecordItem("Name", "Anna"));
            return rec.RecordItems;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DropItemOf(BasicTypeEntry entry)
        {
            new RecordItem(entry);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DropReaderDataWith(List<VELSATO.RFID.MifareKey> keys)
        {
            new VELSATO.RFID.MifareChipReaderData { Keys = keys };
        }

        /// <summary>
        /// The finalizers of Record, RecordItem and MifareChipReaderData must leave alone the list,
        /// entry and key list that the caller passed in or got back.
        /// </summary>
        [Fact]
        public void FinalizersLeaveWhatTheCallerStillHolds()
        {
            List<RecordItem> items = ItemsOfADroppedRecord();
            var entry = new StringEntry("Name") { Value = "Anna" };
            DropItemOf(entry);
            var keys = new List<VELSATO.RFID.MifareKey> { new VELSATO.RFID.MifareKey() };
            DropReaderDataWith(keys);
            // Collect followed by WaitForPendingFinalizers makes the finalizers of the dropped
            // objects run before the asserts.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.Single(items);
            Assert.Equal("Anna", entry.GetValueString());
            Assert.Single(keys);
        }

        [Fact]
        public void HtmlEncodedTextDecodesBack()
        {
            // Less-than, ampersand, quotes, a line break and a backslash each go through encoding
            // and decoding.
            string text = "<a & \"b\">" + Environment.NewLine + "c\\";
            Assert.Equal(text, XmlUtils.HtmlDecodeSpecialChars(XmlUtils.HtmlEncodeSpecialChars(text)));
            // The extended encoder writes decimal character references: 60 and 62 are the codes of
            // less-than and greater-than.
            Assert.Equal("a&#60;b&#62;", XmlUtils.HtmlEncodeSpecialCharEx("a<b>"));
        }

        [Fact]
        public void SchemaGivesItsElementNamesASkeletonAndTheMissingElement()
        {
            // the prefix "xs" of the card layouts, a comment and a uniqueness constraint in the root's definition
            string xsd = TempFile(".xsd");
            File.WriteAllText(xsd, "<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\"><xs:element name=\"card\"><!-- c --><xs:complexType><xs:sequence>" +
                "<xs:element name=\"nr\" type=\"xs:string\" /><xs:element name=\"name\" /></xs:sequence></xs:complexType><xs:unique name=\"oneNr\"><xs:selector xpath=\"nr\" /><xs:field xpath=\".\" /></xs:unique></xs:element></xs:schema>");
            // The names come in document order with the root first.
            Assert.Equal(new[] { "card", "nr", "name" }, XmlUtils.CreateElementNameListFromXSDSchema(xsd));
            // The \s* parts let the skeleton have any line breaks and indentation between its
            // elements.
            Assert.Matches("<card>\\s*<nr value=\"\" />\\s*<name value=\"\" />\\s*</card>", XmlUtils.CreateXmlFromXsdSchemaFile(xsd));
            // the element missing before the one the error is reported on is inserted; an element not in the schema gets nothing
            string xml = "<card><name /></card>";
            Assert.True(XmlUtils.ValidateData(ref xml, xsd));
            Assert.Matches("<nr />\\s*<name />", xml);
            xml = "<card><x /><nr /><name /></card>";
            Assert.False(XmlUtils.ValidateData(ref xml, xsd));
            Assert.Equal("<card><x /><nr /><name /></card>", xml);
            File.Delete(xsd);
        }

        [Fact]
        public void DataFieldListsTakeANewNameWithItsValue()
        {
            string names = "nr,name", values = "4711,Anna";
            // The lists are comma-separated; the new name goes to the end of names and its value
            // to the same position at the end of values.
            Assert.Equal(0, XmlUtils.Data2Datenfeld("Bonn", "city", ref names, ref values));
            Assert.Equal("nr,name,city", names);
            Assert.Equal("4711,Anna,Bonn", values);
        }

        [Fact]
        public void XmlDecoderTurnsXmlIntoEntries()
        {
            // Each child of DATA becomes an entry named after its element with its text as value;
            // Contains leaves order and other entries unchecked.
            List<BasicTypeEntry> entries = new XMLDecoder().XMLStringData2EntryList("<DATA><CardNr>4711</CardNr><Name>Anna</Name></DATA>");
            Assert.Contains(entries, e => e.Name == "CardNr" && e.GetValueString() == "4711");
            Assert.Contains(entries, e => e.Name == "Name" && e.GetValueString() == "Anna");
        }

        [Fact]
        public void EncryptionRoundTripsAndWrongPasswordFails()
        {
            // The umlaut checks that text outside ASCII survives encryption and decryption.
            string cipher = Encryption.EncryptString("Gültig bis 31.12.", "secret");
            Assert.Equal("Gültig bis 31.12.", Encryption.DecryptString(cipher, "secret"));

            byte[] data = { 1, 2, 3, 250, 0, 7 };
            byte[] enc = Encryption.EncryptByteArray(data, "secret");
            Assert.Equal(data, Encryption.DecryptByteArray(enc, "secret"));

            byte[] wrong = null;
            // A wrong password may throw CryptographicException, which leaves wrong null, or may
            // give other bytes; either way the data must not come back.
            try { wrong = Encryption.DecryptByteArray(enc, "other"); } catch (CryptographicException) { }
            Assert.NotEqual(data, wrong);
        }

        [Fact]
        public void FileCryptContainerWrittenWithPasswordAndReadBack()
        {
            // TempFile with no extension gives a fresh directory name here.
            string dir = Directory.CreateDirectory(TempFile("")).FullName;
            File.WriteAllText(Path.Combine(dir, "a.txt"), "first");
            File.WriteAllText(Path.Combine(dir, "b.xml"), "<b/>");
            // The container is written into the same directory only after the import, and its .anc
            // name matches neither pattern, so the list read back holds just the two files.
            string file = Path.Combine(dir, "box.anc");

            var box = new ANFileCryptContainer();
            box.ImportBaseDirectory(dir, new[] { "*.txt", "*.xml" });
            Assert.Equal(0, box.WriteToFile(file, "pw"));

            var read = new ANFileCryptContainer();
            Assert.Equal(0, read.ReadFromFile(file, "pw"));
            Assert.Equal(2, read.GetFileList().Count);
            Assert.Equal("first", System.Text.Encoding.UTF8.GetString(read.GetFileData("a.txt").Data));

            // Only a nonzero result is required for the wrong password, not a particular code.
            Assert.NotEqual(0, new ANFileCryptContainer().ReadFromFile(file, "wrong"));
        }

        [Fact]
        public void FileCryptContainerChangesTheDataOfAFile()
        {
            var box = new ANFileCryptContainer();
            // The file exists only in memory; ChangeFileData answers true for a name the container
            // holds and replaces its bytes.
            box.AddFile("a.txt", FileType.Unknown, new byte[] { 1 }, "");
            Assert.True(box.ChangeFileData("a.txt", new byte[] { 2, 3 }));
            Assert.Equal(new byte[] { 2, 3 }, box.GetFileData("a.txt").Data);
        }

        [Fact]
        public void NumberBoxTakesAValueUpToItsMaxValue()
        {
            // The initializer sets MaxValue before Value, so 120 is checked against 150 and kept.
            var box = new VELSATO.Controls.EingabeNumberGroupBox { MaxValue = 150 };
            box.Value = 120;
            Assert.Equal(120, box.Value);
        }

        [Fact]
        public void DesfireFileOfVersionOneIsPackedIn34Bytes()
        {
            var file = new VELSATO.RFID.UniDesfire_FileDefinition();
            // Version 1 packs into 34 bytes and version 2 into 64, so the version chosen sets the
            // encoded length.
            file.SetCardVersion(1);
            byte[] data = file.EncodeFileData();
            Assert.Equal(34, data.Length);
            var read = new VELSATO.RFID.UniDesfire_FileDefinition();
            Assert.Equal(0, read.DecodeFileData(data));
            Assert.Equal(1, read.GetCardVersion());
            file.SetCardVersion(2);
            Assert.Equal(64, file.EncodeFileData().Length);
        }

        [Fact]
        public void DitherTurnsGreyIntoBlackAndWhite()
        {
            // Column x gets grey level x * 16, from 0 on the left to 240 on the right, so the
            // image holds 16 shades.
            var grey = new Bitmap(16, 16);
            for (int x = 0; x < 16; x++)
                for (int y = 0; y < 16; y++)
                    grey.SetPixel(x, y, Color.FromArgb(x * 16, x * 16, x * 16));

            foreach (var alg in new[] { Ditheringalgorithm.FloydSteinberg, Ditheringalgorithm.Ordered4x4 })
            {
                Bitmap bw = new Dither().Dithering(grey, alg);
                var seen = new HashSet<int>();
                for (int x = 0; x < 16; x++)
                    for (int y = 0; y < 16; y++)
                        seen.Add(bw.GetPixel(x, y).ToArgb());
                // Comparing sets needs both black and white to appear and nothing else; FromArgb
                // and a default Bitmap give opaque pixels, so ToArgb matches the named colors.
                Assert.Equal(new HashSet<int> { Color.Black.ToArgb(), Color.White.ToArgb() }, seen);
            }
        }

        private class KeyedLicense : BasicLicense
        {
            public KeyedLicense() : base(false) { }
            /// <summary>
            /// Each call makes a new random 1024-bit RSA key, so no license text can carry a
            /// signature that verifies against it.
            /// </summary>
            protected override string GetPublicLicenseKey() { return new RSACryptoServiceProvider(1024).ToXmlString(false); }
            public override string GetHardwareCode() { return "58585834"; } // WMI is missing under Mono
        }

        [Fact]
        public void LicenseWithSignatureThatDoesNotMatchIsRefused()
        {
            var lic = new KeyedLicense();
            // A short hex string and a null license are both refused with InvalidLicenseException.
            Assert.Throws<InvalidLicenseException>(() => lic.CheckLicense("00112233445566778899"));
            Assert.Throws<InvalidLicenseException>(() => lic.CheckLicense(null));
        }
    }
}
