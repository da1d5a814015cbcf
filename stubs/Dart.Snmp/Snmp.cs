// Stand-in for the commercial Dart.Snmp library, which no package registry serves.
// It holds only the members that sySan (SNMP_Agent, SnmpVariablesCollection, Lindy_*) calls:
// an SNMPv1/v2c agent answering GET/GETNEXT for its registered variables, a manager that sends
// a SET, variables, Integer and OctetString values and the MIB-2 system names. BER is encoded here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Dart.Snmp
{
    /// <summary>
    /// Agent.Start binds UDP on Port, and a background thread decodes each datagram into a
    /// RequestMessage with its Origin and passes it to the handler. A datagram that fails to
    /// decode, or whose handler throws, is dropped. CreateResponse answers from Variables: an exact
    /// OID match for GET, or for GETNEXT (0xA1) the first registered OID above the requested one in
    /// numeric order. A miss sets error status 2 with the 1-based index of that binding, so a later
    /// miss overwrites an earlier one. Encode and Decode nest BER sequences through Ber, and Decode
    /// keeps only the OIDs of incoming bindings. Manager.Send numbers each message from one counter
    /// shared by all managers.
    /// </summary>
    public enum SnmpVersion { Ver1 = 0, Ver2c = 1 }

    /// <summary>MIB-2 system group names.</summary>
    public enum NodeName { sysDescr = 1, sysObjectID = 2, sysUpTime = 3, sysContact = 4, sysName = 5, sysLocation = 6 }

    public class MibNode
    {
        public string Oid;
        public NodeName Name;
        public MibNode(string oid, NodeName name) { Oid = oid; Name = name; }
    }

    public class Mib
    {
        public MibNode GetByNodeName(NodeName name)
        {
            return new MibNode("1.3.6.1.2.1.1." + (int)name + ".0", name);
        }
    }

    /// <summary>An OID and its value.</summary>
    public class Variable
    {
        public string Id;
        public object Value;

        public Variable(string id, object value) { Id = id.TrimStart('.'); Value = value; }
        public Variable(MibNode node, object value)
        {
            Id = node.Oid;
            // sysObjectID holds an object identifier, all other system names text.
            if (node.Name == NodeName.sysObjectID && value is string)
                Value = new SimpleType.ObjectIdentifier((string)value);
            else
                Value = value;
        }
    }

    /// <summary>Variables of an agent by OID.</summary>
    public class VariableDictionary : Dictionary<string, Variable>
    {
        public void Add(Variable v) { this[v.Id] = v; }
        public new Variable this[string id]
        {
            get { return base[id.TrimStart('.')]; }
            set { base[id.TrimStart('.')] = value; }
        }
    }

    public class IPEndPoint : System.Net.IPEndPoint
    {
        public IPEndPoint(IPAddress address, int port) : base(address, port) { }
    }

    public abstract class SnmpMessage
    {
        public SnmpVersion Version = SnmpVersion.Ver1;
        public string Community = "public";
        public int RequestId;
        public List<Variable> Variables = new List<Variable>();
        public abstract byte PduType { get; }
        internal int ErrorStatus, ErrorIndex;

        public byte[] Encode()
        {
            var vbl = new List<byte[]>();
            foreach (Variable v in Variables)
                vbl.Add(Ber.Seq(0x30, Ber.Oid(v.Id), Ber.Value(v.Value)));
            byte[] pdu = Ber.Seq(PduType, Ber.Int(RequestId), Ber.Int(ErrorStatus), Ber.Int(ErrorIndex), Ber.Seq(0x30, vbl.ToArray()));
            return Ber.Seq(0x30, Ber.Int((int)Version), Ber.Str(Community), pdu);
        }
    }

    public class SetMessage : SnmpMessage { public override byte PduType { get { return 0xA3; } } }

    public class RequestMessage : SnmpMessage
    {
        internal byte Type;
        public System.Net.IPEndPoint Origin;
        public override byte PduType { get { return Type; } }

        internal static RequestMessage Decode(byte[] data)
        {
            var r = new Ber.Reader(data);
            var msg = new Ber.Reader(r.Read(out _));
            var m = new RequestMessage();
            m.Version = (SnmpVersion)Ber.ToInt(msg.Read(out _));
            m.Community = Encoding.ASCII.GetString(msg.Read(out _));
            var pdu = new Ber.Reader(msg.Read(out m.Type));
            m.RequestId = Ber.ToInt(pdu.Read(out _));
            pdu.Read(out _); pdu.Read(out _);
            var vbl = new Ber.Reader(pdu.Read(out _));
            while (!vbl.End)
            {
                var vb = new Ber.Reader(vbl.Read(out _));
                m.Variables.Add(new Variable(Ber.ToOid(vb.Read(out _)), null));
            }
            return m;
        }
    }

    public class ResponseMessage : SnmpMessage { public override byte PduType { get { return 0xA2; } } }

    public delegate void RequestHandler(Agent source, RequestMessage request, object state);

    /// <summary>Answers GET (0xA0) and GETNEXT (0xA1) requests on UDP port 161 for its variables.</summary>
    public class Agent
    {
        public VariableDictionary Variables = new VariableDictionary();
        public Mib Mib = new Mib();
        public int Port = 161;
        private UdpClient _Udp;
        private Thread _Thread;

        public void Start(RequestHandler handler, object state)
        {
            _Udp = new UdpClient();
            _Udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _Udp.Client.Bind(new System.Net.IPEndPoint(IPAddress.Any, Port));
            _Thread = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        System.Net.IPEndPoint from = null;
                        byte[] data = _Udp.Receive(ref from);
                        try
                        {
                            RequestMessage req = RequestMessage.Decode(data);
                            req.Origin = from;
                            handler(this, req, state);
                        }
                        catch { }
                    }
                }
                catch { }
            });
            _Thread.IsBackground = true;
            _Thread.Start();
        }

        public ResponseMessage CreateResponse(RequestMessage request)
        {
            var resp = new ResponseMessage { Version = request.Version, Community = request.Community, RequestId = request.RequestId };
            List<string> sorted;
            lock (Variables) sorted = Variables.Keys.OrderBy(k => k, OidComparer.Instance).ToList();
            for (int i = 0; i < request.Variables.Count; i++)
            {
                string id = request.Variables[i].Id;
                Variable found = null;
                if (request.PduType == 0xA1)
                {
                    string next = sorted.FirstOrDefault(k => OidComparer.Instance.Compare(k, id) > 0);
                    if (next != null) found = Variables[next];
                }
                else if (Variables.ContainsKey(id))
                    found = Variables[id];
                if (found == null)
                {
                    // noSuchName (v1)
                    resp.ErrorStatus = 2; resp.ErrorIndex = i + 1;
                    resp.Variables.Add(new Variable(id, null));
                }
                else
                    resp.Variables.Add(new Variable(found.Id, found.Value));
            }
            return resp;
        }

        public void Send(SnmpMessage message, System.Net.IPEndPoint remote)
        {
            byte[] b = message.Encode();
            _Udp.Send(b, b.Length, remote);
        }

        public void Close()
        {
            if (_Udp != null) _Udp.Close();
            _Udp = null;
        }
    }

    /// <summary>Sends messages to an agent; returns the number of bytes sent.</summary>
    public class Manager : IDisposable
    {
        private UdpClient _Udp = new UdpClient();
        private static int _Id = 1;

        public int Send(SnmpMessage message, System.Net.IPEndPoint remote)
        {
            message.RequestId = Interlocked.Increment(ref _Id);
            byte[] b = message.Encode();
            return _Udp.Send(b, b.Length, remote);
        }

        public void Dispose() { _Udp.Close(); }
    }

    internal class OidComparer : IComparer<string>
    {
        public static readonly OidComparer Instance = new OidComparer();
        public int Compare(string a, string b)
        {
            uint[] x = a.Split('.').Select(uint.Parse).ToArray(), y = b.Split('.').Select(uint.Parse).ToArray();
            for (int i = 0; i < Math.Min(x.Length, y.Length); i++)
                if (x[i] != y[i]) return x[i].CompareTo(y[i]);
            return x.Length.CompareTo(y.Length);
        }
    }

    /// <summary>Basic encoding rules for the few SNMP types used.</summary>
    internal static class Ber
    {
        public static byte[] Tlv(byte tag, byte[] content)
        {
            var ms = new MemoryStream();
            ms.WriteByte(tag);
            int n = content.Length;
            if (n < 128) ms.WriteByte((byte)n);
            else if (n < 256) { ms.WriteByte(0x81); ms.WriteByte((byte)n); }
            else { ms.WriteByte(0x82); ms.WriteByte((byte)(n >> 8)); ms.WriteByte((byte)n); }
            ms.Write(content, 0, n);
            return ms.ToArray();
        }

        public static byte[] Seq(byte tag, params byte[][] parts) { return Tlv(tag, parts.SelectMany(p => p).ToArray()); }

        public static byte[] Int(long v, byte tag = 0x02)
        {
            var b = new List<byte>();
            do { b.Insert(0, (byte)v); v >>= 8; } while (v != 0 && v != -1);
            if (v == 0 && (b[0] & 0x80) != 0) b.Insert(0, 0);
            if (v == -1 && (b[0] & 0x80) == 0) b.Insert(0, 0xFF);
            return Tlv(tag, b.ToArray());
        }

        public static byte[] Str(string s) { return Tlv(0x04, Encoding.UTF8.GetBytes(s ?? "")); }

        public static byte[] Oid(string oid)
        {
            uint[] p = oid.TrimStart('.').Split('.').Select(uint.Parse).ToArray();
            var b = new List<byte> { (byte)(p[0] * 40 + p[1]) };
            for (int i = 2; i < p.Length; i++)
            {
                var sub = new List<byte>();
                uint v = p[i];
                sub.Insert(0, (byte)(v & 0x7F));
                while ((v >>= 7) != 0) sub.Insert(0, (byte)(0x80 | (v & 0x7F)));
                b.AddRange(sub);
            }
            return Tlv(0x06, b.ToArray());
        }

        public static byte[] Value(object v)
        {
            if (v is SimpleType.Integer) return Int(((SimpleType.Integer)v).Value);
            if (v is SimpleType.OctetString) return Str(((SimpleType.OctetString)v).Value);
            if (v is SimpleType.ObjectIdentifier) return Oid(((SimpleType.ObjectIdentifier)v).Value);
            if (v is string) return Str((string)v);
            return new byte[] { 0x05, 0x00 };
        }

        public static int ToInt(byte[] b)
        {
            long v = (b.Length > 0 && (b[0] & 0x80) != 0) ? -1 : 0;
            foreach (byte x in b) v = (v << 8) | x;
            return (int)v;
        }

        public static string ToOid(byte[] b)
        {
            var parts = new List<uint> { (uint)(b[0] / 40), (uint)(b[0] % 40) };
            uint v = 0;
            for (int i = 1; i < b.Length; i++)
            {
                v = (v << 7) | (uint)(b[i] & 0x7F);
                if ((b[i] & 0x80) == 0) { parts.Add(v); v = 0; }
            }
            return string.Join(".", parts);
        }

        public class Reader
        {
            private readonly byte[] _b;
            private int _p;
            public Reader(byte[] b) { _b = b; }
            public bool End { get { return _p >= _b.Length; } }
            public byte[] Read(out byte tag)
            {
                tag = _b[_p++];
                int n = _b[_p++];
                if ((n & 0x80) != 0)
                {
                    int k = n & 0x7F; n = 0;
                    for (int i = 0; i < k; i++) n = (n << 8) | _b[_p++];
                }
                byte[] c = new byte[n];
                Array.Copy(_b, _p, c, 0, n);
                _p += n;
                return c;
            }
        }
    }
}

namespace Dart.Snmp.SimpleType
{
    public class Integer
    {
        public int Value;
        public Integer(int value) { Value = value; }
        public Integer(string value) { Value = Convert.ToInt32(value); }
        public override string ToString() { return Value.ToString(); }
    }

    public class OctetString
    {
        public string Value;
        public OctetString(string value) { Value = value; }
        public override string ToString() { return Value; }
    }

    public class ObjectIdentifier
    {
        public string Value;
        public ObjectIdentifier(string value) { Value = value.TrimStart('.'); }
        public override string ToString() { return Value; }
    }
}
