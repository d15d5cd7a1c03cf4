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

        // Orders results by hand type, highest first, logs the best type and returns the index of
        // the player who holds it (the first such player on a tie).
        var ranked = results.OrderByDescending(c => c.type);
        Debug.Log(ranked.FirstOrDefault().type);
        win = results.IndexOf(ranked.FirstOrDefault());

        return win;
    }
}
