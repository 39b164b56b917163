using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// String extension to provide some custom extension methods
/// </summary>
public static class StringExtensions
{

    /// <summary>
    /// Convert the first letter to Upper case
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public static string FirstCharToUpper(this string input)
    {
        // Null or empty input throws ArgumentException.
        if (string.IsNullOrEmpty(input))
            throw new ArgumentException("ARGH!");
        var first = input.First();
        // ToUpper uses the current culture, so the result can differ between locales.
        return first.ToString().ToUpper() + input.Substring(1);
    }

    /// <summary>
    /// Convert an int containing a date into a Date French formatted
    /// </summary>
    /// <param name="timestamp"></param>
    /// <returns></returns>
    public static string DateFromTimestamp(int timestamp)
    {
        // timestamp is seconds since the Unix epoch in UTC; 3600 is 1:00 UTC, shown in device
        // local time.
        System.DateTime dt = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
        dt = dt.AddSeconds(timestamp);
        // Day and month names always follow fr-FR, whatever the device language.
        return dt.ToLocalTime().ToString("d MMM H:mm", CultureInfo.GetCultureInfo("fr-FR")); // Date
    }

    /// <summary>
    /// Convert an int containing a date into a Hour French formatted
    /// </summary>
    /// <param name="timestamp"></param>
    /// <returns></returns>
    public static string HourFromTimestamp(int timestamp)
    {
        System.DateTime dt = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
        // Same conversion as DateFromTimestamp, but only hours and minutes are kept.
        dt = dt.AddSeconds(timestamp);
        return dt.ToLocalTime().ToString("H:mm", CultureInfo.GetCultureInfo("fr-FR")); // Date
    }


    /// <summary>
    /// Give a strinf of random characters to define as an ID
    /// </summary>
    /// <param name="maxCharAmount">Length of the generated string</param>
    /// <returns></returns>
    public static string getRandomId(int maxCharAmount)
    {
        string new_id = "";
        const string model = "abcdefghijklmnopqrstuvwxyz0123456789";

        for (int i = 0; i < maxCharAmount; i++)
        {
            // Random.Range with ints excludes the upper bound, so all 36 characters can occur; ids
            // are not checked for uniqueness, and zero or negative length gives "".
            new_id += model[UnityEngine.Random.Range(0, model.Length)];
        }

        return new_id;
    }
}
