/*
 * Runs a lucky-spin wheel driven by a server reply. Spin plays a sound and sends a request, and
 * the network controller's OnLuckSpin event calls OnSpin with the result, which sets the prize
 * text, works out a target angle and starts SpinTheWheel. The coroutine turns the wheel along a
 * random animation curve, lighting the cell under the current angle, and then OnFinish shows the
 * win effect and writes the returned balance into the player info.
 */
using DG.Tweening;
using Observer;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SpinManager : MonoBehaviour
{
    [SerializeField] protected Transform wheel;
    [SerializeField] protected List<AnimationCurve> animationCurves;
    [SerializeField] protected int time;
    [SerializeField] protected Animator anim;
    [SerializeField] protected Button m_BtnSpin;
    [SerializeField] protected int m_Speed;
    [SerializeField] protected TextMeshPro txtCoin;
    [SerializeField] protected List<Image> m_Cells;
    [SerializeField] protected List<Sprite> m_LightsOff;
    [SerializeField] protected List<Sprite> m_LightsOn;
    [SerializeField] protected GameObject parent;
    [SerializeField] protected GameObject effect;

    /// <summary>
    /// Blocks a second request while one is running; Spin sets it and only SpinTheWheel's end
    /// clears it.
    /// </summary>
    private bool spinning;
    private float anglePerItem;
    private int itemNumber = 2;
    private float userbalance;

    void Start()
    {
        spinning = false;
        // 30 degrees per cell splits the wheel into 360 / 30 = 12 cells.
        anglePerItem = 30f;
        Singleton<NetworkController>.Instance.OnLuckSpin += OnSpin;
    }

    private void OnEnable()
    {
        effect.SetActive(false);
    }

    private void OnSpin(int index, float money, float userbalance)
    {
        Debug.Log("Money: " + money);
        txtCoin.text = CurrencyHelper.Format(money, ',', "$");
        // The server index is one-based, so index 5 becomes cell 4.
        itemNumber = index - 1;
        this.userbalance = userbalance;
        // With time 3 and cell 4: 1080 + 120 + a random 0 to 30, which lands inside cell 4 after
        // three full turns.
        var angle = 360 * time + itemNumber * anglePerItem + UnityEngine.Random.Range(0, anglePerItem);
        StartCoroutine(SpinTheWheel(5 * time, angle));
    }


    // Update is called once per frame
    void Update()
    {

    }

    public void Spin()
    {
        if (!spinning)
        {
            Singleton<SoundManager>.Instance.Sfx.PlayOneShot("spin");
            spinning = true;
            string text = "LUCKYSPIN|";
            Singleton<NetworkController>.Instance.Send(text);
        }
    }

    IEnumerator SpinTheWheel(float time, float maxAngle)
    {
        anim.SetBool("Spinning", true);
        m_BtnSpin.interactable = false;
        float timer = 0.0f;
        float startAngle = wheel.eulerAngles.z;
        // Stored relative to the start, so adding startAngle back each frame ends on the absolute
        // target.
        maxAngle -= startAngle;

        int animationCurveNumber = UnityEngine.Random.Range(0, animationCurves.Count);
        // The loop lasts time / m_Speed seconds and feeds the curve timer * m_Speed / time,
        // running from 0 to 1.
        while (timer < time / m_Speed)
        {
            //to calculate rotation
            float angle = maxAngle * animationCurves[animationCurveNumber].Evaluate(timer / time * m_Speed);
            wheel.eulerAngles = new Vector3(0.0f, 0.0f, angle + startAngle);
            SetEffect(wheel.eulerAngles.z);
            timer += Time.deltaTime;

            yield return 0;
        }

        // Snaps to the exact target, since the last frame's curve input stays below 1.
        wheel.eulerAngles = new Vector3(0.0f, 0.0f, maxAngle + startAngle);
        spinning = false;
        anim.SetBool("Spinning", false);
        m_BtnSpin.interactable = true;
        OnFinish();
    }

    private void OnFinish()
    {
        Singleton<SoundManager>.Instance.Sfx.PlayOneShot("Win");
        effect.SetActive(true);
        DOVirtual.DelayedCall(3f, () =>
        {
            effect.SetActive(false);
        });
        var myInfo = Singleton<ApiManager>.Instance.Player;
        if (myInfo != null)
        {
            myInfo.gold = (long)userbalance;
            this.PostEvent(EventID.UpdatePlayerInfo);
        }
    }

    private void SetEffect(float angle)
    {
        // Integer division picks the cell, so 95 degrees gives 95 / 30 = 3.
        var cell = (int)angle / (int)anglePerItem;
        m_Cells[cell].sprite = m_LightsOn[cell];
        for (int i = 0; i < m_Cells.Count; i++)
        {
            if (i != cell)
            {
                m_Cells[i].sprite = m_LightsOff[i];
            }
        }
    }


    private void OnDestroy()
    {
        // Checked first because the controller may be gone by the time this object is destroyed.
        if (Singleton<NetworkController>.Instance)
            Singleton<NetworkController>.Instance.OnLuckSpin -= OnSpin;
    }

    public void Close()
    {
        parent.SetActive(false);
    }
}
