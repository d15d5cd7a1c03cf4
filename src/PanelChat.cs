/*
 * Chat window. Incoming NetworkController chat messages become text rows, and typed text is sent
 * to the server as "CHAT|" followed by the message. The send button is enabled only while the
 * input is non-empty, and the ShowPanelChat event toggles the window.
 */
using System.Collections.Generic;
using Observer;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PanelChat : MonoBehaviour
{
    [SerializeField]
    protected ScrollRect _scrollRect;
    [SerializeField]
    protected GameObject _textChatPrefab;
    [SerializeField]
    protected Transform _contentParent;
    [SerializeField]
    protected TMP_InputField _inputChat;
    [SerializeField]
    protected Button _sendButton;
    [SerializeField]
    protected Button _closeButton;

    protected List<GameObject> messages = new List<GameObject>();

    public void Show()
    {
        // Toggles rather than opens, so the same event both shows and hides the panel.
        bool state = !_rootPanel.activeSelf;
        _rootPanel.SetActive(state);
    }

    public void Hide()
    {
        _rootPanel.SetActive(false);
    }

    [SerializeField]
    protected GameObject _rootPanel;

    private void Start()
    {
        Singleton<NetworkController>.Instance.OnChat += OnChat;
        _inputChat.onSubmit.AddListener(OnSubmit);
        _inputChat.onValueChanged.AddListener(OnValueChanged);
        _sendButton.onClick.AddListener(SendChat);
        _closeButton.onClick.AddListener(Hide);
        _sendButton.interactable = false;

        this.RegisterListener(EventID.ShowPanelChat, (obj) =>
        {
            Show();
        });
    }

    private void OnChat(string username, string message)
    {
        GameObject newMessage = Instantiate(_textChatPrefab, _contentParent);
        TextMeshProUGUI chatText = newMessage.GetComponent<TextMeshProUGUI>();
        // Wraps the username in bold and the message in italic TextMeshPro rich-text tags.
        string chatMessage = $"<b>{username}:</b> <i>{message}</i>";
        chatText.text = chatMessage;
        newMessage.SetActive(true);
        messages.Add(newMessage);

        // Caps the history: when the 50th row is added the oldest is destroyed, so at most 49 rows
        // remain.
        if (messages.Count >= 50)
        {
            Destroy(messages[0]);
            messages.RemoveAt(0);
        }

        // Vector2.zero is the bottom-left of the scroll area, which keeps the newest row in view.
        _scrollRect.normalizedPosition = Vector2.zero;
    }

    private void OnValueChanged(string text)
    {
        bool state = text != string.Empty;

        // Assigns only on a change, so the button is not touched on every keystroke.
        if (_sendButton.interactable != state)
        {
            _sendButton.interactable = state;
        }
    }

    private void OnSubmit(string message)
    {
        SendChat();
    }

    private void SendChat()
    {

        Debug.Log("SendChat");
        // Also covers the Enter key, since OnSubmit routes here even with an empty field.
        if (_inputChat.text == string.Empty)
        {
            return;
        }

        string msg = _inputChat.text;
        string chat = "CHAT|" + msg;
        Singleton<NetworkController>.Instance.Send(chat);
        _inputChat.text = string.Empty;
    }

    private void OnDestroy()
    {
        if (Singleton<NetworkController>.Instance != null)
        {
            Singleton<NetworkController>.Instance.OnChat -= OnChat;
        }
        _sendButton.onClick.RemoveListener(SendChat);
    }
}
