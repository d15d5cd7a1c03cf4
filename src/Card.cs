/*
 * Unity asset storing one card's name, sprite, index and card type.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Card", menuName = "")]
public class Card : ScriptableObject
{
    public string name;
    public Sprite img;
    public int index;
    public TypeCard typeCard;
}
