/*
 * Reads an SHCARD message into dealer and blind seats, countdown, pot, game code, own cards and a
 * per-seat amount list that UserSmallMoney and UserBiglMoney look up.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class SHCardData {

    public class AvailabeAmount
    {
        public int seat;
        public float availabeAmount;

        public AvailabeAmount(int seat, float availabeAmount) {
            this.seat = seat;
            this.availabeAmount = availabeAmount;
        }
    }

    public float tableAllMoney;

	public int countDown;
	public int seatSmallBind ;
	public int seatBigBind ;
    public int dealerSeat;
    public long gameCode;

	public string[] mineCard;
	protected List<AvailabeAmount> _userAvailabeAmount = new List<AvailabeAmount>();

	/// <summary>
	/// Indexes 1 to 7 and 10 are read; 8 and 9 are skipped.
	/// </summary>
	public SHCardData(string[] Rstr) {
		dealerSeat = int.Parse(Rstr[1]);
		seatSmallBind = int.Parse(Rstr[2]);
		seatBigBind = int.Parse(Rstr[3]);
		countDown = int.Parse(Rstr[5]);
		tableAllMoney = float.Parse(Rstr[6]);
		gameCode = long.Parse (Rstr [10]);
		mineCard = Rstr[7].Split(',');

        // Field 4 holds "seat,amount" pairs joined by '-': "3,100-5,200" gives two entries, and
        // with seatSmallBind 3, UserSmallMoney returns 100.
        string[] splitAmount = Rstr[4].Split('-');
        for (int i = 0; i < splitAmount.Length; i++) {
            string[] item = splitAmount[i].Split(',');
            int seat = int.Parse(item[0]);
            float amount = float.Parse(item[1]);
            var avaAmount = new AvailabeAmount(seat, amount);
            _userAvailabeAmount.Add(avaAmount);        
        }
    }

    /// <summary>
    /// Returns a new array each call, so adding to or removing from it does not affect the stored
    /// list.
    /// </summary>
    public AvailabeAmount[] Money {
        get {
            return _userAvailabeAmount.ToArray();
        }        
    }

    /// <summary>
    /// A linear scan returns the first matching seat's amount; a seat not in the list gives 0, the
    /// same as a real zero.
    /// </summary>
    protected float GetAmount(int seat) {
        for (int i = 0, l = _userAvailabeAmount.Count; i < l; i++) {
            if (_userAvailabeAmount[i].seat == seat) {
                return _userAvailabeAmount[i].availabeAmount;
            }
        }
        return 0;
    }
    
    public float UserSmallMoney {
        get {
            return GetAmount(seatSmallBind);
        }
    }

    public float UserBiglMoney {
        get {
            return GetAmount(seatBigBind);
        }
    }
}
