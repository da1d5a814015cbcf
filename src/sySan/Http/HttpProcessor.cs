/*
 * Serves one TCP connection for an HttpServer. process reads the request line and headers byte by
 * byte, then does one of three things: it calls the server's GET handler; for POST it reads
 * Content-Length body bytes and hands them to the POST handler as a StreamReader; for any other
 * method it writes a 404. Handlers reply through the public outputStream, using writeSuccess or
 * writeFailure for the status line. Any exception during parsing or handling still answers with
 * writeFailure, and then the output is flushed and the socket closed.
 */
using System;
using System.Collections;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace VELSATO.Application.Http
{
    /// <summary>
    /// Handles one HTTP connection: reads the request line and headers, hands GET and POST to the
    /// server and closes the connection.
    /// </summary>
    public class HttpProcessor
    {
        private const int MAX_POST_SIZE = 10 * 1024 * 1024;

        private TcpClient _Socket;
        private HttpServer _Srv;
        private Stream _InputStream;

        public StreamWriter outputStream;
        public String http_method;
        public String http_url;
        public String http_protocol_versionstring;
        public Hashtable httpHeaders = new Hashtable();

        public HttpProcessor(TcpClient s, HttpServer srv)
        {
            _Socket = s;
            _Srv = srv;
        }

        /// <summary>
        /// Drops every CR and casts each byte straight to a char. At end of stream it returns what
        /// it has gathered, so a closed connection yields "" and ends the header loop.
        /// </summary>
        private string ReadLine()
        {
            StringBuilder sb = new StringBuilder();
            int c;
            while ((c = _InputStream.ReadByte()) != -1)
            {
                if (c == '\n') break;
                if (c != '\r') sb.Append((char)c);
            }
            return sb.ToString();
        }

        public void process()
        {
            _InputStream = new BufferedStream(_Socket.GetStream());
            outputStream = new StreamWriter(new BufferedStream(_Socket.GetStream()));
            try
            {
                string[] tokens = ReadLine().Split(' ');
                // An empty or space-split request line gives another token count and is answered
                // with a 404 by the catch below.
                if (tokens.Length != 3) throw new Exception("invalid http request line");
                http_method = tokens[0].ToUpper();
                http_url = tokens[1];
                http_protocol_versionstring = tokens[2];

                string line;
                while ((line = ReadLine()) != "")
                {
                    int sep = line.IndexOf(':');
                    // Lines with no colon, or starting with one, are skipped. A repeated header
                    // keeps its last value.
                    if (sep > 0) httpHeaders[line.Substring(0, sep)] = line.Substring(sep + 1).Trim();
                }

                if (http_method == "GET")
                {
                    _Srv.handleGETRequest(this);
                }
                else if (http_method == "POST")
                {
                    int len = 0;
                    // The Hashtable keys keep the client's case, so the header is found by
                    // scanning. A missing header leaves an empty body, and a non-numeric value
                    // throws into the 404 path.
                    foreach (DictionaryEntry h in httpHeaders)
                        if (h.Key.ToString().ToUpper() == "CONTENT-LENGTH") len = Convert.ToInt32(h.Value);
                    if (len > MAX_POST_SIZE) throw new Exception("POST Content-Length too big");
                    byte[] body = new byte[len];
                    int read = 0, n;
                    while (read < len && (n = _InputStream.Read(body, read, len - read)) > 0) read += n;
                    _Srv.handlePOSTRequest(this, new StreamReader(new MemoryStream(body, 0, read)));
                }
                else
                {
                    writeFailure();
                }
            }
            catch (Exception)
            {
                try { writeFailure(); } catch { }
            }
            try { outputStream.Flush(); } catch { }
            _InputStream = null;
            outputStream = null;
            _Socket.Close();
        }

        public void writeSuccess(string content_type = "text/html")
        {
            outputStream.Write("HTTP/1.0 200 OK\r\n");
            outputStream.Write("Content-Type: " + content_type + "\r\n");
            outputStream.Write("Connection: close\r\n\r\n");
        }

        public void writeSuccessEnc(string content_type, string encoding)
        {
            writeSuccess(content_type + "; charset=" + encoding);
        }

        public void writeFailure()
        {
            outputStream.Write("HTTP/1.0 404 File not found\r\n");
            outputStream.Write("Connection: close\r\n\r\n");
        }
    }
}
