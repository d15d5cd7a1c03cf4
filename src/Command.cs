/*
 * Runs a sequenced, length-framed text protocol over a MyClient connection. Outgoing strings are
 * numbered, kept in a 50-entry history and sent as a 4-byte length followed by UTF-8 text.
 * Incoming bytes are reassembled into frames, split into a sequence and a payload, checked against
 * the next expected sequence, and dispatched through onReceiveData. A gap makes this side send an
 * H resend request, and an incoming H makes it resend from its history. Init must run before
 * ConnectToCommServer; after a disconnect a one-shot timer reconnects, and each successful connect
 * restarts numbering.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

    public class Command
    {
        public delegate void OnLogHandle(string logString);
        public delegate void OnErrorHandler(int level, string socketName, string message, Exception err);
        public delegate void OnWriteLog(string socketName, int level, string message);
        public delegate void OnErrorHandle(Exception error);
        public delegate void OnReceiveData(string[] rstr);
        public delegate void OnMessageCome(string data);
        public delegate void OnDealerMessage(string FirstString, string[] receiveArray);


        /// <summary>
        /// Receive buffer capacity in bytes; a chunk that would push the buffered total past it is
        /// dropped whole.
        /// </summary>
        private static int BufferSize = 10240000;
        byte[] ClientBuffer = new byte[BufferSize];
        private int ClientBufferLength;
        /// <summary>
        /// Parser state: whether the next four bytes are a length header, and the body length read
        /// from the last header.
        /// </summary>
        bool ClientIsHead = true;
        int ClientHeadLength;

        /// <summary>
        /// Last sequence number given to an outgoing message; the first message after a connect
        /// gets 1.
        /// </summary>
        private int _sequence;
        private System.Timers.Timer _getPackageTimer;
        /// <summary>
        /// True while a resend request is outstanding; it blocks further H requests until the gap
        /// is filled or the 3-second timer clears it.
        /// </summary>
        private bool _isGetPackage;
        private MyClient _myClient;
        /// <summary>
        /// Sequence number the next incoming message must carry to be accepted.
        /// </summary>
        private int _expectedSequence;
        /// <summary>
        /// Recently sent messages kept for resending; the list also serves as the lock that
        /// serialises sends.
        /// </summary>
        private List<Package> _sendList;
        private System.Timers.Timer _timer;
        public Action<bool> OnConnected;
        public OnDealerMessage onDealerMessage;
        public OnErrorHandler onErrorHandler;
        public OnLogHandle onLogHandle;
        public OnWriteLog onWriteLog;

        public OnReceiveData onReceiveData;

        private bool IsConnected;
        public void Close()
        {
            if (_myClient != null)
                _myClient.Close();
            if(_timer != null)
                _timer.Stop();
        }

        public void ConnectToCommServer()
        {
            // Connects at once by calling the reconnect handler directly; that handler uses _timer
            // and _myClient, so Init must have run first.
            OnTimerEvent(null, null);
        }

        private void ErrorHandler(int level, string ErrorMessage, Exception Error)
        {
        }

        public void Init(string commIp, int commPort)
        {
            try
            {
                _myClient = new MyClient(commIp, commPort);
                _myClient.onConnected += onConnectHandle;
                _myClient.onDisconnected += onDisconnectHandle;
                _myClient.onReceive += onReceiveMsgHandle;
                _myClient.onErrorHandler = ErrorHandler;
                // Both timers are one-shot (AutoReset false) and raise Elapsed on a thread-pool
                // thread, so reconnects and flag resets run off the Unity main thread.
                _timer = new System.Timers.Timer(1000.0);
                _timer.AutoReset = false;
                _timer.Elapsed += OnTimerEvent;
                _getPackageTimer = new System.Timers.Timer(3000.0);
                _getPackageTimer.AutoReset = false;
                _getPackageTimer.Elapsed += OnGetPackageTimerEvent;
                // Outgoing numbering starts at 0 so the first message is 1, matching the peer's
                // expected value of 1.
                _sequence = 0;
                _expectedSequence = 1;
                _sendList = new List<Package>();
                _isGetPackage = false;
            }
            catch (Exception)
            {
            }
        }

        private void NewComm()
        {
            _sequence = 0;
            _expectedSequence = 1;
            _sendList.Clear();
        }

        private void onConnectHandle(bool result)
        {
            this.IsConnected = result;
            if (OnConnected != null)
                OnConnected(result);
            if (result)
            {
                // Both sides restart numbering on every new connection, so history from the
                // previous connection can no longer be resent.
                NewComm();
            }
        }

        private void onDisconnectHandle()
        {
            if (onLogHandle != null)
                if (IsConnected)
                    onLogHandle("Disconnected");
            this.IsConnected = false;
            // Schedules a reconnect attempt one second later.
            _timer.Start();
        }

        private void OnGetPackageTimerEvent(object source, System.Timers.ElapsedEventArgs e)
        {
            _getPackageTimer.Stop();
            // Lets the next out-of-order message issue a fresh resend request.
            _isGetPackage = false;
        }

        private void OnTimerEvent(object source, System.Timers.ElapsedEventArgs e)
        {
            Debug.Log("OnTimerEvent");
            _timer.Stop();
            _myClient.Connect();
        }

        public void SendString(string sendStr)
        {
            SendString(sendStr, true);
        }

        private void ReceiveMessage(string Message)
        {          
            int sequence = 0;
            string Rstring = null;
            try
            {
                // A message with no colon, or with a colon at index 0, is ignored. A non-numeric
                // prefix makes int.Parse throw, which leaves Rstring null so the finally block
                // dispatches nothing. Example: "7:S|a" gives sequence 7 and payload "S|a".
                int colon = Message.IndexOf(":");
                if (colon <= 0)
                {
                    return;
                }
                sequence = int.Parse(Message.Substring(0, colon));
                Rstring = Message.Substring(colon + 1);
            }
            catch (Exception)
            {
                Debug.Log("Error");
            }
            finally
            {
                if (Rstring != null)
                {
                    ReceiveMessage(sequence, Rstring);
                }
            }
        }

        private void ReceiveMessage(int sequence, string Rstring)
        {
            try
            {
                // The first character selects the kind of message; an empty payload throws here
                // and is only logged by the catch.
                string type = Rstring.Substring(0, 1);
                // A resend request or a ping carries its number after its type letter; any other
                // message keeps its name in field 0.
                string[] fields = (type == "H" || type == "P" ? Rstring.Substring(1) : Rstring).Split('|');
                if (type == "H")
                {
                    lock (_sendList)
                    {
                        Debug.Log(fields[0]);
                        bool found = false;
                        // Resends only if the requested number is still in the 50-entry history.
                        for (int i = 0; i < _sendList.Count; i++)
                        {
                            if (_sendList[i].Sequence.ToString() == fields[0])
                            {
                                found = true;
                                break;
                            }
                        }
                        if (found)
                        {
                            for (int j = 0; j < _sendList.Count; j++)
                            {
                                // Resends the requested message and every later one still held,
                                // each with its original number and without adding it to the
                                // history again.
                                if (_sendList[j].Sequence >= int.Parse(fields[0]))
                                {
                                    SendString(_sendList[j].Sequence.ToString() + ":" + _sendList[j].SendStr, false);
                                    System.Threading.Thread.Sleep(1);

                                }
                            }
                        }
                        else
                        {
                            Debug.Log("找不到到客户端丢失的包序号，有待添加处理程序");
                        }
                    }
                }
                else
                {
                    Debug.Log("R>>>>> " + sequence + ":" + Rstring);
                    // Any sequence other than the expected one, earlier or later, is discarded
                    // rather than buffered, and the peer is asked to resend from the expected
                    // number. Example: expecting 5 and receiving 7 sends "0:H5".
                    if (sequence != _expectedSequence)
                    {
                        if (_isGetPackage)
                        {
                            return;
                        }
                        // Sent unnumbered, with sequence 0, so the request itself is neither
                        // stored nor counted.
                        SendString("0:H" + _expectedSequence, false);
                        _isGetPackage = true;
                        _getPackageTimer.Start();
                    }
                    else
                    {
                        // Only in-order messages advance the counter and reach Receive; the
                        // expected message also ends any pending resend wait.
                        _expectedSequence++;
                        if (_isGetPackage)
                        {
                            _isGetPackage = false;
                            _getPackageTimer.Stop();
                        }
                        Receive(type, fields);
                    }
                }
            }
            catch (Exception err)
            {
                Debug.Log(err);
            }
        }

        void Receive(string type, string[] fields)
        {
            switch (type)
            {
                case "P":
                    // A ping is answered with P and the same number. The reply goes through normal
                    // numbering, so it uses up a sequence slot.
                    SendString("P" + fields[0]);
                    break;

                // S and all other types reach onReceiveData with the same fields array.
                case "S":
                    if (onReceiveData != null)
                    {
                        onReceiveData(fields);
                    }
                    break;

                default:
                    if (onReceiveData != null)
                        onReceiveData(fields);
                    break;
            }

        }

        private int toInt(byte[] bts)
        {
            if (bts.Length < 4) return 0;
            // Assembles a little-endian 32-bit integer; for example, bytes 05 00 00 00 give 5.
            // Arrays shorter than four bytes yield 0.
            return bts[0] + (bts[1] << 8) + (bts[2] << 16) + (bts[3] << 24);
        }
        private void onReceiveMsgHandle(byte[] data)
        {
            try
            {
                if (ClientBufferLength + data.Length > BufferSize)
                {
                    onLogHandle("Buffer size exceeded");
                    return;
                }
                lock (this)
                {
                    // Appends the chunk, then extracts as many complete frames as are buffered; a
                    // partial frame stays at the front until more bytes arrive.
                    Buffer.BlockCopy(data, 0, ClientBuffer, ClientBufferLength, data.Length);
                    ClientBufferLength = ClientBufferLength + data.Length;
                    while (ClientBufferLength > 3)
                    {
                        if (ClientIsHead)
                        {
                            byte[] Head = new byte[4];
                            Buffer.BlockCopy(ClientBuffer, 0, Head, 0, 4);
                            // Consumes the 4-byte header and shifts the remainder to the front of
                            // the buffer.
                            ClientHeadLength = toInt(Head);
                            ClientBufferLength = ClientBufferLength - 4;
                            Buffer.BlockCopy(ClientBuffer, 4, ClientBuffer, 0, ClientBufferLength);
                            ClientIsHead = false;
                            // A zero or negative length cannot frame a body, so the header is
                            // dropped, parsing stops for this chunk, and the bytes that follow are
                            // treated as a new header next time.
                            if (ClientHeadLength <= 0)
                            {
                                if (onLogHandle != null)
                                    onLogHandle("ClientHead Length is Error" + ClientHeadLength.ToString());
                                ClientIsHead = true;
                                break;
                            }
                        }
                        // Body incomplete: keep the length and wait. ClientIsHead stays false, so
                        // the next pass goes straight to the body.
                        if (ClientHeadLength > ClientBufferLength) break;
                        // Example: header 5 followed by "1:S|a" yields one frame; any bytes beyond
                        // it are shifted to the front for the next iteration.
                        byte[] aData = new byte[ClientHeadLength];
                        Buffer.BlockCopy(ClientBuffer, 0, aData, 0, ClientHeadLength);
                        ClientBufferLength = ClientBufferLength - ClientHeadLength;
                        Buffer.BlockCopy(ClientBuffer, ClientHeadLength, ClientBuffer, 0, ClientBufferLength);
                        ClientIsHead = true;

                        // 收到数据处理
                        ReceiveMessage(System.Text.Encoding.UTF8.GetString(aData, 0, aData.Length).Trim());
                    }

                }
            }
            catch (Exception err)
            {
                if (onErrorHandler != null)
                {
                    onErrorHandler(1, "onReceiveMsgHandle", "Error", err);
                }
            }
        }

        private void SendString(string sendStr, bool TorF)
        {
            try
            {
                // 不显示心跳
                bool isP = false;
                if (sendStr.StartsWith("P"))
                    isP = true;

                lock (_sendList)
                {
                    // An empty string is neither numbered nor stored but is still sent as a bare
                    // zero-length header; a null string has already thrown at StartsWith and is
                    // reported through onErrorHandler.
                    if (sendStr != null && sendStr.Length > 0)
                    {
                        if (TorF)
                        {
                            _sequence++;
                            _sendList.Add(new Package
                            {
                                Sequence = _sequence,
                                SendStr = sendStr
                            });
                            // The history keeps the 50 most recent messages; older ones are
                            // dropped and can no longer be resent.
                            if (_sendList.Count > 50)
                            {
                                _sendList.RemoveAt(0);
                            }
                            // Example: with _sequence at 4, "S|a" is stored as 5 and sent as
                            // "5:S|a".
                            sendStr = _sequence.ToString() + ":" + sendStr;
                        }
                        if (!isP)
                            Debug.Log("S>>>>> " + sendStr);
                    }

                    byte[] bytes = Encoding.UTF8.GetBytes(sendStr);
                    // The header holds the UTF-8 byte count, not the character count, written in
                    // the platform's byte order by BitConverter; toInt on the receiving side reads
                    // it as little-endian.
                    byte[] sLength = System.BitConverter.GetBytes(bytes.Length);
                    byte[] allSendByte = new byte[sLength.Length + bytes.Length];
                    Buffer.BlockCopy(sLength, 0, allSendByte, 0, 4);
                    Buffer.BlockCopy(bytes, 0, allSendByte, 4, bytes.Length);
                    _myClient.SendData(allSendByte);
                }
            }
            catch (Exception err)
            {
                if (onErrorHandler != null)
                {
                    onErrorHandler(1, "Send request", "SendString Error", err);
                }
            }
        }
    }
