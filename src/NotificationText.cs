/*
 * Shows a status text followed by an animated row of dots while the text is non-empty.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class NotificationText : MonoBehaviour
{
    [SerializeField] TextMeshPro _textInfo;

    protected int numDot;
    protected int maxDot = 3;
    protected string strDot = string.Empty;
    protected string _text;

    public string Text
    {
        get { return _text; }
        set
        {
            _text = value;
            _textInfo.text = value;

            if (_text == string.Empty)
            {
                StopAllCoroutines();
            }
            else
            {
                StopAllCoroutines();
                StartCoroutine(ShowDot());
            }
        }
    }

    /// <summary>
    /// numDot cycles 1, 2, 3, 0 every 0.2 seconds, giving "Loading . ", then "Loading .  . ", and
    /// so on. It is not reset by a new text, so the cycle continues where it was.
    /// </summary>
    IEnumerator ShowDot()
    {
        while (true)
        {
            strDot = string.Empty;
            numDot++;

            if (numDot > maxDot)
            {
                numDot = 0;
            }

            for (int i = 0; i < numDot; i++)
            {
                strDot += " . ";
            }

            _textInfo.text = _text + strDot;
            yield return new WaitForSeconds(.2f);
        }
    }
}
