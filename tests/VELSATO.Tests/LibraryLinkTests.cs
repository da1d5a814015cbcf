/*
 * These tests drive three library entry points against live endpoints: a printer driver link
 * talking to a Python printer emulator over TCP, an LDAP client against a throwaway slapd built in
 * a temp directory, and an RSA key pair export. The first two tests start their own external
 * process on a port from StubProcess.FreePort and end it when the test finishes. The key test
 * needs no process.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using VELSATO.Database;
using VELSATO.Interface;
using Xunit;
using Process = System.Diagnostics.Process;
using SearchScope = System.DirectoryServices.Protocols.SearchScope;

namespace VELSATO.Tests
{
    /// <summary>The library's links that no program of the project calls: the printer's Windows driver, LDAP and RSA key strings.</summary>
    public class LibraryLinkTests
    {
        [Fact]
        public void WindriverLinkSendsAndReceivesThroughThePrinterDriver()
        {
            // The port is picked before the emulator starts, so the same number goes both to the
            // emulator's --tcp argument and to the driver's name-to-address mapping below.
            int p = StubProcess.FreePort();
            using (var emu = new StubProcess("printer-emulator/printer_emu.py", "--tcp 127.0.0.1:" + p))
            {
                // The mapping must be set before any OpenPort; a printer name absent from it, as
                // with OtherPrinter here, makes OpenPort return -2005 instead of 0.
                Environment.SetEnvironmentVariable("VELSATO_DRIVER_PRINTERS", "EasyPrinter=127.0.0.1:" + p);
                Assert.Equal(-2005, new WindriverInterface { Port = "OtherPrinter" }.OpenPort());

                var link = new WindriverInterface { Port = "EasyPrinter" };
                DataReceivedEventArgs answer = null;
                // The answer arrives only through the DataReceived event, so the handler stores
                // its arguments and signals this event, which the test waits on for up to 5
                // seconds.
                var received = new ManualResetEventSlim();
                link.DataReceived += (s, e) => { answer = e; received.Set(); };
                Assert.Equal(0, link.OpenPort());
                Assert.Equal(0, link.Send(new byte[] { 0x1B, (byte)'3' }, 2));
                // Send's 0 only reports that the bytes went out, so delivery is confirmed by
                // waiting for the emulator to log EJECT.
                Assert.NotNull(emu.WaitFor("EJECT"));
                Assert.Equal(0, link.SendWithReceive(new byte[] { 0x1B, (byte)'a' }, 2, 10));
                Assert.True(received.Wait(5000));
                Assert.False(answer.TimeoutOccured);
                Assert.Equal("EP00041108", Encoding.ASCII.GetString(answer.Data));
                link.ClosePort();
            }
        }

        [Fact]
        public void LdapLoginChecksThePasswordAndSearches()
        {
            // A fresh GUID-named directory keeps the config, database and pid file of one run
            // apart from any other.
            string dir = Path.Combine(Path.GetTempPath(), "slapd-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "data"));
            // Schemas for core, cosine and inetOrgPerson are included because the test user entry
            // uses objectClass inetOrgPerson; the mdb database and pid file both live under the
            // temp directory.
            File.WriteAllText(Path.Combine(dir, "slapd.conf"),
                "include /etc/ldap/schema/core.schema\ninclude /etc/ldap/schema/cosine.schema\n" +
                "include /etc/ldap/schema/inetorgperson.schema\nmodulepath /usr/lib/ldap\nmoduleload back_mdb\n" +
                "pidfile " + dir + "/slapd.pid\ndatabase mdb\nsuffix \"dc=velsato,dc=test\"\ndirectory " + dir + "/data\n");
            File.WriteAllText(Path.Combine(dir, "data.ldif"),
                "dn: dc=velsato,dc=test\nobjectClass: dcObject\nobjectClass: organization\ndc: velsato\no: VELSATO\n\n" +
                "dn: uid=anna,dc=velsato,dc=test\nobjectClass: inetOrgPerson\nuid: anna\ncn: Anna\nsn: Muster\nuserPassword: secret\n");
            // slapadd loads the LDIF into the database offline, before slapd starts; the base
            // entry has to come before the user entry below it.
            Assert.True(Process.Start("/usr/sbin/slapadd", "-f " + dir + "/slapd.conf -l " + dir + "/data.ldif").WaitForExit(10000));
            int port = StubProcess.FreePort();
            // With -d set, slapd stays in the foreground instead of detaching, so this Process
            // handle is the server itself and Kill in finally stops it.
            using (var slapd = Process.Start("/usr/sbin/slapd", "-d 0 -f " + dir + "/slapd.conf -h ldap://127.0.0.1:" + port + "/"))
            {
                try
                {
                    // Polls up to 50 times at 100 ms, about 5 seconds, until a TCP connect
                    // succeeds; if it never does, the loop just ends and the assertions below
                    // fail.
                    for (int i = 0; i < 50; i++, Thread.Sleep(100))
                        try { new TcpClient("127.0.0.1", port).Close(); break; } catch (SocketException) { }

                    const string anna = "uid=anna,dc=velsato,dc=test";
                    var ldap = new Ldap("127.0.0.1", port, false);
                    // Before any login the search is refused; after a correct login the same
                    // search succeeds.
                    Assert.False(ldap.SearchDirectory(anna, "(objectClass=person)", SearchScope.Base));
                    // {USER} in the template is replaced by the user name, which gives the same DN
                    // as the constant above.
                    Assert.False(ldap.Login("uid={USER},dc=velsato,dc=test", "anna", "wrong"));
                    Assert.True(ldap.Login("uid={USER},dc=velsato,dc=test", "anna", "secret"));
                    Assert.True(ldap.SearchDirectory(anna, "(objectClass=person)", SearchScope.Base));
                    // A wrong password after a successful login still returns false.
                    Assert.False(ldap.Login("uid={USER},dc=velsato,dc=test", "anna", "wrong"));
                    ldap.Disconnect();
                }
                finally
                {
                    // The server is killed and waited for before the directory is deleted, because
                    // slapd keeps its database files there open.
                    slapd.Kill();
                    slapd.WaitForExit();
                    Directory.Delete(dir, true);
                }
            }
        }

        [Fact]
        public void KeysToStringsHandsBackTheGeneratedKeyPair()
        {
            // KeysToStrings writes both strings through ref, so these empty starting values are
            // overwritten.
            string pub = "", priv = "";
            VELSATO.Crypto.AsymKeyGen.KeysToStrings(ref pub, ref priv);
            Assert.StartsWith("<RSAKeyValue><Modulus>", pub);
            Assert.DoesNotContain("<D>", pub);
            // The public string up to </Exponent> is a prefix of the private one, so both share
            // modulus and exponent; only the private string adds <D>.
            Assert.StartsWith(pub.Substring(0, pub.IndexOf("</Exponent>")), priv);
            Assert.Contains("<D>", priv);
        }
    }
}
