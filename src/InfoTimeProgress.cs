/*
 * Shrinks a sprite bar in proportion to a remaining time value: Awake records the bar's full width
 * and hides it, StartCounter works out a width per time unit and shows the bar, and OnChange
 * resizes or hides it.
 */
using UnityEngine;

public class InfoTimeProgress : MonoBehaviour
{

    [SerializeField]
    private SpriteRenderer _valueProgress;

    float _totalTime;

    float _initSize;

    float _width;

    public void StartCounter(float time)
    {
        _totalTime = time;

        if (_totalTime > 0)
        {
            // For example, a full width of 2 and a time of 10 give 0.2 per unit, so OnChange(5)
            // sets the width to 1.
            _width = _initSize / _totalTime;
        }
        else
        {
            _width = 0;
        }

        _valueProgress.enabled = true;
    }

    void Awake()
    {
        _initSize = _valueProgress.size.x;

        _valueProgress.enabled = false;
    }

    void SetScaleX(SpriteRenderer renderer, float x)
    {
        // Size is a copied Vector2, so the whole value has to be written back for the change to
        // apply.
        var scale = renderer.size;

        scale.x = x;

        renderer.size = scale;
    }
    public void OnChange(float newValue)
    {
        // Only StartCounter shows the bar again after a value at or below zero has hidden it.
        if (newValue <= 0)
        {
            _valueProgress.enabled = false;

            SetScaleX(_valueProgress, 0);

            return;
        }

        SetScaleX(_valueProgress, newValue * _width);
    }
}
