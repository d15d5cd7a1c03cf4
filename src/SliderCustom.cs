/*
 * Sets a fill Image and a label from value and maxValue in OnDrawGizmos; value 30 and maxValue 120
 * give fill 0.25 and text "30/120".
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SliderCustom : MonoBehaviour
{
    public float value;
    public float maxValue;

    [SerializeField] protected Image imgFill;
    [SerializeField] protected TextMeshProUGUI txtAmount;

    private void OnDrawGizmos()
    {
        imgFill.fillAmount = value / maxValue;
        txtAmount.text = (int)value + "/" + maxValue;
    }
}
