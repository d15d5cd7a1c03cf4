/*
 * Types out the text already set on this TextMeshPro component, one letter every 0.05 seconds.
 */
using UnityEngine;
using TMPro;
using System.Collections;

/// <summary>
/// class chuyển chữ
/// </summary>
public class TextSliderAnimation : MonoBehaviour
{
    private TextMeshProUGUI textUI;
    private string text;

    void Start()
    {
        textUI = GetComponent<TextMeshProUGUI>();
        text = textUI.text;
        // Cleared so the coroutine can rebuild it from the saved copy.
        textUI.text = string.Empty;
        StartCoroutine(AutoType());
    }

    IEnumerator AutoType()
    {
        foreach (var letter in text.ToCharArray())
        {
            textUI.text += letter;
            yield return new WaitForSeconds(0.05f);
        }
    }
}
