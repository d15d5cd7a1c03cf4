/*
 * These tests parse server messages, already split on '|', into the game's data classes. Each test
 * builds one message by hand and checks the fields read from their positions. Within a field, list
 * entries are separated by '-' and their parts by ','.
 */
using System.Linq;
using Xunit;

public class ParserTests
{
    /// <summary>
    /// Splitting on '|' gives the same field array that Command passes to onReceiveData.
    /// </summary>
    private static string[] Msg(string payload) { return payload.Split('|'); }

    [Fact]
    public void JoinTableDataReadsTheTableAndOpponents()
    {
        // The opponent list holds entries for seat 3 and seat 5. The seat 3 entry matches the
        // player's own seat, so only Bob at seat 5 becomes an opponent. With no fields after the
        // list, playing stays false.
        var data = new JoinTableData(Msg("j|0|x|3|9000|2000|Ann|x|T1|50|100|1000|5000|3,2000,Ann,0,,0,0-5,1500.5,Bob,1,,0,0"));

        Assert.Equal(3, data.mine.num_seat);
        Assert.Equal(2000f, data.mine.user_buy_money);
        Assert.Equal("Ann", data.mine.user_nick_name);
        Assert.Equal(50, data.small_blind);
        Assert.Equal(5000f, data.max_buy);
        var other = Assert.Single(data.opponents);
        Assert.Equal(5, other.num_seat);
        Assert.Equal("Bob", other.user_nick_name);
        Assert.Equal(1500.5f, other.user_buy_money);
        Assert.False(data.playing);
    }

    [Fact]
    public void JoinTableDataWithARunningHandReadsDealerPotAndCards()
    {
        // The fields after the opponent list mark a hand in progress and give the dealer seat, the
        // pot, the table cards and the countdown. The list holds only the player's own seat, so
        // opponents is empty.
        var data = new JoinTableData(Msg("j|0|x|3|9000|2000|Ann|x|T1|50|100|1000|5000|3,2000,Ann,0,,0,0|5|300|Ah,Kd,2c|5|3|12"));

        Assert.True(data.playing);
        Assert.Equal(5, data.dealer_station);
        Assert.Equal(300f, data.table_all_money);
        Assert.Equal(new[] { "Ah", "Kd", "2c" }, data.tableCards);
        Assert.Equal(12f, data.count_down);
        Assert.Empty(data.opponents);
    }

    [Fact]
    public void SHCardDataReadsSeatsAmountsAndOwnCards()
    {
        // The blinds come as seat,amount pairs: the small blind is 950 from seat 2 and the big
        // blind 900 from seat 3.
        var data = new SHCardData(Msg("SHCARD|1|2|3|2,950-3,900|15|150|Ah,Kd|x|x|77"));

        Assert.Equal(1, data.dealerSeat);
        Assert.Equal(950f, data.UserSmallMoney);
        Assert.Equal(900f, data.UserBiglMoney);
        Assert.Equal(new[] { "Ah", "Kd" }, data.mineCard);
        Assert.Equal(77L, data.gameCode);
    }

    [Fact]
    public void SHStarDataReadsTheAllowedActions()
    {
        // Each action is a code,money pair. The asserts expect code 1 to read as Call, 4 as
        // RaiseAllIn and 5 as Fold, with the money kept per action.
        var data = new SHStarData(Msg("SHSTAR|2|1,50-4,200-5,0|150"));

        Assert.Equal(2, data.seatCurrent);
        Assert.Equal(new[] { DoWhat.Call, DoWhat.RaiseAllIn, DoWhat.Fold }, data.Action.Select(a => a.doWhat));
        Assert.Equal(200f, data.Action[1].money);
        Assert.Equal(150f, data.table_all_money);
    }

    [Fact]
    public void SHCallDataReadsTheAction()
    {
        // The action code 4 reads as RaiseAllIn here too, followed by the seat, the call amount,
        // the remaining buy-in and the table total.
        var data = new SHCallData(Msg("SHCALL|4|2|300|0|750"));

        Assert.Equal(DoWhat.RaiseAllIn, data.doWhat);
        Assert.Equal(2, data.seat);
        Assert.Equal(300f, data.call_money);
        Assert.Equal(0f, data.user_buy_money);
        Assert.Equal(750f, data.all_money_table);
    }

    [Fact]
    public void ShoverDataPutsTheBiggestWinFirst()
    {
        // Seat 2's entry carries the larger amounts, so it is listed first even though it appears
        // second in the message.
        var data = new ShoverData(Msg("SHOVER|1,0,800,2,Ah,Kd-2,400,1400,3,9c,9d"));

        Assert.Equal(new[] { 2, 1 }, data.Result.Select(r => r.user_station));
        Assert.Equal(new[] { "9c", "9d" }, data.Result[0].cards);
        Assert.Equal(3, data.Result[0].card_code);
    }
}
