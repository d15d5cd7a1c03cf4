/*
 * Runs a card-guessing round. Each card under the container gets a random suit and sprite, and
 * each pick reveals the next card in child order, doubling the prize for a correct colour or
 * tripling it for a correct suit. A wrong pick leaves the prize unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class GuessingCard : MonoBehaviour
{
    [SerializeField] protected List<Sprite> sprites;
    [SerializeField] protected Transform cardContainer;
    [SerializeField] protected TextMeshProUGUI txtPrize;
    private int index = 0;
    public int prize = 1000;

    private void Start()
    {
        txtPrize.text = prize.ToString();

        for (int i = 0; i < cardContainer.childCount; i++)
        {
            // Range excludes 4, giving 0 to 3, one value per suit; sprites must hold at least four
            // entries in the enum's order.
            int random = Random.Range(0, 4);
            GuessingCardInfo guessingInfo = cardContainer.GetChild(i).GetComponent<GuessingCardInfo>();
            guessingInfo.Type = (TypeGuessCard)random;
            guessingInfo.SetImage(sprites[random]);
        }
    }

    public void PickColor(int color) // pick red of black
    {
        // index never resets, so picks beyond the child count throw from GetChild.
        GuessingCardInfo guessingInfo = cardContainer.GetChild(index).GetComponent<GuessingCardInfo>();
        guessingInfo.IsShow = true;
        index++;

        // Colour 0 wins on the black suits; any other value wins on the red ones.
        if (color == 0)
        {
            if (guessingInfo.Type == TypeGuessCard.SPADES || guessingInfo.Type == TypeGuessCard.CLUBS)
            {
                Debug.Log("Win");
                SetPrize(2);
            }
            else
            {
                Debug.Log("Lose");
            }
        }
        else
        {
            if ((guessingInfo.Type == TypeGuessCard.DIAMONDS || guessingInfo.Type == TypeGuessCard.HEALTHS))
            {
                Debug.Log("Win");
                SetPrize(2);
            }
            else
            {
                Debug.Log("Lose");
            }
        }
    }

    public void PickType(int type)
    {
        GuessingCardInfo guessingInfo = cardContainer.GetChild(index).GetComponent<GuessingCardInfo>();
        guessingInfo.IsShow = true;
        index++;

        // type is compared with the enum's numeric value: 0 CLUBS, 1 DIAMONDS, 2 HEALTHS, 3
        // SPADES.
        if ((int)guessingInfo.Type == type)
        {
            Debug.Log("Win");
            SetPrize(3);
        }
        else
        {
            Debug.Log("Lose");
        }
    }

    private void SetPrize(int number)
    {
        // Example: starting at 1000, a correct colour gives 2000 and then a correct suit gives
        // 6000.
        prize = prize * number;
        txtPrize.text = prize.ToString();
    }
}
