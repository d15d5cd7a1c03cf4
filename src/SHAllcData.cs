/*
 * Splits field 1 of an SHALLC message on commas into Cards.
 */
using System;

public class SHAllcData
{
    public SHAllcData(string[] str)
    {
        Cards = str[1].Split(',');
    }

    public string[] Cards { get; private set; }

}
