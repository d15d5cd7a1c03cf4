/*
 * Emotion picker. The ShowPanelEmotion event toggles the root panel. Each button sends "EMOTION|"
 * plus the integer value of its Emotion member, then closes the panel.
 */
using Observer;
using UnityEngine;
using UnityEngine.UI;

public class PanelEmotion : MonoBehaviour
{

    [SerializeField]
    protected Button _sadButton;
    [SerializeField]
    protected Button _funButton;
    [SerializeField]
    protected Button _hahaButton;
    [SerializeField]
    protected Button _oButton;
    [SerializeField]
    protected GameObject _root;

    /// <summary>
    /// Holds the last command built by a button handler. Send reads it, so each handler sets it
    /// before calling Send.
    /// </summary>
    protected string _sendCommand;
    private void Start()
    {
        _sadButton.onClick.AddListener(SadButton);
        _funButton.onClick.AddListener(FunButton);
        _hahaButton.onClick.AddListener(HahaButton);
        _oButton.onClick.AddListener(OButton);

        // Starts hidden so that the first ShowPanelEmotion event opens it.
        _root.SetActive(false);
        this.RegisterListener(EventID.ShowPanelEmotion, (obj) =>
        {
            Show();
        });
    }

    private void Show()
    {
        Debug.Log("Show Emotion");
        bool state = !_root.activeSelf;
        _root.SetActive(state);
    }

    public void Close()
    {
        _root.SetActive(false);
    }

    private void Send()
    {
        Singleton<NetworkController>.Instance.Send(_sendCommand);
        _root.SetActive(false);
    }

    private void SadButton()
    {
        // The enum is cast to int so the command carries its numeric value rather than its name.
        _sendCommand = "EMOTION" + "|" + (int)Emotion.Sad;
        Send();
    }

    private void HahaButton()
    {

        _sendCommand = "EMOTION" + "|" + (int)Emotion.Haha;
        Send();
    }

    private void OButton()
    {

        _sendCommand = "EMOTION" + "|" + (int)Emotion.O;
        Send();
    }

    private void FunButton()
    {

        _sendCommand = "EMOTION" + "|" + (int)Emotion.Fun;
        Send();
    }
    private void OnDestroy()
    {
        _sadButton.onClick.RemoveListener(SadButton);
        _funButton.onClick.RemoveListener(FunButton);
        _hahaButton.onClick.RemoveListener(HahaButton);
        _oButton.onClick.RemoveListener(OButton);
    }
}
