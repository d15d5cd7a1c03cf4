/*
 * Scene singleton exposing the inspector-assigned list of Card objects read-only.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardsManager : Singleton<CardsManager>
{
    [SerializeField] protected List<Card> cards;

    public List<Card> Cards
    {
        get { return this.cards; }
    }
}
