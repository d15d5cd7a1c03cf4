using System.IO;
using GameServerStub;
using UnityEngine;
using Xunit;

/// <summary>The server stand-in and the start in this process, driven by typed commands.</summary>
public abstract class StartTest : EngineTest
{
    protected readonly GameServer Server = ServerTests.StartServer();
    private readonly StringWriter _out = new StringWriter();
    protected GameStart Game;

    protected StartTest()
    {
        Restart();
    }

    /// <summary>A new start of the game, with the same PlayerPrefs file.</summary>
    protected void Restart()
    {
        Engine.Reset();
        Game = new GameStart(Server.HttpPort, Server.TcpPort, _out);
    }

    /// <summary>Runs the commands and returns what they printed.</summary>
    protected string Run(params string[] commands)
    {
        _out.GetStringBuilder().Clear();
        foreach (string command in commands) Game.Execute(command);
        return _out.ToString();
    }

    protected string Screen() { return Run("screen"); }

    protected static T[] All<T>() { return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.SelectMany(Engine.Roots, r => r.GetComponentsInChildren<T>())); }

    /// <summary>Logs in as a new player with a nickname and waits for the Map.</summary>
    protected string LogInToMap(string name = "alice01", string nickName = "Alice")
    {
        ServerTests.Register(Server, name, nickName);
        return Run("wait 0.3", "type m_InputUserNameLogin " + name, "type m_InputPasswordLogin secret1", "call LoginManager.Login", "wait 1", "screen");
    }

    /// <summary>Lets the frames run until the screen shows the text.</summary>
    protected string WaitForScreen(string text, float seconds = 15)
    {
        string screen = Poll(s => s.Contains(text), seconds);
        if (!screen.Contains(text)) Assert.Fail("the screen never showed " + text + ":\n" + screen);
        return screen;
    }

    /// <summary>Lets the frames run until the screen meets the condition or the time runs out; the last screen.</summary>
    protected string Poll(System.Func<string, bool> done, float seconds)
    {
        string screen = Screen();
        for (float waited = 0; waited < seconds && !done(screen); waited += 0.2f) screen = Run("wait 0.2", "screen");
        return screen;
    }

    protected long ServerGold { get { return Server.FindByGuid(ApiManager.Instance.Player.userGuid).Info.gold; } }

    /// <summary>From the Map: the table, a buy-in of 2000, the robot sitting down.</summary>
    protected string JoinTable(string buyIn = "20")
    {
        Run("scene Main", "wait 0.5", "slide slider " + buyIn, "click _playButtom");
        return WaitForScreen("Player(Clone)/_nickName: Robot");
    }

    public override void Dispose()
    {
        Engine.Reset();
        Server.Dispose();
        base.Dispose();
    }
}
