/*
 * Lets the player pick a buy-in with a slider whose steps are scaled by offset and shows the
 * amount as currency. On Play it hides the popup and posts LoadingConnect with the chosen amount.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using Observer;

public class BuyInPopup : MonoBehaviour
{
    [SerializeField] protected TextMeshProUGUI txtPrize;
    [SerializeField] protected TextMeshProUGUI txtMinBuyIn;
    [SerializeField] protected TextMeshProUGUI txtMaxBuyIn;
    [SerializeField] protected Slider slider;

    [SerializeField] protected Button _playButtom;

    [SerializeField] protected GameObject _root;
    protected float _buyIn;

    public int offset;

    int minBuyIn = 1000;
    int maxBuyIn = 5000;

    void Start()
    {
        _playButtom.onClick.AddListener(PlayButton);
        _root.SetActive(true);
    }

    public void PlayButton()
    {
        _root.SetActive(false);
        // The float buy-in goes out boxed as the event's parameter.
        this.PostEvent(EventID.LoadingConnect, _buyIn);
    }

    void OnEnable()
    {
        // This is integer division. With offset 300, 5000 / 300 gives 16, so the top slider step
        // is worth 4800 rather than 5000; offset must not be zero.
        slider.minValue = minBuyIn / offset;
        slider.maxValue = maxBuyIn / offset;
        txtMinBuyIn.text = CurrencyHelper.Convert(minBuyIn);
        txtMaxBuyIn.text = CurrencyHelper.Convert(maxBuyIn);

        float num = slider.value * offset;
        _buyIn = num;
        txtPrize.text = CurrencyHelper.Convert(num);
    }

    public void Slider()
    {
        _buyIn = slider.value * offset;
        txtPrize.text = CurrencyHelper.Convert(_buyIn);
    }
}
