/*
 * Each time the object is enabled it grows from zero scale to full size over duration seconds on a
 * linear DOTween ease.
 */
using UnityEngine;
using DG.Tweening;

public class PopupAnimation : MonoBehaviour
{
    [SerializeField] protected float duration;

    private void OnEnable()
    {        
        transform.localScale = Vector3.zero;
        transform.DOScale(Vector3.one, duration).SetEase(Ease.Linear);
    }    
}
