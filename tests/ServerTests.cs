/*
 * These tests cover the network layer and the server-side helpers that the client tests use.
 * StartServer launches a GameServer on two free loopback ports and points the engine's HTTP
 * traffic at it. Register creates accounts over HTTPS so other test classes can seed users. The
 * frame helpers speak the length-prefixed framing directly over a socket, which lets a test act as
 * the server for Command. WaitFor polls shared queues filled on socket threads.
 */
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
        // Binding port 0 lets the operating system choose a free port, which is read back and then
        // released for the server to use.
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
        // The first request waits for a reply, so StartServer returns only once the HTTPS endpoint
        // is answering.
        Engine.HttpProxy = "https://127.0.0.1:" + server.HttpPort;
        using (HttpClient warm = Https()) warm.GetAsync(Engine.HttpProxy).Wait();
        return server;
    }

    /// <summary>A client of the server stand-in that trusts its certificate alone.</summary>
    private static HttpClient Https()
    {
        // The handler accepts a server certificate only when its thumbprint equals
        // GameServer.Certificate's.
        return new HttpClient(new HttpClientHandler { ServerCertificateCustomValidationCallback = (request, certificate, chain, errors) => certificate.Thumbprint == GameServer.Certificate.Thumbprint });
    }

    private static void WriteFrame(Socket socket, string frame)
    {
        byte[] body = Encoding.UTF8.GetBytes(frame);
        // A frame is a 4-byte length in BitConverter's machine byte order followed by the UTF-8
        // body. For example, "0:H2" is sent as the length 4 and then four bytes.
        socket.Send(BitConverter.GetBytes(body.Length).Concat(body).ToArray());
    }

    private static string ReadFrame(Socket socket)
    {
        socket.ReceiveTimeout = 5000;
        var head = new byte[4];
        // Receive can return fewer bytes than asked, so both loops keep reading until the header
        // and the body are complete. The 5 s timeout makes a frame that never arrives throw
        // instead of hanging the test.
        for (int got = 0; got < 4;) got += socket.Receive(head, got, 4 - got, SocketFlags.None);
        var body = new byte[BitConverter.ToInt32(head, 0)];
        for (int got = 0; got < body.Length;) got += socket.Receive(body, got, body.Length - got, SocketFlags.None);
        return Encoding.UTF8.GetString(body);
    }

    private static bool WaitFor(Func<bool> condition)
    {
        // Polls up to 100 times at 50 ms, about five seconds, and then checks the condition one
        // last time for the result.
        for (int i = 0; i < 100 && !condition(); i++) Thread.Sleep(50);
        return condition();
    }

    [Fact]
    public void CommandPassesNumberedFramesOnAsksForAGapAgainAfterItsTimeoutResendsAndAnswersPings()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var received = new ConcurrentQueue<string>();
        var cmd = new Command();
        cmd.Init("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
        cmd.onReceiveData += fields => received.Enqueue(string.Join("|", fields));
        cmd.ConnectToCommServer();
        Socket server = listener.AcceptSocket();

        // Incoming frames are numbered "n:payload". Frame 1 is delivered. Frame 3 skips 2, so the
        // client replies "0:H2" to ask for frame 2, and after a wait longer than its timeout,
        // frame 4 makes it ask again.
        WriteFrame(server, "1:SCHAT|ann|hello");
        Assert.True(WaitFor(() => received.Count == 1));
        WriteFrame(server, "3:SCHAT|ann|lost");
        Assert.Equal("0:H2", ReadFrame(server));
        Thread.Sleep(3500);
        WriteFrame(server, "4:SCHAT|ann|lost");
        Assert.Equal("0:H2", ReadFrame(server));
        // Frame 2 is a ping, which the client answers with its own numbered frame 1 instead of
        // passing it to onReceiveData.
        WriteFrame(server, "2:P77|x");
        Assert.Equal("1:P77", ReadFrame(server));
        cmd.SendString("CHAT|hi");
        Assert.Equal("2:CHAT|hi", ReadFrame(server));
        // "0:H2" from the server asks for the client's frame 2, so the chat frame is sent again
        // unchanged.
        WriteFrame(server, "0:H2");
        Assert.Equal("2:CHAT|hi", ReadFrame(server));

        // Frames 3 and 4 arrived out of order and were dropped rather than held, so only the first
        // chat was delivered.
        Assert.Equal(new[] { "SCHAT|ann|hello" }, received);
        cmd.Close();
        listener.Stop();
    }

    [Fact]
    public void ListenerAndPlayerCarryAMessageAndItsReply()
    {
        int port = FreePort();
        var listener = new Listener(port, "127.0.0.1");
        // For each accepted socket, a Player and a Connection are paired. The player's send
        // callback writes only when the address matches its own, and a separate thread echoes each
        // payload back as a chat with '|' replaced by spaces.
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
        // The chat is sent only once OnConnected reports success, so the reply below is
        // "SCHAT|server|CHAT hi".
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
        // The flush at index 1 beats the pair and the high card.
        Assert.Equal(1, AlgorithmPlayerRanking.GetPlayerWinner(hands));
        hands.Reverse();
        // Reversing the list gives high card, flush, pair, and the flush is still at index 1.
        Assert.Equal(1, AlgorithmPlayerRanking.GetPlayerWinner(hands));
        hands.RemoveAt(1);
        // Removing index 1 drops the flush, which leaves high card then pair, so the pair at index
        // 1 now wins.
        Assert.Equal(1, AlgorithmPlayerRanking.GetPlayerWinner(hands));
    }

    internal static (string guid, string name) Register(GameServer server, string name, string nickName = "")
    {
        using (HttpClient http = Https())
        {
            string url = "https://127.0.0.1:" + server.HttpPort;
            // Both password fields carry the same plain value, and the guid is read from the JSON
            // reply with JsonUtility.
            var form = new Dictionary<string, string> { ["userName"] = name, ["passwordMD5"] = "secret1", ["passwordMD5Check"] = "secret1", ["nickName"] = nickName };
            string reply = http.PostAsync(url + "/register", new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
            return (JsonUtility.FromJson<PlayerInfomation>(reply).userGuid, name);
        }
    }
}
