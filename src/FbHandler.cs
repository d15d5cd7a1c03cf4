/*
 * Signs a player in through the Facebook SDK in three chained asynchronous steps. The login
 * callback stores the user id and access token. A Graph request then fetches the profile, and a
 * second Graph request downloads the avatar, which is turned into a Sprite. OnLoginResult fires
 * once per attempt: with true only after the picture arrives, or with false and the error text
 * from whichever step failed. FB.Init runs in Awake, so Login has to come after that.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

public class FbHandler : MonoBehaviour
{
    /// <summary>
    /// Appended to the profile id from the profile request, so the picture is asked for at 128 by
    /// 128, the size ConvertToSprite cuts.
    /// </summary>
    private const string UriUserAvatar = "/picture?type=square&height=128&width=128";
    private const string UriUserFields = "/me?fields=name";

    public string UserName { get; set; }
    public string Password { get; set; }
    public Sprite Avatar { get; set; }
    public string AccessToken { get; set; }
    public System.Action<bool, string> OnLoginResult;

    private void Awake()
    {
        FB.Init();
    }

    public void Login()
    {
        FB.LogInWithReadPermissions(new List<string>() { "public_profile" }, AuthCallback);
    }

    /// <summary>
    /// A missing access token counts as failure even when Error is null, so the listener can
    /// receive false with a null message.
    /// </summary>
    private void AuthCallback(ILoginResult result)
    {
        // On Failed Login
        if (result.AccessToken == null || result.Error != null)
        {
            if (OnLoginResult != null)
            {
                OnLoginResult(false, result.Error);
            }
            Debug.Log("Login failed: " + result.Error);
            return;
        }
        // On Login Success
        Debug.Log("Login success");

        IDictionary<string, object> resultInfo = result.ResultDictionary;
        // The user_id entry of the login result becomes both UserName and Password, and the token
        // string is kept for SocialManager to copy.
        UserName = resultInfo["user_id"].ToString();
        Password = this.UserName;
        AccessToken = result.AccessToken.TokenString;
        Debug.Log("UserId: " + UserName);

        //fetch user profile
        FB.API(UriUserFields, HttpMethod.GET, OnFetchUserProfile);
    }

    private void OnFetchUserProfile(IGraphResult result)
    {
        if (result.Error == null)
        {
            IDictionary<string, object> dict = result.ResultDictionary;
            string name = dict["name"].ToString();
            string id = dict["id"].ToString();
            // Only the id is used to build the picture path; success is reported later, from the
            // picture callback.
            FB.API(id + UriUserAvatar, HttpMethod.GET, OnUserDownLoadPictureResult);
        }
        else
        {
            if (OnLoginResult != null)
            {
                OnLoginResult(false, result.Error);
            }
            Debug.Log("FetchProfileCallback has error");
        }
    }

    private Sprite ConvertToSprite(Texture2D texture, int width, int height)
    {
        // The rectangle always covers 128 by 128 pixels from the texture origin with a centred
        // pivot, matching the size requested in UriUserAvatar.
        Rect spriteRect = new Rect(0, 0, 128, 128);
        Vector2 spritePivot = new Vector2(0.5f, 0.5f);
        float pixelsPerUnit = 100;
        return Sprite.Create(texture, spriteRect, spritePivot, pixelsPerUnit);
    }

    private void OnUserDownLoadPictureResult(IGraphResult result)
    {
        // Unlike the profile step, an empty error string also counts as success here.
        if (result.Error == null || result.Error == string.Empty)
        {
            Debug.Log("OnUserDownLoadPictureResult ok");
            Sprite sprite = ConvertToSprite(result.Texture, 128, 128);
            this.Avatar = sprite;
            if (OnLoginResult != null)
            {
                OnLoginResult(true, result.Error);
            }
        }
        else
        {
            if (OnLoginResult != null)
            {
                OnLoginResult(false, result.Error);
            }
        }
    }

    public void LogOut()
    {
        FB.LogOut();
    }
}
