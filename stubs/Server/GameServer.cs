// Stand-in for the game server, which is not here and is not rebuilt: a plain server that speaks
// what the client expects (shared/PROTOCOL.md): the HTTP API with accounts in memory, and TCP
// through the project's own Listener, one Player record per connection, framed and numbered as
// Command expects, with one table (Table.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServerStub
{
    public class Account
    {
        public PlayerInfomation Info;
        public string Password;
    }

    /// <summary>One client socket: frames out numbered 1, 2, 3, ..., frames in handed on whole.</summary>
    public class Connection
    {
        private readonly Socket _socket;
        private readonly List<string> _sent = new List<string>();

        public Connection(Socket socket, Player player)
        {
            _socket = socket;
            Player = player;
        }

        public Player Player { get; }

        public void Send(string payload)
        {
            lock (_sent)
            {
                _sent.Add(payload);
                Write((_sent.Count) + ":" + payload);
            }
        }

        /// <summary>The client lost frames from this number on: they go again, with their numbers.</summary>
        public void Resend(int from)
        {
            lock (_sent)
                for (int i = Math.Max(from, 1); i <= _sent.Count; i++) Write(i + ":" + _sent[i - 1]);
        }

        private void Write(string frame)
        {
            byte[] body = Encoding.UTF8.GetBytes(frame);
            try { _socket.Send(BitConverter.GetBytes(body.Length).Concat(body).ToArray()); }
            catch (Exception) { }
        }

        public void Receive(Action<string> onPayload)
        {
            var buffer = new byte[8192];
            var pending = new List<byte>();
            try
            {
                int read;
                while ((read = _socket.Receive(buffer)) > 0)
                {
                    pending.AddRange(buffer.Take(read));
                    while (pending.Count >= 4)
                    {
                        int length = BitConverter.ToInt32(pending.ToArray(), 0);
                        if (pending.Count < 4 + length) break;
                        string frame = Encoding.UTF8.GetString(pending.Skip(4).Take(length).ToArray());
                        pending.RemoveRange(0, 4 + length);
                        int colon = frame.IndexOf(':');
                        onPayload(colon >= 0 ? frame.Substring(colon + 1) : frame);
                    }
                }
            }
            catch (Exception) { }
        }

        public void Close()
        {
            try { _socket.Close(); }
            catch (Exception) { }
        }
    }

    public class GameServer : IDisposable
    {
        public const long StartGold = 20000;
        public static readonly long[] SpinPrizes = { 100, 200, 500, 1000, 2000, 5000, 100, 200, 500, 1000, 2000, 10000 };

        /// <summary>The HTTPS certificate for 127.0.0.1, made once a process; each start writes its public part to CertificateFile.</summary>
        public static readonly X509Certificate2 Certificate = MakeCertificate();

        private readonly object _lock = new object();
        private readonly List<Account> _accounts = new List<Account>();
        private readonly Dictionary<string, Connection> _connections = new Dictionary<string, Connection>();
        private readonly System.Random _random = new System.Random();
        private Listener _listener;
        private WebApplication _web;
        private Thread _ticker;
        private volatile bool _stopped;
        private int _players;

        public GameServer(int httpPort, int tcpPort)
        {
            HttpPort = httpPort;
            TcpPort = tcpPort;
            Table = new Table(this);
        }

        public int HttpPort { get; }
        public int TcpPort { get; }
        public Table Table { get; }

        public void Start()
        {
            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
            builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, HttpPort, listen => listen.UseHttps(Certificate)));
            File.WriteAllBytes(CertificateFile(HttpPort), Certificate.Export(X509ContentType.Cert));
            builder.Logging.ClearProviders();
            _web = builder.Build();
            MapApi(_web);
            _web.StartAsync().Wait();

            _listener = new Listener(TcpPort, "127.0.0.1");
            _listener.SocketAccepted += OnSocketAccepted;
            _listener.Start();

            _ticker = new Thread(() =>
            {
                while (!_stopped)
                {
                    Thread.Sleep(50);
                    lock (_lock) Table.Tick();
                }
            }) { IsBackground = true };
            _ticker.Start();
            Console.WriteLine("server: https on 127.0.0.1:" + HttpPort + " (certificate " + CertificateFile(HttpPort) + "), tcp on 127.0.0.1:" + TcpPort);
        }

        /// <summary>Where the certificate of the server on this port is, for the game to trust.</summary>
        public static string CertificateFile(int httpPort) { return Path.Combine(Path.GetTempPath(), "holdem-server-" + httpPort + ".cer"); }

        private static X509Certificate2 MakeCertificate()
        {
            using (RSA key = RSA.Create(2048))
            {
                var request = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                var names = new SubjectAlternativeNameBuilder();
                names.AddIpAddress(IPAddress.Loopback);
                request.CertificateExtensions.Add(names.Build());
                using (X509Certificate2 made = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1)))
                    return X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pfx), null);
            }
        }

        /// <summary>Serves until the process is asked to stop (Ctrl+C, SIGTERM).</summary>
        public void Run()
        {
            Start();
            _web.WaitForShutdownAsync().Wait();
            Dispose();
        }

        public void Dispose()
        {
            if (_stopped) return;
            _stopped = true;
            _listener?.Stop();
            lock (_lock)
                foreach (Connection c in _connections.Values) c.Close();
            _web?.StopAsync().Wait();
            File.Delete(CertificateFile(HttpPort));
        }

        // ---- accounts and HTTP ----

        public Account FindByGuid(string guid) { lock (_lock) return _accounts.Find(a => a.Info.userGuid == guid); }
        private Account FindByName(string name) { return _accounts.Find(a => a.Info.userName == name); }

        private Account Create(string userName, string password, string nickName)
        {
            var info = new PlayerInfomation
            {
                userName = userName, nickName = nickName, userGuid = Guid.NewGuid().ToString("N"), gold = StartGold, food = 100,
                level = 1, rank = "Rookie", bestHand = string.Empty, Job = "Player", playSince = DateTime.Now.ToString("dd/MM/yyyy"), isOnline = true
            };
            var account = new Account { Info = info, Password = password };
            _accounts.Add(account);
            return account;
        }

        private static string Reply(PlayerInfomation info)
        {
            info.coin = info.gold;
            return UnityEngine.JsonUtility.ToJson(info);
        }
        private static string Error(int code, string message) { return Reply(new PlayerInfomation { errorCode = code, statusErrorCode = message }); }

        private void MapApi(WebApplication app)
        {
            Post(app, "/login", f =>
            {
                Account a = FindByName(f["userName"]);
                if (a == null) return Error(2, "The user name does not exist");
                if (a.Password != f["passwordMD5"]) return Error(1, "Wrong password");
                return Reply(a.Info);
            });
            Post(app, "/register", f =>
            {
                if (string.IsNullOrEmpty(f["userName"])) return Error(4, "The user name is empty");
                if (FindByName(f["userName"]) != null) return Error(3, "The user name is already taken");
                if (f["passwordMD5"] != f["passwordMD5Check"]) return Error(5, "The passwords do not match");
                return Reply(Create(f["userName"], f["passwordMD5"], f["nickName"]).Info);
            });
            Post(app, "/updateinfo", f =>
            {
                Account a = FindByGuid(f["userGuidID"]);
                if (a == null) return Error(2, "The user does not exist");
                a.Info.nickName = f["nickName"];
                a.Info.gender = f["gender"] == "True";
                return Reply(a.Info);
            });
            Post(app, "/loginfb", f => Reply(Social("fb:" + f["_id"], f["_id"]).Info));
            Post(app, "/loginguest", f => Reply(Social("guest:" + f["_id"], string.Empty).Info));
            Post(app, "/leaderboard", f =>
            {
                var top = _accounts.OrderByDescending(a => a.Info.gold).Take(10).Select((a, i) =>
                    "{\"Rank\":" + (i + 1) + ",\"NickName\":" + Json(a.Info.nickName) + ",\"Gold\":" + a.Info.gold +
                    ",\"IsOnline\":" + (a.Info.isOnline ? "true" : "false") + ",\"Gender\":" + (a.Info.gender ? "true" : "false") + ",\"AvartaID\":" + a.Info.avatarID + "}");
                return "[" + string.Join(",", top) + "]";
            });
            Post(app, "/ranking", f =>
            {
                List<Account> order = _accounts.OrderByDescending(a => a.Info.gold).ToList();
                Account me = FindByName(f["userName"]);
                if (me == null) return "{\"Rank\":0,\"NickName\":\"\",\"Gold\":0}";
                return "{\"Rank\":" + (order.IndexOf(me) + 1) + ",\"NickName\":" + Json(me.Info.nickName) + ",\"Gold\":" + me.Info.gold + "}";
            });
            app.MapGet("/{**any}", () => "OK");
        }

        private Account Social(string userName, string nickName)
        {
            return FindByName(userName) ?? Create(userName, string.Empty, nickName);
        }

        private static string Json(string text) { return System.Text.Json.JsonSerializer.Serialize(text ?? string.Empty); }

        private void Post(WebApplication app, string path, Func<Form, string> handler)
        {
            app.MapPost(path, async (HttpContext context) =>
            {
                var form = new Dictionary<string, string>();
                if (context.Request.HasFormContentType)
                    foreach (var pair in await context.Request.ReadFormAsync()) form[pair.Key] = pair.Value.ToString();
                string reply;
                lock (_lock)
                {
                    reply = handler(new Form(form));
                }
                return Results.Text(reply, "application/json");
            });
        }

        /// <summary>A posted form whose missing fields read as empty.</summary>
        private class Form
        {
            private readonly Dictionary<string, string> _fields;
            public Form(Dictionary<string, string> fields) { _fields = fields; }
            public string this[string key] { get { return _fields.TryGetValue(key, out string v) ? v : string.Empty; } }
        }

        // ---- TCP ----

        private void OnSocketAccepted(Socket socket)
        {
            Player player;
            Connection connection;
            lock (_lock)
            {
                player = new Player(++_players);
                player.UserIp = socket.RemoteEndPoint.ToString();
                player.onSendPlayerMessage = SendToClient;
                connection = new Connection(socket, player);
                _connections[player.UserIp] = connection;
            }
            new Thread(() =>
            {
                connection.Receive(payload => OnPayload(connection, payload));
                lock (_lock)
                {
                    _connections.Remove(player.UserIp);
                    Table.Leave(player, false);
                }
            }) { IsBackground = true }.Start();
        }

        private void SendToClient(string clientIp, string message)
        {
            Connection c;
            lock (_lock) _connections.TryGetValue(clientIp ?? string.Empty, out c);
            c?.Send(message);
        }

        private void OnPayload(Connection connection, string payload)
        {
            if (payload.StartsWith("P")) return;
            if (payload.StartsWith("H"))
            {
                int.TryParse(payload.Substring(1), out int from);
                connection.Resend(from);
                return;
            }
            lock (_lock) Handle(connection.Player, payload.Split('|'));
        }

        private void Handle(Player player, string[] msg)
        {
            Account account = FindByGuid(player.UserGuid);
            switch (msg[0])
            {
                case "LOGIN":
                    account = FindByGuid(Field(msg, 1));
                    if (account == null) return;
                    player.UserGuid = account.Info.userGuid;
                    player.UserName = account.Info.userName;
                    player.UserNickName = account.Info.nickName;
                    player.UserAvaterId = account.Info.avatarID.ToString();
                    break;
                case "LOGOUT":
                    Table.Leave(player, false);
                    player.UserGuid = null;
                    break;
                case EventNetwork.JOIN_TABLE:
                    if (account != null) player.UserNickName = account.Info.nickName;
                    Table.Join(player, account, Number(msg, 2));
                    break;
                case EventNetwork.MINE_LEAVE:
                    Table.Leave(player, true);
                    break;
                case EventNetwork.CALL:
                    Table.Act(player, (DoWhat)(int)Number(msg, 1), Number(msg, 2));
                    break;
                case EventNetwork.RBET:
                    Table.Rebuy(player, account, Number(msg, 1));
                    break;
                case EventNetwork.SENDCHAT:
                    Table.Broadcast(EventNetwork.RECEIVECHAT + "|" + player.UserNickName + "|" + Field(msg, 1));
                    break;
                case EventNetwork.EMOTION:
                    if (player.TableIndex > 0) Table.Broadcast(EventNetwork.SEMOTION + "|" + player.UserStation + "|" + Field(msg, 1));
                    break;
                case EventNetwork.BALANCEPLUS:
                    Account target = _accounts.Find(a => a.Info.userGuid == Field(msg, 2) && a.Info.userName == Field(msg, 1));
                    if (target == null)
                    {
                        player.SendString(EventNetwork.SBALANCEPLUS + "|1|Unknown user|0");
                        return;
                    }
                    target.Info.gold += (long)Number(msg, 3);
                    player.SendString(EventNetwork.SBALANCEPLUS + "|0|OK|" + target.Info.gold);
                    break;
                case EventNetwork.LUCKYSPIN:
                    if (account == null) return;
                    int cell = _random.Next(1, 13);
                    account.Info.gold += SpinPrizes[cell - 1];
                    player.SendString(EventNetwork.SSPINWIN + "|" + cell + "|" + SpinPrizes[cell - 1] + "|" + account.Info.gold);
                    break;
            }
        }

        private static string Field(string[] msg, int index) { return index < msg.Length ? msg[index] : string.Empty; }

        private static float Number(string[] msg, int index)
        {
            float.TryParse(Field(msg, index), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float value);
            return value;
        }
    }
}
