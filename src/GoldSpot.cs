/*
 * Sets up a prize board. It lists how many spots carry each prize value, shuffles the values,
 * spawns one clickable spot per value, and keeps a running total as spots report their values
 * through CheckValue. Value 0 means stop and value 1 doubles the total.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GoldSpot : MonoBehaviour
{
    [SerializeField] protected GameObject m_SpotPrefab;
    [SerializeField] protected Transform m_SpotContainer;
    [SerializeField] protected GameObject m_PricePrefab;
    [SerializeField] protected Transform m_PriceContainer;
    [SerializeField] protected TextMeshProUGUI m_PriceText;
    [SerializeField] protected int[] prices = new int[15];
    private int priceTotal = 0;

    private void Start()
    {
        // Runs before the shuffle, so legend rows follow the order in which values first appear in
        // the inspector array.
        DisplayPriceList();

        // Fisher–Yates shuffle; Random.Range with int arguments excludes the upper bound, so j
        // runs from 0 to i-1.
        for (int i = prices.Length; i > 1; i--)
        {
            int j = UnityEngine.Random.Range(0, i); // return a ngau nhien tu 0 den i
            int tmp = prices[j];
            prices[j] = prices[i - 1];
            prices[i - 1] = tmp;
        }
        InstantiateSpot();
    }

    private void InstantiateSpot()
    {
        for (int i = 0; i < prices.Length; i++)
        {
            GameObject go = Instantiate(m_SpotPrefab, m_SpotContainer, false);
            Spot spot = go.GetComponent<Spot>();
            spot.Price = prices[i];
        }
    }

    private void DisplayPriceList()
    {
        // GroupBy keeps first-appearance order, and grouping on the string form gives the same
        // groups as grouping on the value. Example: {5,1,5,0} gives rows "2 x 5$", "1 x x2 Prize"
        // and "1 x Stop" with styles P0, P1 and P2.
        List<List<int>> priceList = prices.GroupBy(x => x.ToString()).Select(x => x.ToList()).ToList();

        for (int i = 0; i < priceList.Count; i++)
        {
            GameObject go = Instantiate(m_PricePrefab, m_PriceContainer, false);
            TextMeshProUGUI priceText = go.GetComponent<TextMeshProUGUI>();

            if (priceList[i][0] == 1)
            {
                priceText.text = priceList[i].Count + " x <style=P" + i + ">x2 Prize</style>";
                continue;
            }
            else
            {
                if (priceList[i][0] == 0)
                {
                    priceText.text = priceList[i].Count + " x <style=P" + i + ">Stop</style>";
                    continue;
                }
            }

            if (priceList[i][0] != 1 && priceList[i][0] != 0)
            {
                priceText.text = priceList[i].Count + " x <style=P" + i + ">" + priceList[i][0] + "$</style>";
            }
        }
    }

    public void CheckValue(int value)
    {
        // Zero leaves the total unchanged.
        if (value == 0)
        {
            Debug.Log("Done");
        }
        else
        {
            if (value == 1)
            {
                // Adding the total to itself doubles it; for example, 30 becomes 60.
                SetPriceValue(priceTotal);
            }
            else
            {
                SetPriceValue(value);
            }
        }
    }

    private void SetPriceValue(int price)
    {
        priceTotal += price;
        m_PriceText.text = priceTotal + " $";
    }
}
