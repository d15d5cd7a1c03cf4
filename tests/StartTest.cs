using System.IO;
using GameServerStub;
using UnityEngine;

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

    public override void Dispose()
    {
        Engine.Reset();
        Server.Dispose();
        base.Dispose();
    }
}
