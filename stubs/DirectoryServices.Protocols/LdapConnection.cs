// Stand-in for the members of System.DirectoryServices.Protocols that Ldap.cs calls (Mono's own
// LdapConnection throws NotImplementedException); compiled into VELSATO.dll in place of the framework
// reference. The directory work is handed on to Mono's Novell.Directory.Ldap.
using System;
using System.Net;
using NovellLdap = Novell.Directory.Ldap;

namespace System.DirectoryServices.Protocols
{
    public enum AuthType { Basic = 1 }

    public enum SearchScope { Base = 0, OneLevel = 1, Subtree = 2 }

    /// <summary>An LDAP result code (RFC 4511 numbers); the codes other than Success stay numbers.</summary>
    public enum ResultCode { Success = 0 }

    public class LdapException : Exception
    {
        public LdapException(string message, Exception inner) : base(message, inner) { }
    }

    public class LdapDirectoryIdentifier
    {
        public string Server { get; }
        public int Port { get; }

        public LdapDirectoryIdentifier(string server, int portNumber)
        {
            Server = server;
            Port = portNumber;
        }
    }

    public class LdapSessionOptions
    {
        public int ProtocolVersion { get; set; } = 3;
        public bool SecureSocketLayer { get; set; }
    }

    public abstract class DirectoryRequest { }

    public class SearchRequest : DirectoryRequest
    {
        public string DistinguishedName { get; }
        public string Filter { get; }
        public SearchScope Scope { get; }
        public string[] Attributes { get; }

        public SearchRequest(string distinguishedName, string ldapFilter, SearchScope searchScope, params string[] attributeList)
        {
            DistinguishedName = distinguishedName;
            Filter = ldapFilter;
            Scope = searchScope;
            Attributes = attributeList;
        }
    }

    public class DirectoryResponse
    {
        public ResultCode ResultCode { get; }

        public DirectoryResponse(ResultCode resultCode)
        {
            ResultCode = resultCode;
        }
    }

    /// <summary>Connects on Bind (simple bind with the credential's user name as DN); a failed connect or
    /// bind is an LdapException.</summary>
    public class LdapConnection : IDisposable
    {
        private readonly LdapDirectoryIdentifier _identifier;
        private NovellLdap.LdapConnection _connection;

        public AuthType AuthType { get; set; } = AuthType.Basic;
        public LdapSessionOptions SessionOptions { get; } = new LdapSessionOptions();

        public LdapConnection(LdapDirectoryIdentifier identifier)
        {
            _identifier = identifier;
        }

        public void Bind(NetworkCredential credential)
        {
            Dispose();
            try
            {
                _connection = new NovellLdap.LdapConnection { SecureSocketLayer = SessionOptions.SecureSocketLayer };
                _connection.Connect(_identifier.Server, _identifier.Port);
                _connection.Bind(SessionOptions.ProtocolVersion, credential.UserName, credential.Password);
            }
            catch (NovellLdap.LdapException ex)
            {
                Dispose();
                throw new LdapException(ex.Message + " " + ex.LdapErrorMessage, ex);
            }
        }

        /// <summary>Runs a search to its end and answers with its result code.</summary>
        public DirectoryResponse SendRequest(DirectoryRequest request)
        {
            var search = (SearchRequest)request;
            try
            {
                NovellLdap.LdapSearchResults results = _connection.Search(search.DistinguishedName, (int)search.Scope,
                                                                          search.Filter, search.Attributes, false);
                while (results.hasMore())
                    results.next();
            }
            catch (NovellLdap.LdapException ex)
            {
                return new DirectoryResponse((ResultCode)ex.ResultCode);
            }
            return new DirectoryResponse(ResultCode.Success);
        }

        public void Dispose()
        {
            if (_connection != null && _connection.Connected)
                _connection.Disconnect();
            _connection = null;
        }
    }
}
