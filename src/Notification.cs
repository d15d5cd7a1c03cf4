/*
 * Shows a global message bar that slides to Y 30 over the given time, two seconds by default, then
 * hides.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Notification : Singleton<Notification>
{
    [SerializeField] protected TextMeshProUGUI _textNotify;
    [SerializeField] protected GameObject _rootPanel;
    [SerializeField] protected RectTransform _bar;

    public void Show(string text, float time = 2f)
    {
        _textNotify.text = text;
        _rootPanel.SetActive(true);
        // Killing running tweens first lets a new message restart the slide from Y 0 instead of
        // competing with the old one.
        _bar.DOKill();
        _bar.DOAnchorPosY(0, 0);
        var seq = DOTween.Sequence();
        seq.Play();
        _bar.DOAnchorPosY(30, time).OnComplete(() => { _rootPanel.SetActive(false); });
    }

    void Start()
    {
        _rootPanel.SetActive(false);
    }
}
