/*
 * Serializable record of one index, a Card array and an int array.
 */
using UnityEngine;

[System.Serializable]
public class ListCard
{
    public int index;
    public Card[] cards;
    public int[] indexCards;
}
