/*
 * Shared loading overlay reached through its singleton Instance; it is hidden at start, then shown
 * with a message and hidden again by callers such as the login flow.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Loading : Singleton<Loading>
{
    [SerializeField] protected TextMeshProUGUI _textLoading;
    [SerializeField] protected GameObject _rootPanel;
    void Start()
    {
        Hide();
    }
    public void Show(string text = "Loading")
    {
        _textLoading.text = text;
        _rootPanel.SetActive(true);
    }

    public void Hide()
    {
        _rootPanel.SetActive(false);
    }
}
