/*
 * Turns amounts into text with the symbol placed in front, despite the parameter name suffix.
 * Format uses digit grouping, Convert abbreviates with K, M or B, and the threshold overload of
 * Convert picks between them.
 */
using UnityEngine;


public class CurrencyHelper
{
    /// <summary>
    /// Below 99 the raw number is used. Otherwise a ',' separator gives the format "0,0", which in
    /// .NET means group separators from the current culture, so 1234567 gives "$1,234,567" in an
    /// English culture.
    /// </summary>
    public static string Format(float number, char seperate = ',', string suffix = "$")
    {        
        if (number < 99)
        {
            return suffix + number;
        }
        else
        {
            string seperateFormat = "0" + seperate + "0";
            return suffix + number.ToString(seperateFormat);
        }
    }

    /// <summary>
    /// With threshold 5000, 1234 goes to Format and 12000 to the abbreviating Convert, giving
    /// "$12K".
    /// </summary>
    public static string Convert(float number, float thresholdOn, char seperateDecimal = ',', string suffix = "$")
    {
        if (number > thresholdOn)
        {
            return Convert(number, seperateDecimal, suffix);
        }
        else
        {
            return Format(number, seperateDecimal, suffix);
        }
    }

    /// <summary>
    /// Example with '.' as the culture's decimal point: 1234 becomes 1.234, is written "1.23", gets
    /// K and the dot is then replaced, giving "$1,23K". Values between 999 and 1000 fall to the
    /// last branch.
    /// </summary>
    public static string Convert(float number, char seperateDecimal = ',', string suffix = "$")
    {
        string currency = string.Empty;

        if (number < 99)
        {
            currency = suffix + number.ToString();                    
        }
        else if (number <= 999)
        {
            currency = suffix + number.ToString("#.##");            
        }
        else if (number >= 1000 && number <= 999999)
        {
            currency = suffix + (number / 1000).ToString("#.##") + 'K';            
        }
        else if (number >= 1000000 && number <= 999999999)
        {
            currency = suffix + (number / 1000000).ToString("#.##") + 'M';            
        }
        else if (number >= 1000000000 && number <= 999999999999)
        {
            currency = suffix + (number / 1000000000).ToString("#.##") + 'B';            
        }
        else
        {
            currency = suffix + number.ToString("#.##");            
        }

        currency = currency.Replace('.', ',');

        return currency;        
    }
}
