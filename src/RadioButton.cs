/*
 * Two-button gender choice: index 0 is male and 1 is female, and the chosen button is made
 * non-interactable to mark it as selected.
 */
using UnityEngine;

public class RadioButton : MonoBehaviour
{
    int index = 0;

    [SerializeField] protected UnityEngine.UI.Button m_btnMale;
    [SerializeField] protected UnityEngine.UI.Button m_btnFemale;

    public bool Gender
    {
        // Returns false for male and true for female; LoginManager sends this value as the gender.
        get
        {
            if (index == 0)
            {
                return false;
            }

            return true;
        }
    }

    void Start()
    {
        // Brings the buttons in line with the default male choice.
        DisplayRadioButton();
    }

    void DisplayRadioButton()
    {
        switch (index)
        {
            case 0:
                m_btnMale.interactable = false;
                m_btnFemale.interactable = true;
                break;
            case 1:
                m_btnFemale.interactable = false;
                m_btnMale.interactable = true;
                break;
        }
    }

    public void Male()
    {
        index = 0;
        DisplayRadioButton();
    }

    public void Female()
    {
        index = 1;
        DisplayRadioButton();
    }

    public int Index
    {
        get
        {
            return index;
        }
    }
}
