/*
 * Shows a coin amount in two TextMeshPro labels, one above and one below. Setting Coin writes the
 * same formatted text into both labels, Seat chooses which of them is visible, and PlayAnimAddCoin
 * pops both with a scale tween.
 */
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;


public class EffectCoin : MonoBehaviour
{
    [SerializeField] TextMeshPro _textBelow = null;
    [SerializeField] TextMeshPro _textAbove = null;

    protected float _coin = 0;

    public float Coin
    {
        get
        {
            return _coin;
        }
        set
        {
            _coin = value;
            // Both labels always get the same text, so a later change of Seat shows the current
            // amount without formatting it again.
            _textBelow.text = CurrencyHelper.Convert(value, 999999, ',', "$");
            _textAbove.text = CurrencyHelper.Convert(value, 999999, ',', "$");
        }
    }

    public int Seat
    {
        set
        {
            _textBelow.gameObject.SetActive(false);
            _textAbove.gameObject.SetActive(false);
            // Both labels are hidden first. Seats 1 to 3 and 8 then show the upper label, and
            // seats 4 to 7 show the lower one; any other number, such as 0 or 9, leaves both
            // hidden.
            switch (value)
            {
                case 1:
                case 2:
                case 3:
                case 8:
                    _textAbove.gameObject.SetActive(true);
                    break;
                case 4:
                case 5:
                case 6:
                case 7:
                    _textBelow.gameObject.SetActive(true);
                    break;
            }
        }
    }

    public void PlayAnimAddCoin()
    {
        // From() makes each tween start at scale 1.5 and shrink back to the label's current scale
        // over 0.5 seconds. Hidden labels are animated too.
        _textBelow.transform.DOScale(1.5f, 0.5f).From();
        _textAbove.transform.DOScale(1.5f, 0.5f).From();
    }
}
