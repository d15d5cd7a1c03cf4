/*
 * Inspector-edited asset holding a list of CardData; GetCard scans it in order and returns the
 * first entry whose Id equals the argument, or null if none does. Each CardData pairs a name and
 * id code with a sprite, all readable and writable through properties.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardConfig : ScriptableObject
{
    [SerializeField]
    private List<CardData> _cards = new List<CardData>();
    public List<CardData> Cards { get { return _cards; } }

    public CardData GetCard(string id)
    {
        int length = _cards.Count;
        for (int i = 0; i < length; i++)
        {
            bool validID = _cards[i].Id == id;
            if (validID)
            {
                return _cards[i];
            }
        }
        return null;
    }
}

[System.Serializable]
public class CardData
{
    [SerializeField] protected string _name;
    [SerializeField] protected string _idCode;
    [SerializeField] protected Sprite _sprite;

    public string Name
    {
        set { _name = value; }
        get { return _name; }
    }
    public string Id
    {
        set { _idCode = value; }
        get { return _idCode; }
    }
    public Sprite Sprite
    {
        set { _sprite = value; }
        get { return _sprite; }
    }
}
