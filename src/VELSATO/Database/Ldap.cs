/*
 * Manages one LDAP connection held in _ldapConnection, with _Connected recording whether the last
 * Login bound successfully. Login always drops any earlier connection, binds with the user name
 * inserted into a connection string, and disconnects again on any failure. SearchDirectory works
 * only after a successful Login and otherwise returns false without contacting the server.
 */
using System;
using System.DirectoryServices.Protocols;
using System.Net;
using System.Security.Permissions;
using System.Diagnostics;

namespace VELSATO.Database
{
    ///<summary>This class represents the conection to a LDAP-Server.</summary>    
    [System.DirectoryServices.DirectoryServicesPermission(System.Security.Permissions.SecurityAction.LinkDemand, Unrestricted = true)]
    public class Ldap
    {
        public String _Server;
        public Int32 _Port;
        public Boolean _Connected;
        public LdapConnection _ldapConnection;
        public Boolean _UseSSL;

        /// <summary>
        /// The default target is localhost on port 389, the standard LDAP port, without SSL.
        /// </summary>
        public Ldap()
        {
            _Server = "localhost";
            _Port = 389;
            _Connected = false;
            _ldapConnection = null;
            _UseSSL = false;
        }

        public Ldap(String Server, Int32 Port, Boolean useSSL)
        {
            _Server = Server;
            _Port = Port;
            _Connected = false;
            _ldapConnection = null;
            _UseSSL = useSSL;
        }

        /// <summary>
        /// Frees the connection when the owner never called Disconnect.
        /// </summary>
        ~Ldap()
        {
            Disconnect();
        }

        public void Disconnect()
        {
            if (_ldapConnection != null)
            {
                try
                {
                    _ldapConnection.Dispose();
                }
                catch (NullReferenceException)
                {
                    // Mono's LDAP client can race with its own reader thread while it shuts down.
                }
                _ldapConnection = null;
            }
            _Connected = false;
        }

        public Boolean Login(String connectionString, String username, String password)
        {
            // Starting from a closed state means a failed login never leaves the previous session
            // usable.
            Disconnect();
            try
            {
                // Every "{USER}" is replaced, so "uid={USER},ou=people" with user "user1" binds as
                // "uid=user1,ou=people".
                String uid = connectionString.Replace("{USER}", username);
                Trace.WriteLine("uid: " + uid);
                LdapDirectoryIdentifier identifier = new LdapDirectoryIdentifier(_Server, _Port);
                _ldapConnection = new LdapConnection(identifier);
                Trace.WriteLine("LdapConnection is created successfully.");

                // Basic authentication is a simple bind with the resulting DN as the user name.
                _ldapConnection.AuthType = AuthType.Basic;
                _ldapConnection.SessionOptions.ProtocolVersion = 3;
                if (_UseSSL == true)
                {
                    _ldapConnection.SessionOptions.SecureSocketLayer = true;
                }
                
                NetworkCredential credential = new NetworkCredential(uid, password);
                // A rejected bind throws LdapException, so _Connected is not set to true.
                _ldapConnection.Bind(credential);
                Trace.WriteLine("LdapConnection authentication success - User: " + uid);
                _Connected = true;
                
            }
            catch (LdapException ex)
            {
                Trace.WriteLine("\r\nUnable to login:\r\n\t" + ex.Message);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("\r\nUnexpected exception occured:\r\n\t" + ex.GetType() + ":" + ex.Message);
            }

            // Disposes a connection that was created but not bound, for example after a failed
            // Bind.
            if (_Connected == false)
            {
                Disconnect();
            }

            return _Connected;
        }

        public Boolean SearchDirectory(String startObject, String filter, SearchScope scope)
        {
            Boolean Result = false;
            if (_Connected == true)
            {
                SearchRequest request = new SearchRequest(startObject, filter, scope, null);
                // Exceptions from SendRequest are not caught here and reach the caller.
                DirectoryResponse response = _ldapConnection.SendRequest(request);
                // Only the result code is checked; returned entries are discarded.
                if(response.ResultCode == ResultCode.Success)
                    Result = true;
            }
            return Result;
        }
    }
}
