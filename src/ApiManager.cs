/*
 * Talks to the game's account server over HTTPS. Each endpoint URL is built from the configured
 * host plus a path for that endpoint, form data is posted with UnityWebRequest inside coroutines,
 * and outcomes are reported through public callback fields. Login, social-login, guest and
 * register calls parse the reply into a PlayerInfomation and store it in Player; the profile
 * update later reads the user's name and GUID from it, so one of those calls must succeed first.
 * Saved credentials, the login type and the auto-login flag persist in PlayerPrefs. Every public
 * coroutine except UpdateInfo returns an IEnumerator, so the caller must run it with
 * StartCoroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;


public class ApiManager : Singleton<ApiManager>
{
    /// <summary>
    /// PlayerPrefs keys; changing any of these strings orphans values already saved under the old
    /// key.
    /// </summary>
    protected const string KeyTypeLogin = "KeyTypeLogin";
    protected const string KeyAutoLogin = "KeyAutoLogin";

    protected const string UserNameKey = "UserNamKey";
    protected const string PassKey = "PassNormalKey";

    /// <summary>
    /// Supplies Address and Port. Every URL getter parses Address as an IP literal, so a host name
    /// here throws FormatException as soon as a URL is built.
    /// </summary>
    [SerializeField] protected ServerConfig host;

    /// <summary>
    /// Path suffixes appended straight after address:port with no separator, so each needs its own
    /// leading slash.
    /// </summary>
    [SerializeField] protected string login;
    [SerializeField] protected string register;
    [SerializeField] protected string _logout;
    [SerializeField] protected string _updateInfo;
    [SerializeField] protected string _loginfbUri;
    [SerializeField] protected string _loginGpgsUri;
    [SerializeField] protected string _loginGuestUri;

    #region Leader board

    /// <summary>
    /// Two leaderboard paths that LeaderBoard uses one after the other: the coin board first, then
    /// the ranking request that sends the user name.
    /// </summary>
    [Header("LeaderBoard")]
    [SerializeField] protected string leaderboardCoin;

    [SerializeField] protected string getRankingCoin;
    #endregion


    /// <summary>
    /// Replaced wholesale by every login and register reply, including replies whose errorCode
    /// reports failure; IUpdateInfo only patches nickName and gender.
    /// </summary>
    public PlayerInfomation Player { get; set; }

    /// <summary>
    /// Callbacks receive (success, text): the request error on transport failure, statusErrorCode
    /// on server failure, and the raw JSON body on login success. All login variants share
    /// loginResult.
    /// </summary>
    public System.Action<bool, string> loginResult;
    public System.Action<bool, string> registerResult;
    /// <summary>
    /// Leaderboard callback: (success, coin board text or error, ranking text or empty string).
    /// </summary>
    public System.Action<bool, string, string> leaderBoardResult;
    public System.Action<bool, string> OnUpdateInfoResult;

    #region Login - LogOut

    public string UseNameSave
    {
        get
        {
            return PlayerPrefs.GetString(UserNameKey);
        }
        set
        {
            PlayerPrefs.SetString(UserNameKey, value);
        }
    }

    public string UsePassWordSave
    {
        get
        {
            return PlayerPrefs.GetString(PassKey);
        }
        set
        {
            PlayerPrefs.SetString(PassKey, value);
        }
    }

    public TypeLogin UseTypeLoginSave
    {
        get
        {
            // An unset key reads as 0, so the default login type is the enum member whose value is
            // 0.
            return (TypeLogin)PlayerPrefs.GetInt(KeyTypeLogin);
        }
        set
        {
            PlayerPrefs.SetInt(KeyTypeLogin, (int)value);
        }
    }

    public bool UseAutoLogin
    {
        get
        {
            // A missing key reads as 0, so auto-login defaults to off; any positive stored value
            // counts as on.
            return PlayerPrefs.GetInt(KeyAutoLogin) > 0;
        }
        set
        {
            PlayerPrefs.SetInt(KeyAutoLogin, value ? 1 : 0);
        }
    }

    public string LoginService
    {
        get
        {
            var ip = IPAddress.Parse(host.Address);
            return "https://" + new IPEndPoint(ip, host.Port) + login;
        }
    }

    public string LogOutService
    {
        get
        {
            var ip = IPAddress.Parse(host.Address);
            return "https://" + new IPEndPoint(ip, host.Port) + _logout;
        }
    }

    public string RegisterService
    {
        get
        {
            var ip = IPAddress.Parse(host.Address);
            return "https://" + new IPEndPoint(ip, host.Port) + register;
        }
    }

    public string UpdateInfoURL
    {
        get
        {
            var ip = IPAddress.Parse(host.Address);
            return "https://" + new IPEndPoint(ip, host.Port) + _updateInfo;
        }
    }

    public string GetUrl(string api)
    {
        var ip = IPAddress.Parse(host.Address);
        // Same construction as the service properties, but with a path supplied by the caller.
        return "https://" + new IPEndPoint(ip, host.Port) + api;
    }

    public IEnumerator Login(string userName, string password)
    {
        // Field names must match what the server reads; the password string is sent unchanged
        // under passwordMD5.
        WWWForm form = new WWWForm();
        form.AddField("userName", userName);
        form.AddField("passwordMD5", password);

        using (UnityWebRequest w = UnityWebRequest.Post(LoginService, form))
        {
            // Suspends the coroutine until the request completes; the using block disposes the
            // request after whichever branch runs.
            yield return w.SendWebRequest();

            if (w.isNetworkError || w.isHttpError)
            {
                if (loginResult != null)
                {
                    loginResult(false, w.error);
                }
            }
            else
            {
                string data = w.downloadHandler.text;

                PlayerInfomation information = JsonUtility.FromJson<PlayerInfomation>(data);
                // Player is replaced before errorCode is checked, so a rejected login still
                // overwrites the previous player data.
                Player = information;
                if (information.errorCode != 0)
                {
                    if (loginResult != null)
                    {
                        loginResult(false, information.statusErrorCode);
                    }
                }
                else
                {
                    if (loginResult != null)
                    {
                        // On success the listener gets the full JSON rather than a message, so it
                        // can read fields beyond PlayerInfomation.
                        loginResult(true, data);
                    }
                }

            }
        }
    }

    public IEnumerator FbLogin(string userName, string accesstoken)
    {
        // Unlike Login, the social logins show the loading overlay and hide it as soon as the
        // response arrives, before any branch, so it closes on both success and failure.
        Loading.Instance.Show("Loading");

        WWWForm form = new WWWForm();
        form.AddField("_id", userName);
        form.AddField("_accessToken", accesstoken);

        using (UnityWebRequest w = UnityWebRequest.Post(GetUrl(_loginfbUri), form))
        {
            yield return w.SendWebRequest();

            Loading.Instance.Hide();

            if (w.isNetworkError || w.isHttpError)
            {
                if (loginResult != null)
                {
                    loginResult(false, w.error);
                }
            }
            else
            {
                string data = w.downloadHandler.text;

                PlayerInfomation information = JsonUtility.FromJson<PlayerInfomation>(data);
                // The avatar comes from SocialManager rather than from the server reply,
                // overriding whatever the JSON held.
                information.Avatar = SocialManager.Instance.Avatar;

                Player = information;
                if (information.errorCode != 0)
                {
                    if (loginResult != null)
                    {
                        loginResult(false, information.statusErrorCode);
                    }
                }
                else
                {
                    if (loginResult != null)
                    {
                        loginResult(true, data);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same flow as FbLogin, differing only in the endpoint path.
    /// </summary>
    public IEnumerator GPGSLogin(string userName, string accesstoken)
    {
        Loading.Instance.Show("Loading");

        WWWForm form = new WWWForm();
        form.AddField("_id", userName);
        form.AddField("_accessToken", accesstoken);

        using (UnityWebRequest w = UnityWebRequest.Post(GetUrl(_loginGpgsUri), form))
        {
            yield return w.SendWebRequest();

            Loading.Instance.Hide();

            if (w.isNetworkError || w.isHttpError)
            {
                if (loginResult != null)
                {
                    loginResult(false, w.error);
                }
            }
            else
            {
                string data = w.downloadHandler.text;

                PlayerInfomation information = JsonUtility.FromJson<PlayerInfomation>(data);
                information.Avatar = SocialManager.Instance.Avatar;

                Player = information;
                if (information.errorCode != 0)
                {
                    if (loginResult != null)
                    {
                        loginResult(false, information.statusErrorCode);
                    }
                }
                else
                {
                    if (loginResult != null)
                    {
                        loginResult(true, data);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same flow with only the id field and no avatar override.
    /// </summary>
    public IEnumerator GuestLogin(string userName)
    {
        Loading.Instance.Show("Loading");

        WWWForm form = new WWWForm();
        form.AddField("_id", userName);

        using (UnityWebRequest w = UnityWebRequest.Post(GetUrl(_loginGuestUri), form))
        {
            yield return w.SendWebRequest();

            Loading.Instance.Hide();

            if (w.isNetworkError || w.isHttpError)
            {
                if (loginResult != null)
                {
                    loginResult(false, w.error);
                }
            }
            else
            {
                string data = w.downloadHandler.text;

                PlayerInfomation information = JsonUtility.FromJson<PlayerInfomation>(data);

                Player = information;
                if (information.errorCode != 0)
                {
                    if (loginResult != null)
                    {
                        loginResult(false, information.statusErrorCode);
                    }
                }
                else
                {
                    if (loginResult != null)
                    {
                        loginResult(true, data);
                    }
                }
            }
        }
    }

    public void UpdateInfo(string nickName, bool gender)
    {
        // Starts the coroutine itself so UI code can call this directly; results arrive through
        // OnUpdateInfoResult.
        StartCoroutine(IUpdateInfo(nickName, gender));
    }

    protected IEnumerator IUpdateInfo(string nickName, bool gender)
    {
        Loading.Instance.Show("Loading");

        WWWForm form = new WWWForm();
        // Reads Player, so a login or register must have populated it before this runs.
        form.AddField("userName", Player.userName);
        form.AddField("nickName", nickName);
        form.AddField("userGuidID", Player.userGuid);
        // bool.ToString gives "True" or "False"; the remaining profile fields are always sent
        // empty.
        form.AddField("gender", gender.ToString());
        form.AddField("avartaID", string.Empty);
        form.AddField("mobileNumber", string.Empty);
        form.AddField("realName", string.Empty);

        Debug.Log("UpdateInfoURI: " + UpdateInfoURL);

        using (UnityWebRequest w = UnityWebRequest.Post(UpdateInfoURL, form))
        {
            yield return w.SendWebRequest();

            Loading.Instance.Hide();

            if (w.isNetworkError || w.isHttpError)
            {
                if (OnUpdateInfoResult != null)
                {
                    OnUpdateInfoResult(false, w.error);
                }

                Debug.LogError("UpdateInfo Error: " + w.error);
            }
            else
            {
                string data = w.downloadHandler.text;

                PlayerInfomation infomation = JsonUtility.FromJson<PlayerInfomation>(data);

                if (infomation.errorCode != 0)
                {
                    if (OnUpdateInfoResult != null)
                    {
                        OnUpdateInfoResult(false, infomation.statusErrorCode);
                    }
                }
                else
                {
                    // Only these two fields are copied, so the rest of the session data, such as
                    // userGuid from the login reply, is kept.
                    Player.nickName = infomation.nickName;
                    Player.gender = infomation.gender;

                    if (OnUpdateInfoResult != null)
                    {
                        OnUpdateInfoResult(true, data);
                    }
                }

                Debug.Log("UpdateInfo successful: " + w.downloadHandler.text);
            }
        }
    }

    public IEnumerator Register(string userName, string password)
    {
        Loading.Instance.Show("Loading");

        // The same password fills both the value and its confirmation field, so the two always
        // match; nickName starts empty.
        WWWForm form = new WWWForm();
        form.AddField("userName", userName);
        form.AddField("passwordMD5", password);
        form.AddField("passwordMD5Check", password);
        form.AddField("nickName", string.Empty);

        using (UnityWebRequest w = UnityWebRequest.Post(RegisterService, form))
        {

            yield return w.SendWebRequest();

            Loading.Instance.Hide();

            if (w.isNetworkError || w.isHttpError)
            {
                Debug.LogError("Register Error: " + w.error);
                // registerResult is invoked without a null check, so a listener must be assigned
                // before Register runs.
                registerResult(false, w.error);
            }
            else
            {
                string data = w.downloadHandler.text;


                PlayerInfomation information = JsonUtility.FromJson<PlayerInfomation>(data);
                Player = information;
                // Success means errorCode 0. Unlike login, the message is statusErrorCode in both
                // cases, and the raw JSON is not passed on.
                registerResult(information.errorCode == 0, information.statusErrorCode);
            }
        }
    }

    #endregion

    #region LeaderBoard

    public IEnumerator LeaderBoard(string userName)
    {
        // The first POST has an empty body; the second request runs only after this one succeeds.
        using (UnityWebRequest w = UnityWebRequest.Post(GetUrl(leaderboardCoin), string.Empty))
        {
            yield return w.SendWebRequest();
            if (w.isNetworkError || w.isHttpError)
            {
                Debug.Log(w.error);
                leaderBoardResult(false, w.error, string.Empty);
            }
            else
            {
                string coinRespone = w.downloadHandler.text;

                WWWForm form = new WWWForm();
                // userName is sent only with the second request.
                form.AddField("userName", userName);

                using (UnityWebRequest w1 = UnityWebRequest.Post(GetUrl(getRankingCoin), form))
                {
                    yield return w1.SendWebRequest();
                    if (w1.isNetworkError || w1.isHttpError)
                    {
                        leaderBoardResult(false, w1.error, string.Empty);
                    }
                    else
                    {
                        string ownerRespone = w1.downloadHandler.text;
                        // Both bodies are handed over as raw text for the listener to parse; a
                        // failure of either request reports its error with an empty third
                        // argument.
                        leaderBoardResult(true, coinRespone, ownerRespone);
                    }
                }
            }
        }
    }

    #endregion
}
