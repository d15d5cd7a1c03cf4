/*
 * Defines DoWhatAction, a DoWhat code with an amount that SHDowtData also uses, and parses an
 * SHSTAR message into the current seat, an action list and the table total.
 */
using System.Collections.Generic;

public class DoWhatAction
{
    public DoWhat doWhat;
    public float money;

    public DoWhatAction(DoWhat doWhat, float money)
    {
        this.doWhat = doWhat;
        this.money = money;
    }
}

public class SHStarData
{
    public int seatCurrent;
    public float table_all_money;
    protected List<DoWhatAction> _lists = new List<DoWhatAction>();
    

    public SHStarData(string[] Rstr)
    {
        
         // Field 2 like "1,0-2,50" gives two actions; an empty field still yields one empty entry,
         // which int.Parse rejects.
         string[] splitActions = Rstr[2].Split('-');
        seatCurrent = int.Parse(Rstr[1]);
        for (int i = 0; i < splitActions.Length; i++) {
            string[] item = splitActions[i].Split(',');

            DoWhat doWhat = (DoWhat)int.Parse(item[0]);
            float money = float.Parse(item[1]);

            var action = new DoWhatAction(doWhat, money);

            _lists.Add(action);
        }

		table_all_money = float.Parse (Rstr [3]);
    }

    public DoWhatAction[] Action
    {
        get
        {
            return _lists.ToArray();
        }
    }
}
