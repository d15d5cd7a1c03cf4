/*
 * Accepts incoming IPv4 TCP connections on a given address and port and hands each accepted socket
 * to SocketAccepted. Accepting is asynchronous: each completion immediately arms the next accept,
 * so accepting continues until Stop closes the socket.
 */
using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

    public class Listener
    {
        public delegate void SocketAcceptedHandler(Socket socket);
        public event SocketAcceptedHandler SocketAccepted;

        Socket s;

        public bool Listening { get; private set; }

        public int Port { get; private set; }
        public string Address { get; set; }

        public Listener(int port, string address)
        {
            this.Port = port;
            this.Address = address;

            // IPv4 only, so Address must be an IPv4 literal.
            s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        }

        public void Start()
        {
            if (this.Listening)
                return;

            IPAddress ipAddress = IPAddress.Parse(Address);
            s.Bind(new IPEndPoint(ipAddress, Port));
            s.Listen(0);

            s.BeginAccept(new AsyncCallback(callback), null);

            // Set only after Bind and Listen succeed, so a failed Start can be retried.
            this.Listening = true;

            Debug.Log("Waiting for clients...");
        }

        public void Stop()
        {
            if (!this.Listening)
                return;

            s.Close();
            s.Dispose();
            // A closed socket cannot be bound again, so a fresh one is created to allow another
            // Start.
            s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            this.Listening = false;
        }

        void callback(IAsyncResult ar)
        {
            try
            {
                Socket s2 = s.EndAccept(ar);
                // Re-arms before raising the event, so a slow handler does not delay later
                // accepts; the handler runs on the thread that completed the accept, not the Unity
                // main thread.
                s.BeginAccept(new AsyncCallback(callback), null);

                if(SocketAccepted != null)
                {
                    SocketAccepted(s2);
                }
            }
            catch (Exception e)
            {
                // After Stop, the pending accept completes on the closed socket and EndAccept
                // throws, which lands here.
                Console.WriteLine(e.Message);
            }
        }

        public class SocketAcceptedEventHandler : EventArgs
        {
            private Action<Socket> socketAccepted;
            public Socket Accepted { get; private set; }

            public SocketAcceptedEventHandler(Socket s)
            {
                this.Accepted = s;
            }

            public SocketAcceptedEventHandler(Action<Socket> socketAccepted)
            {
                this.socketAccepted = socketAccepted;
            }
        }
    }
