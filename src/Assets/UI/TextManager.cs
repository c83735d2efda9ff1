/*
 * Maps ant type keys to fixed multi-line descriptions. GetText turns unknown keys into an empty
 * string, while GetAntInformation returns null for them.
 */
using UnityEngine;

public static class TextManager
{
    public static string GetText(string key)
    {
        // Callers that set UI text get an empty string rather than null.
        return GetAntInformation(key) ?? string.Empty;
    }

    public static string GetAntInformation(string ant)
    {
        // Matching is exact and case-sensitive. "Scout" or a null key falls through to default and
        // returns null.
        switch (ant)
        {
            case "scout":
                return scout;
            case "loader":
                return loader;
            case "warrior":
                return warrior;
            default:
                return null;
        }
    }

    /// <summary>
    /// Each description is a title line followed by bullet lines separated by CRLF breaks.
    /// </summary>
    private static readonly string scout = "Scout" +
                                           "\r\n- Looking for food" +
                                           "\r\n- The fastest ant" +
                                           "\r\n- Can go far from an anthill";

    private static readonly string loader = "Loader" +
                                            "\r\n- Can carry more items" +
                                            "\r\n- Looking for food close to an anthill" +
                                            "\r\n- Waiting for Scouts to get info about food location";

    private static readonly string warrior = "Warrior\r\n- Defending ants\r\n- The highest damage and the heaviest armor";
}
