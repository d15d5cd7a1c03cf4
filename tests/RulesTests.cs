/*
 * These tests check hand ranking and currency text with fixed inputs. The assembly attribute turns
 * off parallel test runs for every test class, since the engine tests share static state such as
 * ad counters and PlayerPrefs.
 */
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RulesTests
{
    /// <summary>
    /// Card ids such as "Ah" are separated by single spaces and each is converted with the server
    /// table's ToCard.
    /// </summary>
    internal static Card[] Cards(string ids)
    {
        return ids.Split(' ').Select(GameServerStub.Table.ToCard).ToArray();
    }

    [Theory]
    [InlineData("Ah Kd 9c 7s 3h", HandRaking.HIGH_CARD)]
    [InlineData("Ah Ad 9c 7s 3h", HandRaking.PAIR)]
    [InlineData("Ah Ad 9c 9s 3h", HandRaking.TWO_PAIR)]
    [InlineData("9h 9d 9c 7s 3h", HandRaking.THREE_OF_A_KIND)]
    [InlineData("5h 6d 7c 8s 9h", HandRaking.STRAIGHT)]
    [InlineData("Th Jd Qc Ks Ah", HandRaking.STRAIGHT)]
    [InlineData("2h 9h Jh 4h Kh", HandRaking.FLUSH)]
    [InlineData("9h 9d 9c 3s 3h", HandRaking.FULL_HOUSE)]
    [InlineData("9h 9d 9c 9s 3h", HandRaking.FOUR_OF_A_KIND)]
    [InlineData("5s 6s 7s 8s 9s", HandRaking.STRAIGHT_FLUSH)]
    [InlineData("Ts Js Qs Ks As", HandRaking.ROYAL_FLUSH)]
    public void GetRankingNamesEachFiveCardHand(string hand, HandRaking expected)
    {
        Assert.Equal(expected, AlgorithmPoker.GetRanking(Cards(hand)).type);
    }

    [Theory]
    [InlineData(50f, "$50")]
    [InlineData(12345f, "$12,345")]
    public void FormatGroupsThousands(float number, string expected)
    {
        Assert.Equal(expected, CurrencyHelper.Format(number));
    }

    /// <summary>
    /// Values below 1000 are printed in full. Larger ones are shortened to K, M or B with a comma
    /// as the decimal mark, so 1500 gives "$1,5K", and a whole result drops the decimal, as in
    /// "$3B".
    /// </summary>
    [Theory]
    [InlineData(50f, "$50")]
    [InlineData(500f, "$500")]
    [InlineData(1500f, "$1,5K")]
    [InlineData(2500000f, "$2,5M")]
    [InlineData(3000000000f, "$3B")]
    public void ConvertShortensByRange(float number, string expected)
    {
        Assert.Equal(expected, CurrencyHelper.Convert(number));
    }

    [Fact]
    public void ConvertWithThresholdShortensOnlyAboveIt()
    {
        // With a threshold of 999999, 5000 stays in full with grouping, while 1,200,000 is above
        // it and is shortened to "$1,2M".
        Assert.Equal("$5,000", CurrencyHelper.Convert(5000f, 999999));
        Assert.Equal("$1,2M", CurrencyHelper.Convert(1200000f, 999999));
    }
}
