/*
 * Holds the table layout: an array of seats plus a dealer seat, each ChairData being a set of
 * Transforms whose world positions mark where chairs, cards, coins, players and winners go. Awake
 * hides the objects under this one and numbers the seats. Setting Sit on a seat hides its chair
 * marker when true and shows it when false.
 */
using UnityEngine;

public class ChainHandler : MonoBehaviour
{
    [SerializeField] protected ChairData[] _chains;
    [SerializeField] protected ChairData _dealer;

    public ChairData[] Chains
    {
        get { return _chains; }
    }
    public ChairData Dealer
    {
        get { return _dealer; }
    }

    private void Awake()
    {
        // Deactivates only grandchildren; the direct children stay active.
        int siblingCount = this.transform.childCount;
        for(int i = 0; i < siblingCount; i++)
        {
            Transform group = this.transform.GetChild(i);
            for (int j = 0; j < group.childCount; j++)
            {
                group.GetChild(j).gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < _chains.Length; i++)
        {
            // Seats are numbered from 1 in array order; the dealer is not numbered and keeps 0.
            _chains[i].Index = i + 1;
        }
    }
}

[System.Serializable]
public class ChairData
{
    [SerializeField] Transform _posChain;
    [SerializeField] Transform _posCard;
    [SerializeField] Transform _posDealer;
    [SerializeField] Transform _posCoin;
    [SerializeField] Transform _posPlayer;
    [SerializeField] Transform _posWiner;

    public Vector3 PosChair { get { return _posChain.position; } }
    public Vector3 PosCard { get { return _posCard.position; } }
    public Vector3 PosDealer { get { return _posDealer.position; } }
    public Vector3 PosCoin { get { return _posCoin.position; } }
    public Vector3 PosPlayer { get { return _posPlayer.position; } }
    public Vector3 PosWiner { get { return _posWiner.position; } }

    public bool Sit { set { _posChain.gameObject.SetActive(!value); } }
    public int Index { set; get; }
}
