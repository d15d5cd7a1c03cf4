/*
 * These tests check the data conversion helpers. Packet is turned into bytes and JSON and back
 * again. JsonHelper reads lists wrapped in a JSON object, loads them from Resources, and saves
 * them to a file and to PlayerPrefs. PlayerInfomation.Fill merges a partial JSON object into an
 * existing instance.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class DataTests : EngineTest
{
    [Fact]
    public void PacketConvertsBothWaysWithEnumsAsNumbers()
    {
        var packet = new Packet { Id = "7", TargetType = NetworTarget.Client, RequestType = MessageRequest.Join, Message = "hi" };

        byte[] bytes = Packet.ByteConverter(packet);
        Packet back = Packet.ObjectConverter<Packet>(bytes);

        // Enum fields are written as numbers, not names. Packet and PacketHelper must also produce
        // identical JSON for the same packet.
        Assert.Contains("\"RequestType\":3", Packet.JsonConverter(bytes));
        Assert.Equal(PacketHelper.JsonConverter(PacketHelper.ByteConverter(packet)), Packet.JsonConverter(bytes));
        Assert.Equal(("7", NetworTarget.Client, MessageRequest.Join, "hi"), (back.Id, back.TargetType, back.RequestType, back.Message));
    }

    [Fact]
    public void JsonHelperReadsWrappedListsAndLoadsFromResources()
    {
        // ToList expects the array under an "m_Data" key, because JsonUtility cannot parse a bare
        // top-level array.
        var list = JsonHelper.ToList<PlayerInfomation>("{\"m_Data\":[{\"nickName\":\"Ann\",\"gold\":5}]}");
        // A resource named "players" must hold Alice and then Bob. A missing resource gives null,
        // not an empty list.
        var loaded = JsonHelper.Load<PlayerInfomation>("players");

        Assert.Equal("Ann", Assert.Single(list).nickName);
        Assert.Equal(new[] { "Alice", "Bob" }, loaded.ConvertAll(p => p.nickName));
        Assert.Equal(1200L, loaded[1].gold);
        Assert.Null(JsonHelper.Load<PlayerInfomation>("missing"));
    }

    [Fact]
    public void JsonHelperSavesToAFileAndToPrefs()
    {
        var wrapper = new JsonWrapper<PlayerInfomation>();
        wrapper.Add(new PlayerInfomation { nickName = "Ann", gold = 42 });
        // The list is written through a JsonWrapper, so the saved text has the same wrapped shape
        // that ToArray and Wrapper read back.
        string json = JsonHelper.ToJson(wrapper);
        string file = Path.GetTempFileName();

        JsonHelper.SaveToFile(json, file);
        JsonHelper.SaveToPrefs(json, "players");

        Assert.Equal(42L, JsonHelper.ToArray<PlayerInfomation>(File.ReadAllText(file))[0].gold);
        // Wrapper returns the wrapper object itself, so the list is reached through Data.
        Assert.Equal("Ann", JsonHelper.Wrapper<PlayerInfomation>(PlayerPrefs.GetString("players")).Data[0].nickName);
        File.Delete(file);
    }

    [Fact]
    public void PlayerInfomationFillOverwritesOnlyTheGivenFields()
    {
        var info = new PlayerInfomation { userName = "ann001", gold = 1 };

        // Fill changes only the keys present in the JSON, so userName keeps "ann001" while gold,
        // nickName and gender are replaced.
        info.Fill("{\"gold\":9000,\"nickName\":\"Ann\",\"gender\":true}");

        Assert.Equal(("ann001", 9000L, "Ann", true), (info.userName, info.gold, info.nickName, info.gender));
    }
}
