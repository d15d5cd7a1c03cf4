/*
 * Drives a four-tab shop window: each tab button shows its own panel, and the close button hides
 * the whole window. Every time the window is enabled, the tab listeners are attached and the coin
 * tab is selected, so reopening always starts on coins.
 */
using Observer;
using UnityEngine;
using UnityEngine.UI;

public class ShopManager : MonoBehaviour
{
    [SerializeField] protected GameObject coinPanel;
    [SerializeField] protected GameObject hatPanel;
    [SerializeField] protected GameObject itemPanel;
    [SerializeField] protected GameObject costumePanel;

    [SerializeField] protected Button btnCoin;
    [SerializeField] protected Button btnHat;
    [SerializeField] protected Button btnItem;
    [SerializeField] protected Button btnCostume;
    [SerializeField] protected Button _closeButton;

    void Start()
    {
        // Hooked once in Start and removed in OnDestroy, whereas the tab buttons are wired on each
        // enable.
        _closeButton.onClick.AddListener(OnClose);
    }
    void OnEnable()
    {
        btnCoin.onClick.AddListener(() => TabSelect(0));
        btnHat.onClick.AddListener(() => TabSelect(1));
        btnItem.onClick.AddListener(() => TabSelect(2));
        btnCostume.onClick.AddListener(() => TabSelect(3));
        TabSelect(0);
    }
    void ResetUI()
    {
        coinPanel.SetActive(false);
        hatPanel.SetActive(false);
        itemPanel.SetActive(false);
        costumePanel.SetActive(false);

        btnCoin.interactable = btnHat.interactable = btnItem.interactable = btnCostume.interactable = true;
    }
    public void OnClose()
    {
        this.gameObject.SetActive(false);
    }
    /// <summary>
    /// ResetUI first hides every panel and re-enables every tab. The chosen panel is then shown and
    /// its button disabled, so the active tab cannot be pressed again; an index outside 0 to 3
    /// leaves all panels hidden.
    /// </summary>
    void TabSelect(int index)
    {
        ResetUI();
        switch (index)
        {
            case 0:
                coinPanel.SetActive(true);
                btnCoin.interactable = false;
                break;
            case 1:
                hatPanel.SetActive(true);
                btnHat.interactable = false;
                break;
            case 2:
                itemPanel.SetActive(true);
                btnItem.interactable = false;
                break;
            case 3:
                costumePanel.SetActive(true);
                btnCostume.interactable = false;
                break;
        }
    }

    private void OnDestroy()
    {
        _closeButton.onClick.RemoveListener(OnClose);
    }
}
