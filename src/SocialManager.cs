/*
 * Single entry point for signing in with Facebook, Game Center, Google or as a guest. Login shows
 * the loading screen, records the chosen type and starts that handler. Every handler reports back
 * through OnLoginCallback, which hides the loading screen and copies the identity from the handler
 * matching the recorded type. It then shows a notice on failure and forwards the outcome to
 * OnLoginResult.
 */
using UnityEngine;

public class SocialManager : Singleton<SocialManager>
{
    public string UserName { get; set; }
    public string Password { get; set; }
    public Sprite Avatar { get; set; }
    public string AccessToken { get; set; }

    [SerializeField]
    protected GPGSHandler _gpgs;

    [SerializeField]
    protected FbHandler _fb;

    [SerializeField]
    protected GCHandler _gc;

    protected TypeLogin _type;
    public System.Action<bool, string> OnLoginResult;

    /// <summary>
    /// Handler events are subscribed here and unsubscribed in OnDestroy, so all three handler
    /// references must be assigned in the scene.
    /// </summary>
    private void Start()
    {
        _fb.OnLoginResult += OnLoginCallback;
        _gpgs.OnLoginResult += OnLoginCallback;
        _gc.OnLoginResult += OnLoginCallback;
    }

    private void OnLoginCallback(bool result, string error)
    {
        Loading.Instance.Hide();
        if (result)
        {
            // Guest only sets UserName to the device identifier and keeps whatever Avatar and
            // AccessToken were there before; Game Center always clears the token.
            switch (_type)
            {
                case TypeLogin.Facebook:
                    this.UserName = _fb.UserName;
                    this.Avatar = _fb.Avatar;
                    this.AccessToken = _fb.AccessToken;
                    break;
                case TypeLogin.GameCenter:
                    this.UserName = _gc.UserName;
                    this.Avatar = _gc.Avatar;
                    this.AccessToken = string.Empty;
                    break;
                case TypeLogin.Google:
                    this.UserName = _gpgs.UserName;
                    this.Avatar = _gpgs.Avatar;
                    this.AccessToken = _gpgs.AccessToken;
                    break;
                case TypeLogin.Guest:
                    this.UserName = SystemInfo.deviceUniqueIdentifier;
                    break;
                default:
                    break;
            }
        }
        else
        {
            Notification.Instance.Show("Loging has failed. Please try again!",2);
        }
        if (OnLoginResult != null)
        {
            OnLoginResult(result,error);
        }
    }

    public void Login(TypeLogin type)
    {
        Loading.Instance.Show("Loading");
        // _type must be stored before the handler starts, because the guest path calls
        // OnLoginCallback at once and reads it.
        _type = type;
        switch (type)
        {
            case TypeLogin.Facebook:
                _fb.Login();
                break;
            case TypeLogin.GameCenter:
                _gc.Login();
                break;
            case TypeLogin.Google:
                _gpgs.Login();
                break;
            case TypeLogin.Guest:
                OnLoginCallback(true, string.Empty);
                break;
            default:
                break;
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        _fb.OnLoginResult -= OnLoginCallback;
        _gpgs.OnLoginResult -= OnLoginCallback;
        _gc.OnLoginResult -= OnLoginCallback;
    }

    public void LogOut()
    {
        _fb.LogOut();
        _gpgs.LogOut();
        _gc.LogOut();
    }
}
