using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GameServerStub;
using UnityEngine;
using Xunit;

public class ServerTests : EngineTest
{
    internal static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    internal static GameServer StartServer()
    {
        var server = new GameServer(FreePort(), FreePort());
        server.Table.DealPause = 1f;
        server.Table.RobotPause = 0.1f;
        server.Table.JoinPause = 0.2f;
        server.Table.HandPause = 30f;
        server.Start();
        Engine.HttpProxy = "http://127.0.0.1:" + server.HttpPort;
        using (var warm = new HttpClient()) warm.GetAsync(Engine.HttpProxy).Wait();
        return server;
    }

    private static void WriteFrame(Socket socket, string frame)
    {
        byte[] body = Encoding.UTF8.GetBytes(frame);
        socket.Send(BitConverter.GetBytes(body.Length).Concat(body).ToArray());
    }

    private static string ReadFrame(Socket socket)
    {
        socket.ReceiveTimeout = 5000;
        var head = new byte[4];
        for (int got = 0; got < 4;) got += socket.Receive(head, got, 4 - got, SocketFlags.None);
        var body = new byte[BitConverter.ToInt32(head, 0)];
        for (int got = 0; got < body.Length;) got += socket.Receive(body, got, body.Length - got, SocketFlags.None);
        return Encoding.UTF8.GetString(body);
    }

    private static bool WaitFor(Func<bool> condition)
    {
        for (int i = 0; i < 100 && !condition(); i++) Thread.Sleep(50);
        return condition();
    }

    [Fact]
    public void CommandPassesNumberedFramesOnAsksForAGapAndAnswersPings()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var received = new ConcurrentQueue<string>();
        var cmd = new Command();
        cmd.Init("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
        cmd.onReceiveData += fields => received.Enqueue(string.Join("|", fields));
        cmd.ConnectToCommServer();
        Socket server = listener.AcceptSocket();

        WriteFrame(server, "1:SCHAT|ann|hello");
        Assert.True(WaitFor(() => received.Count == 1));
        WriteFrame(server, "3:SCHAT|ann|lost");
        Assert.EndsWith(":0:H2", ReadFrame(server));
        WriteFrame(server, "2:P77|x");
        Assert.EndsWith(":PP77", ReadFrame(server));

        Assert.Equal(new[] { "SCHAT|ann|hello" }, received);
        cmd.Close();
        listener.Stop();
    }

    [Fact]
    public void ListenerAndPlayerCarryAMessageAndItsReply()
    {
        int port = FreePort();
        var listener = new Listener(port, "127.0.0.1");
        listener.SocketAccepted += socket =>
        {
            var player = new Player(1) { UserIp = socket.RemoteEndPoint.ToString() };
            var connection = new Connection(socket, player);
            player.onSendPlayerMessage = (ip, text) => { if (ip == player.UserIp) connection.Send(text); };
            new Thread(() => connection.Receive(payload => player.SendString("SCHAT|server|" + payload.Replace('|', ' ')))).Start();
        };
        listener.Start();
        var received = new ConcurrentQueue<string>();
        var cmd = new Command();
        cmd.Init("127.0.0.1", port);
        cmd.onReceiveData += fields => received.Enqueue(string.Join("|", fields));
        cmd.OnConnected += ok => { if (ok) cmd.SendString("CHAT|hi"); };
        cmd.ConnectToCommServer();

        Assert.True(WaitFor(() => received.Count == 1));
        Assert.Equal("SCHAT|server|CHAT hi", received.Single());
        cmd.Close();
        listener.Stop();
    }

    [Fact]
    public void GetPlayerWinnerPicksTheBestHandWhateverItsPlace()
    {
        var hands = new List<ListCard>
        {
            new ListCard { cards = RulesTests.Cards("Ah Ad 9c 7s 3h") },
            new ListCard { cards = RulesTests.Cards("2h 9h Jh 4h Kh") },
            new ListCard { cards = RulesTests.Cards("Kc Qd 9c 7s 3h") },
        };
        Assert.Equal(1, AlgorithmPlayerRanking.GetPlayerWinner(hands));
        hands.Reverse();
        Assert.Equal(1, AlgorithmPlayerRanking.GetPlayerWinner(hands));
        hands.RemoveAt(1);
        Assert.Equal(1, AlgorithmPlayerRanking.GetPlayerWinner(hands));
    }

    internal static (string guid, string name) Register(GameServer server, string name, string nickName = "")
    {
        using (var http = new HttpClient())
        {
            string url = "http://127.0.0.1:" + server.HttpPort;
            var form = new Dictionary<string, string> { ["userName"] = name, ["passwordMD5"] = "secret1", ["passwordMD5Check"] = "secret1", ["nickName"] = nickName };
            http.PostAsync(url + "/register", new FormUrlEncodedContent(form)).Result.EnsureSuccessStatusCode();
            string login = http.PostAsync(url + "/login", new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
            return (JsonUtility.FromJson<PlayerInfomation>(login).userGuid, name);
        }
    }

    private NetworkController Client(GameServer server)
    {
        var config = ScriptableObject.CreateInstance<ServerConfig>();
        Engine.Set(config, "m_Port", server.TcpPort);
        var errors = ScriptableObject.CreateInstance<ErrorInfoData>();
        var error = new ErrorInfo();
        Engine.Set(error, "_id", 1);
        Engine.Set(error, "_message", "Buy-in out of range");
        Engine.Set(errors, "_errors", new[] { error });
        var network = Make<NetworkController>(("_config", config), ("_errorData", errors));
        Assert.True(Engine.RunUntil(() => network.IsConnected, 5));
        return network;
    }

    [Fact]
    public void NetworkControllerJoinsTheTableOrReportsTheRefusal()
    {
        using (GameServer server = StartServer())
        {
            var account = Register(server, "alice01", "Alice");
            NetworkController network = Client(server);
            JoinTableData joined = null;
            string refused = null;
            network.OnJoinedRoom += data => joined = data;
            network.OnJoinRoomFailed += (code, message) => refused = code + " " + message;

            network.Send("LOGIN|" + account.guid);
            network.Send("j|1|500");
            Assert.True(Engine.RunUntil(() => refused != null, 5));
            network.Send("j|1|2000");
            Assert.True(Engine.RunUntil(() => joined != null, 5));

            Assert.Equal("1 Buy-in out of range", refused);
            Assert.Equal((1, 2000f, "Alice"), (joined.mine.num_seat, joined.mine.user_buy_money, joined.mine.user_nick_name));
            Assert.Equal(18000L, server.FindByGuid(account.guid).Info.gold);
        }
    }

    [Fact]
    public void AClientAloneAtTheTablePlaysAHandAgainstTheRobot()
    {
        using (GameServer server = StartServer())
        {
            var account = Register(server, "alice01", "Alice");
            NetworkController network = Client(server);
            var log = new List<string>();
            ShoverData result = null;
            int mine = 0;
            Action<int, DoWhatAction[]> play = (seat, actions) =>
            {
                if (seat != mine) return;
                DoWhatAction pick = actions.FirstOrDefault(a => a.doWhat == DoWhat.Check) ?? actions.First(a => a.doWhat == DoWhat.Call);
                network.Send("CALL|" + (int)pick.doWhat + "|" + pick.money);
            };
            network.OnJoinedRoom += data => mine = data.mine.num_seat;
            network.OnPlayerJoinedRoom += data => log.Add("joined " + data.user_nick_name);
            network.OnSHCard += data => log.Add("cards " + data.mineCard.Length);
            network.OnSHStar += data => play(data.seatCurrent, data.Action);
            network.OnSHDowt += data => play(data.seat, data.CallAction);
            network.OnSHAllc += data => log.Add("board " + data.Cards.Length);
            network.OnShover += data => result = data;

            network.Send("LOGIN|" + account.guid);
            network.Send("j|1|2000");
            Assert.True(Engine.RunUntil(() => result != null, 20));

            Assert.Equal(new[] { "joined Robot", "cards 2", "board 3", "board 1", "board 1" }, log);
            Assert.Equal(2, result.Result.Length);
            Assert.Equal(4000f, result.Result.Sum(r => r.user_buy_money));
            Assert.All(result.Result, r => Assert.Equal(2, r.cards.Length));
        }
    }
}
