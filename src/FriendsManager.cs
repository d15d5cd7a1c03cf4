/*
 * Fills a scroll list with ten friend rows separated by line prefabs each time it is shown, and
 * empties it when hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendsManager : MonoBehaviour
{
    [SerializeField] protected GameObject itemPref;
    [SerializeField] protected GameObject linePref;
    [SerializeField] protected Transform content;

    void OnEnable()
    {
        GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
        DisplayFriends();
    }

    void DisplayFriends()
    {
        for (int i = 0; i < 10; i++)
        {
            if (i != 0)
            {
                Instantiate(linePref, content, false);
            }

            Instantiate(itemPref, content, false);
        }
    }

    void OnDisable()
    {
        // Destroying all children here keeps the next OnEnable from adding ten more rows on top of
        // the old ones.
        foreach (Transform child in content)
        {
            Destroy(child.gameObject);
        }
    }
}
