/*
 * Runs the login, registration and nickname screens. Start subscribes to the ApiManager and
 * SocialManager result events, prefills saved credentials and, when auto-login is on, replays the
 * saved login type; OnDestroy removes the same subscriptions. Username logins validate the fields
 * and start an ApiManager coroutine, while social and guest logins go through SocialManager first,
 * and OnLoginResult then starts the server request. The paths end in LoginResult or
 * RegisterResult, which send the user's id to the socket server and then either load the Map scene
 * or open the nickname panel.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class LoginManager : MonoBehaviour
{
    float timingText = 0f;

    [Header("Login Scene")]
    [SerializeField] protected TMP_InputField m_InputUserNameLogin;
    [SerializeField] protected TMP_InputField m_InputPasswordLogin;
    [SerializeField] protected TMP_Text m_WarningLoginText;
    [SerializeField] protected GameObject m_LoginPanel;

    [SerializeField] protected Button _fbLoginButton;
    [SerializeField] protected Button _gcLoginButton;
    [SerializeField] protected Button _gpgsLoginButton;
    [SerializeField] protected Button _guestLoginButton;

    [Header("Register Scene")]
    [SerializeField] protected TMP_InputField m_InputUsernameRegister;
    [SerializeField] protected TMP_InputField m_InputPasswordRegister;
    [SerializeField] protected TMP_InputField m_InputRePasswordRegister;
    [SerializeField] protected TMP_Text m_WarningRegisterText;
    [SerializeField] protected GameObject m_RegisterPanel;

    [SerializeField] protected RadioButton _pickGender;
    [Header("Pick Character Scene")]
    [SerializeField] protected TMP_InputField m_InputNickName;
    [SerializeField] protected TMP_Text m_WarningPickCharacterText;
    [SerializeField] protected GameObject m_PickCharacterPanel;

    bool invalid;

    float cooldown = 3f;

    void Start()
    {
        ApiManager.Instance.loginResult += LoginResult;
        ApiManager.Instance.registerResult += RegisterResult;
        ApiManager.Instance.OnUpdateInfoResult += OnUpdateInfoResult;

        // The saved credentials fill the fields so that the Normal auto-login below can send them
        // again.
        m_InputUserNameLogin.text = ApiManager.Instance.UseNameSave;
        m_InputPasswordLogin.text = ApiManager.Instance.UsePassWordSave;

        _fbLoginButton.onClick.AddListener(OnFbLogin);
        _gcLoginButton.onClick.AddListener(OnGCLogin);
        _gpgsLoginButton.onClick.AddListener(OnGPGSLogin);
        _guestLoginButton.onClick.AddListener(OnGuestLogin);
        // SocialManager reports social and guest sign-ins through OnLoginResult.
        SocialManager.Instance.OnLoginResult += OnLoginResult;

        // These two buttons are always hidden, though a saved login type can still reach their
        // handlers through auto-login.
        _gcLoginButton.gameObject.SetActive(false);
        _gpgsLoginButton.gameObject.SetActive(false);

        Debug.Log("UseTypeLoginSave: " + ApiManager.Instance.UseAutoLogin);

        // Auto-login is switched on after any successful login or registration, and it replays
        // whichever type was saved last.
        if (ApiManager.Instance.UseAutoLogin)
        {
            switch (ApiManager.Instance.UseTypeLoginSave)
            {
                case TypeLogin.Normal:
                    Login();
                    break;
                case TypeLogin.Facebook:
                    OnFbLogin();
                    break;
                case TypeLogin.GameCenter:
                    OnGCLogin();
                    break;
                case TypeLogin.Google:
                    OnGPGSLogin();
                    break;
                case TypeLogin.Guest:
                    OnGuestLogin();
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Each social handler stores its type before calling SocialManager.Login, because
    /// OnLoginResult picks its follow-up step from the stored type.
    /// </summary>
    void OnFbLogin()
    {
        NetworkController.Instance.CallConnectToserver();
        ApiManager.Instance.UseTypeLoginSave = TypeLogin.Facebook;
        SocialManager.Instance.Login(TypeLogin.Facebook);
    }

    void OnGuestLogin()
    {
        NetworkController.Instance.CallConnectToserver();
        Debug.Log("OnGuestLogin");
        ApiManager.Instance.UseTypeLoginSave = TypeLogin.Guest;
        SocialManager.Instance.Login(TypeLogin.Guest);
    }

    void OnGCLogin()
    {
        NetworkController.Instance.CallConnectToserver();
        ApiManager.Instance.UseTypeLoginSave = TypeLogin.GameCenter;
        SocialManager.Instance.Login(TypeLogin.GameCenter);
    }

    void OnGPGSLogin()
    {
        NetworkController.Instance.CallConnectToserver();
        ApiManager.Instance.UseTypeLoginSave = TypeLogin.Google;
        SocialManager.Instance.Login(TypeLogin.Google);
    }

    /// <summary>
    /// Only Facebook and guest results lead to a server request here. Game Center and Google
    /// successes only turn on auto-login, and nothing is done with a failed result.
    /// </summary>
    void OnLoginResult(bool result, string error)
    {
        if (result)
        {
            ApiManager.Instance.UseAutoLogin = true;
            switch (ApiManager.Instance.UseTypeLoginSave)
            {
                case TypeLogin.Normal:
                    break;
                case TypeLogin.Facebook:
                    var name = SocialManager.Instance.UserName;
                    var token = SocialManager.Instance.AccessToken;
                    // The coroutine runs on NetworkController rather than on this component, using
                    // the name and token that SocialManager obtained.
                    NetworkController.Instance.StartCoroutine(ApiManager.Instance.FbLogin(name, token));
                    break;
                case TypeLogin.GameCenter:
                    break;
                case TypeLogin.Google:
                    break;
                case TypeLogin.Guest:
                    // The guest account is keyed by the device identifier.
                    var deviceId = SystemInfo.deviceUniqueIdentifier;
                    var guestLogin = ApiManager.Instance.GuestLogin(deviceId);
                    NetworkController.Instance.StartCoroutine(guestLogin);
                    break;
                default:
                    break;
            }
        }
    }

    public void Login()
    {
        ApiManager.Instance.UseTypeLoginSave = TypeLogin.Normal;
        NetworkController.Instance.CallConnectToserver();
        // A failed validation shows a warning and sends nothing. The loading overlay is shown only
        // once the request has started, and LoginResult hides it.
        if (ValidateLogin())
        {
            // The text is sent as typed; the trimming is used only for the length checks.
            StartCoroutine(ApiManager.Instance.Login(m_InputUserNameLogin.text, m_InputPasswordLogin.text));
            Loading.Instance.Show();
        }
    }

    public void SignUp()
    {
        m_LoginPanel.SetActive(false);
        m_RegisterPanel.SetActive(true);
    }

    public void BackToLogin()
    {
        m_RegisterPanel.SetActive(false);
        m_LoginPanel.SetActive(true);
    }

    /// <summary>
    /// Shows the text in view and clears it after time seconds through a DOTween delayed call.
    /// </summary>
    private void SetWarningText(string text, TMP_Text view, float time = 3f)
    {
        view.text = text;
        timingText = cooldown;
        DOVirtual.DelayedCall(time, () => { view.text = string.Empty; });
    }

    public bool IsValidEmail(string strIn)
    {
        invalid = false;
        // Return true if strIn is in valid e-mail format.
        if (String.IsNullOrEmpty(strIn))
            return false;

        // Use IdnMapping class to convert Unicode domain names.
        strIn = Regex.Replace(strIn, @"(@)(.+)$", this.DomainMapper);
        if (invalid)
            return false;

        // Return true if strIn is in valid e-mail format.
        return Regex.IsMatch(strIn,
               @"^(?("")(""[^""]+?""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
               @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9]{2,17}))$",
               RegexOptions.IgnoreCase);
    }

    private string DomainMapper(Match match)
    {
        // IdnMapping class with default property values.
        IdnMapping idn = new IdnMapping();

        string domainName = match.Groups[2].Value;
        try
        {
            domainName = idn.GetAscii(domainName);
        }
        catch (ArgumentException)
        {
            invalid = true;
        }
        return match.Groups[1].Value + domainName;
    }

    /// <summary>
    /// Both fields are trimmed and must be 6 to 14 characters long, inclusive, so "abcde" fails and
    /// "abcdef" passes. The username is checked first, so only one warning shows at a time.
    /// </summary>
    private bool ValidateLogin()
    {
        string username = m_InputUserNameLogin.text.Trim();
        string password = m_InputPasswordLogin.text.Trim();

        if (username.Length < 6 || username.Length > 14)
        {
            SetWarningText("Username must be between 6 and 14 characters.", m_WarningLoginText, 3f);
            return false;
        }
        if (password.Length < 6 || password.Length > 14)
        {
            SetWarningText("Password must be between 6 and 14 characters.", m_WarningLoginText, 3f);
            return false;
        }
        return true;
    }

    /// <summary>
    /// No loading overlay is shown here; the outcome arrives through RegisterResult.
    /// </summary>
    public void Register()
    {
        if (ValidateRegister())
        {
            StartCoroutine(ApiManager.Instance.Register(m_InputUsernameRegister.text, m_InputPasswordRegister.text));
        }
    }

    /// <summary>
    /// The checks run in this order, stopping at the first failure: username length, then password
    /// length, then an exact case-sensitive match of the trimmed retyped password.
    /// </summary>
    private bool ValidateRegister()
    {
        string username = m_InputUsernameRegister.text.Trim();
        string password = m_InputPasswordRegister.text.Trim();
        string repass = m_InputRePasswordRegister.text.Trim();

        if (username.Length < 6 || username.Length > 14)
        {
            SetWarningText("Username must be between 6 and 14 characters.", m_WarningRegisterText, 3f);
            return false;
        }
        if (password.Length < 6 || password.Length > 14)
        {
            SetWarningText("Password must be between 6 and 14 characters.", m_WarningRegisterText, 3f);
            return false;
        }

        if (!repass.Equals(password))
        {
            SetWarningText("The passwords you entered do not match.", m_WarningRegisterText, 3f);
            return false;
        }

        return true;
    }

    public void PickCharacter()
    {
        if (ValidateNickname())
        {
            // Sends the nickname together with Gender, which is false for male and true for
            // female; the outcome arrives through OnUpdateInfoResult.
            ApiManager.Instance.UpdateInfo(m_InputNickName.text, _pickGender.Gender);
        }
    }

    private bool ValidateNickname()
    {
        string nickname = m_InputNickName.text.Trim();
        // The trimmed nickname must be 4 to 12 characters long, inclusive.
        if (nickname.Length < 4 || nickname.Length > 12)
        {
            SetWarningText("Nick name must be between 4 and 12 characters.", m_WarningPickCharacterText, 3f);
            return false;
        }
        return true;
    }

    /// <summary>
    /// On success the Map scene loads; on failure the panel stays open and a fixed note is appended
    /// to the server message.
    /// </summary>
    void OnUpdateInfoResult(bool status, string result)
    {
        if (status)
        {
            SceneManager.LoadScene("Map");
        }
        else
        {
            SetWarningText(result + ". Error update nick name!", m_WarningPickCharacterText, 3f);
        }
    }

    void LoginResult(bool status, string result)
    {
        // The overlay is hidden before the status is checked, so the one shown by Login goes away
        // on either outcome.
        Loading.Instance.Hide();
        if (status)
        {
            Debug.Log(result);
            var player = ApiManager.Instance.Player;

            m_LoginPanel.SetActive(false);


            // A user without a nickname has to pick one before entering the map.
            if (player.nickName == null || player.nickName == string.Empty)
            {
                m_PickCharacterPanel.SetActive(true);
            }
            else
            {
                // LoadScene switches scenes only after the current frame, so the lines below still
                // run.
                SceneManager.LoadScene("Map");
            }
            // The socket server is told the logged-in user's id through a LOGIN message.
            var text = "LOGIN|" + player.userGuid;
            NetworkController.Instance.Send(text);
            ApiManager.Instance.UseAutoLogin = true;

            switch (ApiManager.Instance.UseTypeLoginSave)
            {
                // Only username logins store credentials, which Start uses next time to prefill
                // the fields and auto-login.
                case TypeLogin.Normal:
                    ApiManager.Instance.UseNameSave = m_InputUserNameLogin.text;
                    ApiManager.Instance.UsePassWordSave = m_InputPasswordLogin.text;
                    break;
                case TypeLogin.Facebook:
                    break;
                case TypeLogin.GameCenter:
                    break;
                case TypeLogin.Google:
                    break;
                case TypeLogin.Guest:
                    break;
                default:
                    break;
            }
        }
        else
        {
            // Login failures appear as a two-second notification rather than in the warning text.
            Notification.Instance.Show(result, 2f);
        }
    }

    /// <summary>
    /// A successful registration signs the user in and goes straight to the nickname panel.
    /// </summary>
    void RegisterResult(bool status, string result)
    {
        if (status)
        {
            Debug.Log(result);
            m_RegisterPanel.SetActive(false);
            m_PickCharacterPanel.SetActive(true);
            NetworkController.Instance.Send("LOGIN|" + ApiManager.Instance.Player.userGuid);
            ApiManager.Instance.UseAutoLogin = true;

            // Register never sets the login type, so the credentials are saved only if the stored
            // type is already Normal.
            switch (ApiManager.Instance.UseTypeLoginSave)
            {
                case TypeLogin.Normal:
                    ApiManager.Instance.UseNameSave = m_InputUsernameRegister.text;
                    ApiManager.Instance.UsePassWordSave = m_InputPasswordRegister.text;
                    break;
                case TypeLogin.Facebook:
                    break;
                case TypeLogin.GameCenter:
                    break;
                case TypeLogin.Google:
                    break;
                case TypeLogin.Guest:
                    break;
                default:
                    break;
            }
        }
        else
        {
            SetWarningText(result, m_WarningRegisterText, 3f);
        }
    }

    /// <summary>
    /// Unsubscribing stops surviving managers from calling handlers on this destroyed component;
    /// the checks skip managers that are already gone.
    /// </summary>
    void OnDestroy()
    {
        _fbLoginButton.onClick.RemoveListener(OnFbLogin);
        _gcLoginButton.onClick.RemoveListener(OnGCLogin);
        _gpgsLoginButton.onClick.RemoveListener(OnGPGSLogin);
        _guestLoginButton.onClick.RemoveListener(OnGuestLogin);

        if (ApiManager.Instance)
        {
            ApiManager.Instance.loginResult -= LoginResult;
            ApiManager.Instance.registerResult -= RegisterResult;
            ApiManager.Instance.OnUpdateInfoResult -= OnUpdateInfoResult;
        }

        if (SocialManager.Instance != null)
        {
            SocialManager.Instance.OnLoginResult -= OnLoginResult;
        }
    }
}
