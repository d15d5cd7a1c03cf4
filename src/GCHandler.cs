/*
 * Wraps Unity's Social local-user authentication: on success the local user id is stored as both
 * UserName and Password, and the outcome and error are always forwarded to OnLoginResult.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GCHandler : MonoBehaviour
{
    public string UserName { get; set; }
    public string Password { get; set; }
    public Sprite Avatar { get; set; }

    public System.Action<bool, string> OnLoginResult;

    public void Login()
    {
        Social.localUser.Authenticate(AuthCallback);
    }

    private void AuthCallback(bool result,string error)
    {

        if (result)
        {
            UserName = Social.localUser.id;
            Password = this.UserName;
        }

        if (OnLoginResult != null)
        {
            OnLoginResult(result,error);
        }
    }

    public void LogOut()
    {

    }
}
