/*
 * These tests drive the login and registration screens through the StartTest script runner. Run
 * executes commands such as "wait seconds", "call Type.Method", "type field text", "click name"
 * and "screen". Screen returns the visible objects as "path: value" lines, and the assertions
 * search that text. Server is the local game server the client talks to. Restart starts the app
 * again with the saved state kept, which lets a test check automatic login.
 */
using UnityEngine;
using Xunit;

public class LoginTests : StartTest
{
    [Fact]
    public void RegisterWarnsOnMistakesThenPicksACharacterAndPlaysAsTheNewAccount()
    {
        // "bob" is three characters, below the six-to-fourteen range, so Register stops at the
        // length warning without contacting the server.
        Run("wait 0.3", "call LoginManager.SignUp", "type m_InputUsernameRegister bob", "call LoginManager.Register");
        Assert.Contains("m_WarningRegisterText: Username must be between 6 and 14 characters.", Screen());
        // The name now passes, but the two passwords differ, which gives the mismatch warning.
        Run("type m_InputUsernameRegister bobby01", "type m_InputPasswordRegister secret1", "type m_InputRePasswordRegister secret2", "call LoginManager.Register");
        Assert.Contains("m_WarningRegisterText: The passwords you entered do not match.", Screen());
        // taken01 is registered on the server first, so this warning comes from the server's
        // reply, which is why a wait follows Register.
        ServerTests.Register(Server, "taken01");
        Run("type m_InputUsernameRegister taken01", "type m_InputRePasswordRegister secret1", "call LoginManager.Register", "wait 0.5");
        Assert.Contains("m_WarningRegisterText: The user name is already taken", Screen());

        // With a free name and matching passwords, registration succeeds, hides the register panel
        // and opens the character picker.
        Run("type m_InputUsernameRegister bobby01", "call LoginManager.Register", "wait 0.5");

        string screen = Screen();
        Assert.Contains("m_PickCharacterPanel/m_InputNickName: [input]", screen);
        Assert.DoesNotContain("m_RegisterPanel", screen);

        Run("type m_InputNickName Bobby", "call LoginManager.PickCharacter", "wait 1");
        Assert.Contains("Map/UIManager/Hud/_textUserName: Bobby", Screen());
        // A lucky spin must move the coin count away from the starting $20,000, which shows that
        // the prize was credited to the new account.
        Run("call UIManager.Spin", "wait 0.1", "call SpinManager.Spin", "wait 2.6");
        Assert.DoesNotContain("Hud/_textCoin: $20,000", Screen());

        Restart();
        // After Restart, the new account reaches the map by itself within 1.5 s.
        Assert.Contains("Map/UIManager/Hud/_textUserName: Bobby", Run("wait 1.5", "screen"));
    }

    [Fact]
    public void LoginWithoutANicknamePicksACharacterThenOpensTheMap()
    {
        ServerTests.Register(Server, "carol01");
        // The wrong password is rejected by the server and reported in the notification text
        // rather than as a login warning.
        Run("wait 0.3", "type m_InputUserNameLogin carol01", "type m_InputPasswordLogin wrong01", "call LoginManager.Login", "wait 0.5");
        Assert.Contains("_textNotify: Wrong password", Screen());

        // "Ca" is shorter than the four-to-twelve nickname range, so PickCharacter shows its
        // warning.
        Run("type m_InputPasswordLogin secret1", "call LoginManager.Login", "wait 0.5", "type m_InputNickName Ca", "call LoginManager.PickCharacter");
        Assert.Contains("m_WarningPickCharacterText: Nick name must be between 4 and 12 characters.", Screen());
        // RadioButton.Female must set gender to true, and both the nickname and the gender must
        // reach the server's record.
        Run("type m_InputNickName Carol", "call RadioButton.Female", "call LoginManager.PickCharacter", "wait 1");

        Assert.Contains("Map/UIManager/Hud/_textUserName: Carol", Screen());
        Assert.Equal(("Carol", true), (Server.FindByGuid(ApiManager.Instance.Player.userGuid).Info.nickName, ApiManager.Instance.Player.gender));
    }

    [Fact]
    public void ShortFieldsShowTheLoginWarning()
    {
        // "al" fails the length check on the client, so no wait is needed before reading the
        // warning.
        Run("wait 0.3", "type m_InputUserNameLogin al", "call LoginManager.Login");
        Assert.Contains("m_WarningLoginText: Username must be between 6 and 14 characters.", Screen());
    }

    [Fact]
    public void AGoodLoginSendsLoginOverTcpAndTheNextStartLogsInByItself()
    {
        // LogInToMap signs in as Alice and returns the screen text.
        Assert.Contains("Map/UIManager/Hud/_textUserName: Alice", LogInToMap());

        Restart();
        Assert.Contains("Map/UIManager/Hud/_textUserName: Alice", Run("wait 1.5", "screen"));
    }

    [Fact]
    public void GuestLoginAsksForACharacterAndTheOtherButtonsAreHidden()
    {
        // The GameCenter and Google buttons are hidden on this platform, and clicking a hidden
        // object is reported as "not shown".
        string screen = Run("wait 0.3", "screen");
        Assert.DoesNotContain("_gcLoginButton", screen);
        Assert.DoesNotContain("_gpgsLoginButton", screen);
        Assert.Contains("not shown: _gcLoginButton", Run("click _gcLoginButton"));
        // Calling Login directly for those kinds still fills UserName with the engine's local user
        // id.
        foreach (TypeLogin kind in new[] { TypeLogin.GameCenter, TypeLogin.Google })
        {
            SocialManager.Instance.UserName = null;
            SocialManager.Instance.Login(kind);
            Assert.Equal(Engine.LocalUserId, SocialManager.Instance.UserName);
        }

        Run("click _guestLoginButton", "wait 1", "type m_InputNickName Guesty", "call LoginManager.PickCharacter", "wait 1");

        Assert.Contains("Map/UIManager/Hud/_textUserName: Guesty", Screen());
        // A guest account's userName is "guest:" followed by the device id.
        Assert.Equal("guest:" + Engine.DeviceId, ApiManager.Instance.Player.userName);
    }

    [Fact]
    public void FacebookLoginOpensTheMapWithTheProfileAndPicture()
    {
        // This login uses the local user id as the nickname and loads a picture named from that id
        // as the avatar.
        Run("wait 0.3", "click _fbLoginButton", "wait 1");

        Assert.Contains("Map/UIManager/Hud/_textUserName: " + Engine.LocalUserId, Screen());
        Assert.Equal("picture-" + Engine.LocalUserId, ApiManager.Instance.Player.Avatar.name);
    }
}
