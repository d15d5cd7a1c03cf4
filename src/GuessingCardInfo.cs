/*
 * Holds a card's suit and face sprite and reveals the face with a horizontal flip.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public enum TypeGuessCard
{
    CLUBS,
    DIAMONDS,
    HEALTHS,
    SPADES
}

public class GuessingCardInfo : MonoBehaviour
{
    private bool isShow = false;

    public bool IsShow
    {
        get
        {
            return isShow;
        }

        set
        {
            isShow = value;

            // Squashes the card to zero width over 0.1s, swaps in the stored sprite, then expands
            // it back; this runs for any assigned value, including false.
            transform.DOScaleX(0f, 0.1f).OnComplete(() =>
            {
                GetComponent<Image>().sprite = spr;
                transform.DOScaleX(1f, 0.1f);
            });
        }
    }

    private TypeGuessCard type;
    public TypeGuessCard Type
    {
        get
        {
            return type;
        }

        set
        {
            type = value;
        }
    }

    private Sprite spr;

    public void SetImage(Sprite spr)
    {
        // Only stores the sprite; it appears when IsShow is set.
        this.spr = spr;
    }
}
