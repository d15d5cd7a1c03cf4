/*
 * Connection screen for joining a table. LoadingConnect stores the buy-in and calls
 * OnTryAgainButton. That method sends a join command when NetworkController is connected and
 * starts a connection otherwise. ConnectedToServer only records the connect result, and the next
 * Update acts on it by retrying the join or showing an error. A successful join hides the overlays
 * and posts JoinedGame; a failed one shows the server's message with exit and retry buttons.
 */
using Observer;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PanelConnect : MonoBehaviour
{
    [SerializeField]
    private GameObject _loading;
    [SerializeField]
    private GameObject _error;

    [SerializeField]
    private Button _exitButton;
    [SerializeField]
    private Button _tryAgainButton;
    [SerializeField]
    private TextMeshProUGUI _textError;
    protected float _buyIn;
    /// <summary>
    /// Both flags are set together by ConnectedToServer and consumed by Update. Update clears
    /// _hasMessageResult before acting, so each result is handled once.
    /// </summary>
    protected bool _hasMessageResult = false;
    protected bool _resultConnected = false;
    // Start is called before the first frame update
    private void Start()
    {
        _exitButton.onClick.AddListener(OnExitButton);
        _tryAgainButton.onClick.AddListener(OnTryAgainButton);
        Singleton<NetworkController>.Instance.OnJoinedRoom += OnJoinRoom;
        Singleton<NetworkController>.Instance.OnJoinRoomFailed += OnJoinRoomFailed;

        this.RegisterListener(EventID.LoadingConnect, LoadingConnect);
    }

    private void ConnectedToServer(bool result)
    {
        _hasMessageResult = true;
        _resultConnected = result;
    }

    private void LoadingConnect(object obj)
    {
        // The payload must be a boxed float; unboxing a boxed int or double here throws
        // InvalidCastException.
        _buyIn = (float)obj;
        Singleton<NetworkController>.Instance.OnConnected += ConnectedToServer;

        OnTryAgainButton();
    }

    private void Update()
    {
        if (_hasMessageResult)
        {
            _hasMessageResult = false;

            if (_resultConnected)
            {
                OnTryAgainButton();
            }
            else
            {
                string text = "Can not connect to the server! \n Please try again!";
                _textError.text = text;
                HideLoading();
                ShowError();
            }
        }
    }

    private void OnJoinRoom(JoinTableData data)
    {
        HideError();
        HideLoading();
        this.PostEvent(EventID.JoinedGame, true);
    }

    private void OnJoinRoomFailed(int errorCode, string messageError)
    {
        Debug.Log("Failed to join room");
        _textError.text = messageError;
        ShowError();
        HideLoading();
    }

    private void OnExitButton()
    {
        HideError();
        HideLoading();
        SceneManager.LoadScene("Map");
    }

    private void OnTryAgainButton()
    {
        HideError();
        ShowLoading();

        if (Singleton<NetworkController>.Instance.IsConnected)
        {
            // Builds "j|1|" plus the buy-in, e.g. a buy-in of 2500 gives "j|1|2500".
            string join = "j" + "|" + 1 + "|" + _buyIn;
            Singleton<NetworkController>.Instance.Send(join);
        }
        else
        {
            // Once connected, ConnectedToServer and Update call this method again, which then
            // takes the join branch.
            Singleton<NetworkController>.Instance.CallConnectToserver();
        }
    }
    public void ShowLoading()
    {
        if (_loading == null) return;

        _loading.SetActive(true);
    }

    public void HideLoading()
    {
        if (_loading == null) return;

        _loading.SetActive(false);
    }

    public void ShowError()
    {
        if (_error == null) return;

        _error.SetActive(true);
    }

    public void HideError()
    {
        if (_error == null) return;

        _error.SetActive(false);
    }

    private void OnDestroy()
    {
        _exitButton.onClick.RemoveListener(OnExitButton);
        _tryAgainButton.onClick.RemoveListener(OnTryAgainButton);

        // Uses Unity's object truth check, which also treats a destroyed singleton as absent.
        if (Singleton<NetworkController>.Instance)
        {
            Singleton<NetworkController>.Instance.OnJoinedRoom -= OnJoinRoom;
            Singleton<NetworkController>.Instance.OnJoinRoomFailed -= OnJoinRoomFailed;
            Singleton<NetworkController>.Instance.OnConnected -= ConnectedToServer;
        }
    }
}
