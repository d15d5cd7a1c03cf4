// Part of the game server stand-in: the one table (level 1: blinds 50/100, buy-in 1000 to 5000,
// 8 seats), the hands played at it, and the robot that sits with a player who is alone. Hand
// ranks come from the project's AlgorithmPoker, the winner from AlgorithmPlayerRanking.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GameServerStub
{
    public class Table
    {
        public const int TableId = 1, SmallBlind = 50, BigBlind = 100, MinBuy = 1000, MaxBuy = 5000, SeatCount = 8, RobotBuyIn = 2000;

        /// <summary>The pacing of the table, in seconds; tests make it short.</summary>
        public float TurnSeconds = 15, DealPause = 3, RobotPause = 1, HandPause = 6, JoinPause = 2;

        private class Seat
        {
            public Player Player;
            public Account Account;
            public bool InHand, Folded, Acted;
            public float Round, Put;
            public string[] Cards = new string[0];
            public float Stack { get { return (float)Player.UserBuyMoney; } set { Player.UserBuyMoney = value; } }
            public bool Live { get { return InHand && !Folded; } }
            public bool CanAct { get { return Live && Stack > 0; } }
        }

        private readonly GameServer _server;
        private readonly Seat[] _seats = new Seat[SeatCount + 1];
        private readonly List<string> _board = new List<string>();
        private readonly System.Random _random = new System.Random();
        private List<string> _deck = new List<string>();
        private int _dealer, _sb, _bb, _turn;
        private float _currentBet, _deadMoney;
        private long _gameCode;
        private bool _playing;
        private DateTime _due = DateTime.MaxValue;
        private Action _pending;

        public Table(GameServer server) { _server = server; }

        private IEnumerable<Seat> Taken { get { return _seats.Where(s => s != null); } }
        private float Pot { get { return Taken.Sum(s => s.Put) + _deadMoney; } }
        private static string N(float value) { return value.ToString(CultureInfo.InvariantCulture); }

        private void Schedule(float seconds, Action action)
        {
            _due = DateTime.Now.AddSeconds(seconds);
            _pending = action;
        }

        public void Tick()
        {
            if (_pending == null || DateTime.Now < _due) return;
            Action action = _pending;
            _pending = null;
            action();
        }

        public void Broadcast(string message)
        {
            foreach (Seat s in Taken) s.Player.SendString(message);
        }

        private Seat SeatOf(Player player) { return Taken.FirstOrDefault(s => s.Player == player); }

        // ---- seats ----

        public void Join(Player player, Account account, float buyIn)
        {
            int free = Enumerable.Range(1, SeatCount).FirstOrDefault(i => _seats[i] == null);
            int error = account == null ? 4 : SeatOf(player) != null ? 5 : buyIn < MinBuy || buyIn > MaxBuy ? 1 : buyIn > account.Info.gold ? 2 : free == 0 ? 3 : 0;
            if (error != 0)
            {
                player.SendString(EventNetwork.JOIN_TABLE + "|" + error);
                return;
            }
            account.Info.gold -= (long)buyIn;
            Seat seat = Sit(player, free, buyIn);
            seat.Account = account;
            string message = EventNetwork.JOIN_TABLE + "|0|" + TableId + "|" + free + "|" + account.Info.gold + "|" + N(buyIn) + "|" + player.UserNickName + "|0|" + TableId +
                "|" + SmallBlind + "|" + BigBlind + "|" + MinBuy + "|" + MaxBuy + "|" +
                string.Join("-", Taken.Select(s => s.Player.UserStation + "," + (int)s.Stack + "," + s.Player.UserNickName + "," + s.Player.UserAvaterId + ",," + (int)s.Put + "," + (s.Folded ? 1 : 0)));
            if (_playing) message += "|" + _dealer + "|" + N(Pot) + "|" + string.Join(",", _board) + "|" + _sb + "|" + _bb + "|" + N(TurnSeconds);
            player.SendString(message);
            foreach (Seat s in Taken.Where(s => s != seat)) s.Player.SendString(JoinedMessage(seat));

            if (Taken.Count() == 1) Schedule(JoinPause, AddRobot);
            else MaybeStart();
        }

        private Seat Sit(Player player, int index, float buyIn)
        {
            player.TableIndex = TableId;
            player.UserStation = index;
            player.UserBuyMoney = buyIn;
            _seats[index] = new Seat { Player = player };
            return _seats[index];
        }

        private static string JoinedMessage(Seat seat)
        {
            return EventNetwork.PLAYER_JOIN_TABLE + "|" + seat.Player.UserStation + "|" + (int)seat.Stack + "|" + seat.Player.UserNickName + "|" + seat.Player.UserAvaterId;
        }

        private static string SatDown(Seat seat)
        {
            return EventNetwork.SSITDOWN + "|" + seat.Player.UserStation + "|" + N(seat.Stack) + "|" + seat.Player.UserNickName + "|" + seat.Player.UserAvaterId;
        }

        private static string OutOfChips(Seat seat)
        {
            return EventNetwork.SHYOUP + "|1|" + seat.Player.UserStation + "|" + (seat.Account != null ? seat.Account.Info.gold : 0);
        }

        private void AddRobot()
        {
            int free = Enumerable.Range(1, SeatCount).FirstOrDefault(i => _seats[i] == null);
            if (free == 0 || !Taken.Any(s => s.Player.IsRobot == 0) || Taken.Any(s => s.Player.IsRobot == 1)) return;
            var robot = new Player(0) { IsRobot = 1, UserNickName = "Robot", UserAvaterId = "0" };
            Seat seat = Sit(robot, free, RobotBuyIn);
            Broadcast(JoinedMessage(seat));
            MaybeStart();
        }

        public void Leave(Player player, bool answer)
        {
            Seat seat = SeatOf(player);
            if (seat == null) return;
            int index = player.UserStation;
            if (_playing && seat.Live)
            {
                seat.Folded = true;
                Broadcast(EventNetwork.SHCALL + "|" + (int)DoWhat.Fold + "|" + index + "|0|" + N(seat.Stack) + "|" + N(Pot));
            }
            _deadMoney += seat.Put;
            _seats[index] = null;
            if (seat.Account != null) seat.Account.Info.gold += (long)seat.Stack;
            player.TableIndex = -1;
            player.UserBuyMoney = 0;
            if (answer) player.SendString(EventNetwork.MINE_LEAVE + "|" + TableId + "|" + index + "|" + (seat.Account != null ? seat.Account.Info.gold : 0));
            Broadcast(EventNetwork.OTHER_LEAVE + "|" + TableId + "|" + index);

            if (!Taken.Any(s => s.Player.IsRobot == 0))
            {
                for (int i = 1; i <= SeatCount; i++) _seats[i] = null;
                _playing = false;
                _pending = null;
                return;
            }
            if (!_playing) return;
            if (Taken.Count(s => s.Live) == 1) Showdown();
            else if (_turn == index) Advance(index);
        }

        public void Rebuy(Player player, Account account, float buyIn)
        {
            Seat seat = SeatOf(player);
            if (seat == null || seat.Stack > 0 || (_playing && seat.InHand)) return;
            if (account == null || buyIn < MinBuy || buyIn > MaxBuy || buyIn > account.Info.gold)
            {
                player.SendString(OutOfChips(seat));
                return;
            }
            account.Info.gold -= (long)buyIn;
            seat.Stack = buyIn;
            Broadcast(SatDown(seat));
            MaybeStart();
        }

        private void MaybeStart()
        {
            if (!_playing && Taken.Count(s => s.Stack > 0) >= 2) Schedule(JoinPause, StartHand);
        }

        // ---- a hand ----

        private int Next(int from, Func<Seat, bool> which)
        {
            for (int step = 1; step <= SeatCount; step++)
            {
                int i = (from + step - 1) % SeatCount + 1;
                if (_seats[i] != null && which(_seats[i])) return i;
            }
            return 0;
        }

        private void StartHand()
        {
            if (_playing || Taken.Count(s => s.Stack > 0) < 2) return;
            _playing = true;
            _gameCode++;
            _deadMoney = 0;
            _board.Clear();
            _deck = (from rank in "A23456789TJQK" from suit in "shdc" select "" + rank + suit).OrderBy(c => _random.Next()).ToList();
            Broadcast(EventNetwork.SHOLDEMSTART + "|" + _gameCode);
            foreach (Seat s in Taken)
            {
                s.InHand = s.Stack > 0;
                s.Folded = s.Acted = false;
                s.Round = s.Put = 0;
                s.Cards = s.InHand ? Draw(2) : new string[0];
            }
            _dealer = Next(_dealer, s => s.InHand);
            _sb = Next(_dealer, s => s.InHand);
            _bb = Next(_sb, s => s.InHand);
            Put(_seats[_sb], SmallBlind);
            Put(_seats[_bb], BigBlind);
            _currentBet = Taken.Max(s => s.Round);

            string stacks = string.Join("-", Taken.Where(s => s.InHand).Select(s => s.Player.UserStation + "," + N(s.Stack)));
            foreach (Seat s in Taken.Where(s => s.InHand))
                s.Player.SendString(EventNetwork.SHCARD + "|" + _dealer + "|" + _sb + "|" + _bb + "|" + stacks + "|" + N(TurnSeconds) + "|" + N(Pot) + "|" + string.Join(",", s.Cards) + "|0|0|" + _gameCode);
            SendCardCodes();
            _turn = 0;
            int first = Next(_bb, s => s.CanAct && (!s.Acted || s.Round < _currentBet));
            Schedule(DealPause, () => Turn(EventNetwork.SHSTAR, first));
        }

        private string[] Draw(int count)
        {
            string[] cards = _deck.Take(count).ToArray();
            _deck.RemoveRange(0, count);
            return cards;
        }

        private void Put(Seat seat, float amount)
        {
            amount = Math.Min(amount, seat.Stack);
            seat.Stack -= amount;
            seat.Round += amount;
            seat.Put += amount;
        }

        private void Turn(string message, int seat)
        {
            _turn = seat;
            Seat s = _seats[seat];
            if (s == null) return;
            float toCall = _currentBet - s.Round;
            var actions = new List<string>();
            if (toCall > 0 && toCall >= s.Stack) actions.Add((int)DoWhat.RaiseAllIn + "," + N(s.Stack));
            else if (toCall > 0)
            {
                actions.Add((int)DoWhat.Call + "," + N(toCall));
                actions.Add((int)DoWhat.RaiseAllIn + "," + N(Math.Min(s.Stack, toCall + BigBlind)));
            }
            else
            {
                actions.Add((int)DoWhat.Check + ",0");
                actions.Add((int)(_currentBet == 0 ? DoWhat.Bet : DoWhat.RaiseAllIn) + "," + N(Math.Min(s.Stack, BigBlind)));
            }
            actions.Add((int)DoWhat.Fold + ",0");
            Broadcast(message + "|" + seat + "|" + string.Join("-", actions) + "|" + N(Pot));
            if (s.Player.IsRobot == 1) Schedule(RobotPause, () => Act(s.Player, toCall > 0 ? DoWhat.Call : DoWhat.Check, toCall));
            else Schedule(TurnSeconds + 2, () => Act(s.Player, DoWhat.Fold, 0));
        }

        public void Act(Player player, DoWhat what, float money)
        {
            Seat s = SeatOf(player);
            if (!_playing || s == null || player.UserStation != _turn) return;
            float toCall = _currentBet - s.Round;
            float put = 0;
            if (what == DoWhat.Check && toCall > 0) what = DoWhat.Call;
            if (what == DoWhat.Fold) s.Folded = true;
            else if (what == DoWhat.Call) put = Math.Min(toCall, s.Stack);
            else if (what == DoWhat.Bet || what == DoWhat.RaiseAllIn) put = Math.Min(s.Stack, Math.Max(money, Math.Min(s.Stack, toCall + BigBlind)));
            Put(s, put);
            s.Acted = true;
            if (s.Round > _currentBet)
            {
                _currentBet = s.Round;
                foreach (Seat other in Taken.Where(o => o != s)) other.Acted = false;
            }
            Broadcast(EventNetwork.SHCALL + "|" + (int)what + "|" + player.UserStation + "|" + N(put) + "|" + N(s.Stack) + "|" + N(Pot));
            Advance(player.UserStation);
        }

        private void Advance(int from)
        {
            _turn = 0;
            if (Taken.Count(s => s.Live) <= 1)
            {
                Showdown();
                return;
            }
            int next = Next(from, s => s.CanAct && (!s.Acted || s.Round < _currentBet));
            if (next == 0 || (Taken.Count(s => s.CanAct) == 1 && _seats[next].Round >= _currentBet)) NextStreet();
            else Turn(EventNetwork.SHDOWT, next);
        }

        private void NextStreet()
        {
            foreach (Seat s in Taken)
            {
                s.Round = 0;
                s.Acted = false;
            }
            _currentBet = 0;
            if (_board.Count == 5)
            {
                Showdown();
                return;
            }
            string[] cards = Draw(_board.Count == 0 ? 3 : 1);
            _board.AddRange(cards);
            Broadcast(EventNetwork.SHALLC + "|" + string.Join(",", cards));
            SendCardCodes();
            if (Taken.Count(s => s.CanAct) <= 1) Schedule(DealPause, NextStreet);
            else Turn(EventNetwork.SHSTAR, Next(_dealer, s => s.CanAct));
        }

        private void Showdown()
        {
            _playing = false;
            _turn = 0;
            List<Seat> live = Taken.Where(s => s.Live).ToList();
            List<Seat> putters = Taken.Where(s => s.InHand).OrderByDescending(s => s.Put).ToList();
            if (putters.Count > 1 && putters[0].Put > putters[1].Put)
            {
                float back = putters[0].Put - putters[1].Put;
                putters[0].Put -= back;
                putters[0].Stack += back;
            }
            float pot = Pot;
            Seat winner = live[0];
            if (live.Count > 1)
            {
                var hands = live.Select(s => new ListCard { index = s.Player.UserStation, cards = Best(s.Cards.Concat(_board)) }).ToList();
                winner = live[AlgorithmPlayerRanking.GetPlayerWinner(hands)];
            }
            winner.Stack += pot;
            Broadcast(EventNetwork.SHOVER + "|" + string.Join("-", live.Select(s =>
                s.Player.UserStation + "," + N(s == winner ? pot : 0) + "," + N(s.Stack) + "," + Code(s) + "," + string.Join(",", s.Cards))));
            foreach (Seat s in Taken)
            {
                s.InHand = false;
                s.Put = 0;
                if (s.Stack > 0) continue;
                if (s.Player.IsRobot == 1)
                {
                    s.Stack = RobotBuyIn;
                    Broadcast(SatDown(s));
                }
                else Broadcast(OutOfChips(s));
            }
            _deadMoney = 0;
            Schedule(HandPause, StartHand);
        }

        // ---- hand ranks ----

        private void SendCardCodes()
        {
            foreach (Seat s in Taken.Where(s => s.Live && s.Player.IsRobot == 0))
                s.Player.SendString(EventNetwork.CARDCODE + "|" + Code(s));
        }

        /// <summary>PlayerHandler's card code (1 high card ... 9 straight flush) of the hand so far.</summary>
        private int Code(Seat s)
        {
            List<string> cards = s.Cards.Concat(_board).ToList();
            HandRaking type;
            if (cards.Count >= 5) type = AlgorithmPoker.GetRanking(Best(cards)).type;
            else type = cards.GroupBy(c => c[0]).Any(g => g.Count() > 1) ? HandRaking.PAIR : HandRaking.HIGH_CARD;
            return Math.Min((int)type + 1, 9);
        }

        /// <summary>The best five of the cards, by AlgorithmPoker's hand type.</summary>
        private static Card[] Best(IEnumerable<string> ids)
        {
            Card[] all = ids.Select(ToCard).ToArray();
            Card[] best = null;
            HandRaking bestType = HandRaking.HIGH_CARD;
            int n = all.Length;
            for (int mask = 0; mask < 1 << n; mask++)
            {
                if (CountBits(mask) != 5) continue;
                Card[] five = Enumerable.Range(0, n).Where(i => (mask & 1 << i) != 0).Select(i => all[i]).ToArray();
                HandRaking type = AlgorithmPoker.GetRanking(five).type;
                if (best == null || type > bestType)
                {
                    best = five;
                    bestType = type;
                }
            }
            return best;
        }

        private static int CountBits(int mask)
        {
            int count = 0;
            for (; mask != 0; mask &= mask - 1) count++;
            return count;
        }

        public static Card ToCard(string id)
        {
            Card card = UnityEngine.ScriptableObject.CreateInstance<Card>();
            card.name = id;
            card.index = "A23456789TJQK".IndexOf(id[0]) + 1;
            card.typeCard = (TypeCard)"shdc".IndexOf(id[1]);
            return card;
        }
    }
}
