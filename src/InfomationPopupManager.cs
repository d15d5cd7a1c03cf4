/*
 * Runs a three-tab popup for information, friends and inventory. Each tab has an unselected
 * button, a selected button and a panel, and selecting a tab hides all of them before showing the
 * chosen tab's selected button and panel. Clicks on the unselected buttons are the only way to
 * switch tabs here, and the popup always opens on the first tab.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class InfomationPopupManager : MonoBehaviour
{
    [Header("Unselected Button UI")]
    [SerializeField] protected Button btnInfomationUnSelected;
    [SerializeField] protected Button btnFriendUnSelected;
    [SerializeField] protected Button btnInventoryUnSelected;
    [Header("Selected Button UI")]
    [SerializeField] protected Button btnInfomationSelected;
    [SerializeField] protected Button btnFriendSelected;
    [SerializeField] protected Button btnInventorySelected;
    [Header("Panel")]
    [SerializeField] protected GameObject InfomationPanel;
    [SerializeField] protected GameObject FriendsPanel;
    [SerializeField] protected GameObject InventoryPanel;

    /// <summary>
    /// Listeners are added on every enable and removed on disable, so reopening the popup never
    /// stacks duplicate handlers.
    /// </summary>
    private void OnEnable()
    {
        btnInfomationUnSelected.onClick.AddListener(() =>
        {
            TabSelected(0);
        });
        btnFriendUnSelected.onClick.AddListener(() =>
        {
            TabSelected(1);
        });
        btnInventoryUnSelected.onClick.AddListener(() =>
        {
            TabSelected(2);
        });

        TabSelected(0);
    }

    private void OnDisable()
    {
        // RemoveAllListeners clears only handlers added from code, so any set in the Inspector
        // stay.
        btnInfomationUnSelected.onClick.RemoveAllListeners();
        btnFriendUnSelected.onClick.RemoveAllListeners();
        btnInventoryUnSelected.onClick.RemoveAllListeners();
    }

    private void ResetUI()
    {
        btnInfomationUnSelected.gameObject.SetActive(true);
        btnFriendUnSelected.gameObject.SetActive(true);
        btnInventoryUnSelected.gameObject.SetActive(true);

        btnInfomationSelected.gameObject.SetActive(false);
        btnFriendSelected.gameObject.SetActive(false);
        btnInventorySelected.gameObject.SetActive(false);

        InfomationPanel.SetActive(false);
        FriendsPanel.SetActive(false);
        InventoryPanel.SetActive(false);
    }

    private void TabSelected(int index)
    {
        // Resetting first guarantees exactly one tab is active. An index other than 0, 1 or 2
        // leaves every panel hidden and every unselected button showing.
        ResetUI();
        switch (index)
        {
            case 0:
                btnInfomationUnSelected.gameObject.SetActive(false);
                btnInfomationSelected.gameObject.SetActive(true);
                InfomationPanel.SetActive(true);
                break;
            case 1:
                btnFriendUnSelected.gameObject.SetActive(false);
                btnFriendSelected.gameObject.SetActive(true);
                FriendsPanel.SetActive(true);
                break;
            case 2:
                btnInventoryUnSelected.gameObject.SetActive(false);
                btnInventorySelected.gameObject.SetActive(true);
                InventoryPanel.SetActive(true);
                break;
        }
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
