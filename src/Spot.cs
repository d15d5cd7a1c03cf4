/*
 * A clickable prize spot that hides itself when clicked and reports its Price to the scene's
 * GoldSpot.
 */
using UnityEngine;
using UnityEngine.UI;

public class Spot : MonoBehaviour
{
    private int price;
    public int Price
    {
        get
        {
            return price;
        }
        set
        {
            price = value;
        }
    }

    private Button btnSpot;

    private void Start()
    {
        btnSpot = GetComponent<Button>();
        btnSpot.onClick.AddListener(() => Click());
    }

    private void Click()
    {
        Debug.Log("Price: " + Price);

        // Scaling to zero hides the spot without destroying it.
        transform.localScale = Vector3.zero;

        FindObjectOfType<GoldSpot>().CheckValue(Price);
    }
}
