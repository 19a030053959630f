/*
 * Static helpers that pick between French and English text, convert strings to any type with a
 * fallback value, and average float lists.
 */
using I2.Loc;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GlobalFunctions
{
    public static string Localize(string FR, string EN)
    {
        // Only an exact match selects French; every other language name returns the English text.
        if (LocalizationManager.CurrentLanguage == "French")
        {
            return FR;
        }
        else
        {
            return EN;
        }
    }

    public static T Parse<T>(string str, T defaultValue = default(T))
    {
        if (str == null || str == string.Empty)
        {
            return defaultValue;
        }

        // Null or empty input and any failed conversion both return defaultValue. For example,
        // Parse<int>("abc", 5) gives 5.
        try {

            var converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(T));
            return (T)converter.ConvertFrom(str);
        }
        catch (Exception)
        {
            return defaultValue;
        }
        
    }


    public static float FloatListAverage(List<float> list)
    {
        // An empty list returns 0 instead of dividing by zero. The list itself must not be null.
        if (list.Count > 0)
        {
            float sum = 0f;

            foreach (float v in list)
            {
                sum += v;
            }

            return sum / list.Count;
        }
        else
        {
            return 0;
        }
    }
}
