/*
 * Shows a card on a SpriteRenderer, face down from Awake until Show swaps in Data's sprite; Show
 * does nothing while Data is null.
 */
using UnityEngine;

public class CardInfo : MonoBehaviour
{
    [SerializeField] protected SpriteRenderer _renderer;
    [SerializeField] protected Sprite _faceBackCard;

    public bool showing;
    public CardData Data { get; set; }

    private void Awake()
    {
        Hide();
    }

    public void OrderLayer(int layer)
    {
        _renderer.sortingOrder = layer;
    }

    public void Show()
    {
        if (Data == null) return;

        showing = true;
        _renderer.sprite = Data.Sprite;
    }

    public void Hide()
    {
        showing = false;
        _renderer.sprite = _faceBackCard;
    }
}
