/*
 * Reads an SHDOWT message: seat at field 1, "code,money" actions joined by '-' at field 2, and
 * table total at field 3; CallAction returns a fresh copy of the parsed actions.
 */
using System;
using System.Collections.Generic;

public class SHDowtData
{


	public int seat;

    public float table_all_money;
	protected List<DoWhatAction> _actions = new List <DoWhatAction>();

	public SHDowtData(string[] Rstr)
	{
		seat = int.Parse (Rstr [1]);
		string[] splitActions = Rstr[2].Split('-');

		for (int i = 0; i < splitActions.Length; i++) {
			string[] item = splitActions[i].Split (',');

			DoWhat doWhat = (DoWhat)int.Parse(item[0]);
			float money = float.Parse(item[1]);

			var action = new DoWhatAction(doWhat, money);

			_actions.Add (action);
		}

		table_all_money = float.Parse (Rstr [3]);


	}

	public DoWhatAction[] CallAction {
		get{
			return _actions.ToArray();
		}
	}
}
