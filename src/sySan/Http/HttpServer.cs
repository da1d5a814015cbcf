/*
 * Accepts TCP connections on a port and hands each one to an HttpProcessor on its own thread, and
 * subclasses supply the GET and POST handling that the processor calls back into.
 */
using System;
using System.Net.Sockets;
using System.IO;
using System.Threading;


namespace VELSATO.Application.Http
{
    public abstract class HttpServer
    {
        protected int port;
        TcpListener listener;
        bool is_active = true;

        public HttpServer(int port)
        {
            this.port = port;
        }

        /// <summary>
        /// Blocks the calling thread, polling for pending connections every 100 ms while is_active
        /// holds, so callers run it on a dedicated thread.
        /// </summary>
        public void listen()
        {
            listener = new TcpListener(port);
            listener.Start();
            
            while(is_active)
            {
                if(listener.Pending())
                {

                    TcpClient s = listener.AcceptTcpClient();
                    HttpProcessor processor  = new HttpProcessor(s, this);
                    // Each client gets its own thread, so a slow request does not hold up
                    // accepting the next connection.
                    Thread thread = new Thread(new ThreadStart(processor.process));
                    thread.Start();
                    Thread.Sleep(1);
                }
                else
                {
                    Thread.Sleep(100);
                }
            }
        }
        public abstract void handleGETRequest(HttpProcessor p);
        public abstract void handlePOSTRequest(HttpProcessor p, StreamReader inputData);
    }

    public class HttpEventArgs : EventArgs
    {

        public HttpEventArgs()
        {
        }
        public String Info;
        public String Action;
    }


}
