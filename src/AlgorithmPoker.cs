/*
 * Classifies a hand of cards into a HandRaking by sorting on index and testing categories from
 * strongest to weakest, keeping the first that matches. Each category is a static predicate over
 * the sorted array. Because the chain stops at the first hit, weaker tests can be loose: Pair also
 * holds for a full house, but FullHouse is tested first. Only the type field of the result is
 * filled. The predicates read cards[0] and cards[1], so a hand needs at least two cards.
 */
using UnityEngine;
using System.Linq;

public class AlgorithmPoker
{
    /// <summary>
    /// Example: a same-suit hand with indices 12,1,10,13,11 sorts to 1,10,11,12,13 and stops at
    /// ROYAL_FLUSH; a hand 4,4,9,9,13 fails every test above TwoPairs and becomes TWO_PAIR.
    /// </summary>
    public static ResultHandRanking GetRanking(Card[] cards)
    {
        ResultHandRanking resultHandRanking = new ResultHandRanking();
        if(cards != null)
        {
            // Sorting lets the sequence tests compare neighbours; ToArray makes a new array, so
            // the caller's array keeps its order.
            cards = cards.OrderBy(x => x.index).ToArray();
        }

        // 9. ROYAL_FLUSH
        if (RoyalFlush(cards))
        {
            resultHandRanking.type = HandRaking.ROYAL_FLUSH;
        }
        // 8. STRAIGHT_FLUSH
        else if (StraightFlush(cards))
        {
            resultHandRanking.type = HandRaking.STRAIGHT_FLUSH;
        }
        // 7. FOUR_OF_A_KIND
        else if (FourOfAKind(cards))
        {
            resultHandRanking.type = HandRaking.FOUR_OF_A_KIND;
        }
        // 6. FULL_HOUSE
        else if (FullHouse(cards))
        {
            resultHandRanking.type = HandRaking.FULL_HOUSE;
        }
        // 5. FLUSH
        else if (Flush(cards))
        {
            resultHandRanking.type = HandRaking.FLUSH;
        }
        // 4. STRAIGHT
        else if (Straight(cards))
        {
            resultHandRanking.type = HandRaking.STRAIGHT;
        }
        // 3. THREE_OF_A_KIND
        else if (ThreeOfAKind(cards))
        {
            resultHandRanking.type = HandRaking.THREE_OF_A_KIND;
        }
        // 2. TWO_PAIR
        else if (TwoPairs(cards))
        {
            resultHandRanking.type = HandRaking.TWO_PAIR;
        }
        // 1. PAIR
        else if (Pair(cards))
        {
            resultHandRanking.type = HandRaking.PAIR;
        }
        // 0. HIGH_CARD
        else
        {
            resultHandRanking.type = HandRaking.HIGH_CARD;
        }

        return resultHandRanking;
    }

    /// <summary>
    /// True only when all cards share typeCard, the first two indices are 1 and 10, and each later
    /// index is one above the one before, e.g. 1,10,11,12,13.
    /// </summary>
    static bool RoyalFlush(Card[] cards)
    {        
        bool flush = true;
        bool royal = false;

        var first = cards[0];
        foreach (var item in cards)
        {
            if(item.typeCard != first.typeCard)
            {
                flush = false;
                break;
            }
        }

        if (flush)
        {
            royal = (cards[0].index == 1 && cards[1].index == 10) ? true : false;
            for (int i = 2; i < cards.Length; i++)
            {
                if ((cards[i].index - 1 != cards[i - 1].index))
                {
                    royal = false;
                    break;
                }
            }
        }

        return royal;
    }

    /// <summary>
    /// Same-suit cards whose indices rise by exactly one from the first card, e.g. 5,6,7,8,9; the
    /// 1,10..13 case was already taken by RoyalFlush.
    /// </summary>
    static bool StraightFlush(Card[] cards)
    {
       
        bool flush = true;
        bool straight = false;

        var first = cards[0];
        foreach (var item in cards)
        {
            if (item.typeCard != first.typeCard)
            {
                flush = false;
                break;
            }
        }

        if (flush)
        {
            straight = true;
            for (int i = 1; i < cards.Length; i++)
            {
                if ((cards[i].index - 1 != cards[i - 1].index))
                {
                    straight = false;
                    break;
                }
            }
        }

        return straight;
    }

    static bool FourOfAKind(Card[] cards)
    {
        bool includeFour = false;

        var four = cards.GroupBy(x => x.index)
            .Any(x => x.Count() == 4);

        if (four) 
        { 
            includeFour = true; 
        }

        return includeFour;
    }

    /// <summary>
    /// Needs one index group of exactly three and another of exactly two, e.g. 7,7,7,13,13; the
    /// counts differ, so the groups are always distinct.
    /// </summary>
    static bool FullHouse(Card[] cards)
    {
        bool includeFullHouse = false;

        var three = cards.GroupBy(x => x.index)
            .Any(x => x.Count() == 3);

        if (three)
        {
            var two = cards.GroupBy(x => x.index)
            .Any(x => x.Count() == 2);

            if (two) 
            { 
                includeFullHouse = true; 
            }
        }

        return includeFullHouse;
    }

    static bool Flush(Card[] cards)
    {
        bool flush = true;

        var first = cards[0];
        foreach (var item in cards)
        {
            if (item.typeCard != first.typeCard)
            {
                flush = false;
                break;
            }
        }

        return flush;
    }

    /// <summary>
    /// When the hand starts 1,10 it checks the rest rise from 10, so 1,10,11,12,13 passes;
    /// otherwise every neighbour must differ by one, so 1,2,3,4,5 passes through the else branch.
    /// </summary>
    static bool Straight(Card[] cards)
    {
        bool straight = true;

        if (cards[0].index == 1 && cards[1].index == 10)
        {
            for (int i = 2; i < cards.Length; i++)
            {
                if (cards[i].index - 1 != cards[i - 1].index)
                {
                    straight = false;
                    break;
                }
            }
        }
        else
        {
            for (int i = 1; i < cards.Length; i++)
            {
                if (cards[i].index - 1 != cards[i - 1].index)
                {
                    straight = false;
                    break;
                }
            }
        }

        return straight;
    }

    static bool ThreeOfAKind(Card[] cards)
    {
        bool includeThree = false;

        var three = cards.GroupBy(x => x.index)
            .Any(x => x.Count() == 3);
        if (three)
        {
            includeThree = true; 
        }

        return includeThree;
    }

    /// <summary>
    /// Keeps index groups of exactly two, then regroups them under one always-true key, so that
    /// single group's size is the number of pairs; 4,4,9,9,13 gives two pairs and returns true.
    /// </summary>
    static bool TwoPairs(Card[] cards)
    {
        bool includeTwoPairs = false;

        var twoPair = cards.GroupBy(x => x.index)
            .Where(x => x.Count() == 2)
            .GroupBy(x => x.Count() == 2)
            .Any(x => x.Count() == 2);
        if (twoPair) 
        { 
            includeTwoPairs = true; 
        }

        return includeTwoPairs;
    }

    /// <summary>
    /// Any index seen exactly twice; larger groups do not count.
    /// </summary>
    static bool Pair(Card[] cards)
    {
        bool includePair = false;

        var pair = cards.GroupBy(x => x.index)
            .Any(x => x.Count() == 2);
        if (pair) { includePair = true; }

        return includePair;
    }
}
