using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ranks each player's cards by hand type.
/// </summary>
public class AlgorithmPlayerRanking
{    
    public static int GetPlayerWinner(List<ListCard> players)
    {
        int win = -1;
        List<ResultHandRanking> results = new List<ResultHandRanking>();
             
        for(int i = 0; i < players.Count; i++)
        {
            Card[] cards = players[i].cards;
            results.Add(AlgorithmPoker.GetRanking(cards));
        }

        // Orders results by hand type, highest first, and logs the best type; the returned index
        // stays -1.
        var counts = results.OrderByDescending(c => (int)c.type);
        Debug.Log(counts.FirstOrDefault().type);

        return win;
    }
}
