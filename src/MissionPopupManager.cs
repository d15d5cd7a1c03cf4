/*
 * Switches between a mission tab and an achievement tab. TabSelect first makes both buttons
 * clickable and hides both panels, then disables the chosen tab's button and shows its panel.
 * Opening the popup always lands on the mission tab.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionPopupManager : MonoBehaviour
{
    [SerializeField]
    protected Button btnMission;
    [SerializeField]
    protected Button btnAchievement;

    [SerializeField]
    protected GameObject missionPanel;
    [SerializeField]
    protected GameObject achievementPanel;

    private void OnEnable()
    {
        btnMission.onClick.AddListener(() =>
        {
            TabSelect(0);
        });
        btnAchievement.onClick.AddListener(() =>
        {
            TabSelect(1);
        });
        TabSelect(0);
    }
    private void OnDisable()
    {
        btnMission.onClick.RemoveAllListeners();
        btnAchievement.onClick.RemoveAllListeners();
    }
    private void ResetUI()
    {
        btnMission.interactable = true;
        btnAchievement.interactable = true;

        missionPanel.SetActive(false);
        achievementPanel.SetActive(false);
    }
    /// <summary>
    /// 0 selects missions and 1 achievements; any other index leaves both panels hidden and both
    /// buttons enabled.
    /// </summary>
    private void TabSelect(int index)
    {
        ResetUI();
        switch (index)
        {
            case 0:
                btnMission.interactable = false;
                missionPanel.SetActive(true);
                break;
            case 1:
                btnAchievement.interactable = false;
                achievementPanel.SetActive(true);
                break;
        }
    }
    public void Close()
    {
        gameObject.SetActive(false);
    }
}
