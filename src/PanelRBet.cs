/*
 * Buy-in picker. ShowPanelRBet supplies the limits, the slider works in units of offset, and the
 * play button sends "RBET|" plus the chosen buy-in, then hides the panel.
 */
using Observer;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PanelRBet : MonoBehaviour
{
    [SerializeField]
    protected TextMeshProUGUI txtPrize;
    [SerializeField]
    protected TextMeshProUGUI txtMinBuyIn;
    [SerializeField]
    protected TextMeshProUGUI txtMaxBuyIn;
    [SerializeField]
    protected Slider slider;

    [SerializeField]
    protected Button _playButtom;
    [SerializeField]
    protected GameObject _root;

    protected float _buyIn;

    public int offset;
    private float minBuyIn = 1000;
    private float maxBuyIn = 5000;
    private void Start()
    {
        _playButtom.onClick.AddListener(PlayButton);
        this.RegisterListener(EventID.ShowPanelRBet, ShowRbet);
    }
    private void ShowRbet(object obj)
    {
        BuyIn buyIn = (BuyIn)obj;
        minBuyIn = buyIn.min;
        maxBuyIn = buyIn.max;

        _root.SetActive(true);
        // Called directly so the new limits reach the slider and labels even when this component
        // is already enabled.
        OnEnable();
    }
    public void PlayButton()
    {
        string join = "RBET" + "|" + _buyIn;
        Singleton<NetworkController>.Instance.Send(join);

        _root.SetActive(false);
    }

    private void OnEnable()
    {
        // The slider range is the buy-in range divided by offset. With offset 100 and limits 1000
        // and 5000, the slider runs from 10 to 50, and a value of 25 gives a buy-in of 2500.
        slider.minValue = minBuyIn / offset;
        slider.maxValue = maxBuyIn / offset;
        txtMinBuyIn.text = CurrencyHelper.Convert(minBuyIn, 999999, ',', "$");
        txtMaxBuyIn.text = CurrencyHelper.Convert(maxBuyIn, 999999, ',', "$");
        _buyIn = slider.value * offset;
        txtPrize.text = CurrencyHelper.Convert(_buyIn, 999999, ',', "$");
    }

    public void Slider()
    {
        _buyIn = slider.value * offset;
        txtPrize.text = CurrencyHelper.Convert(_buyIn, 999999, ',', "$");
    }
}
