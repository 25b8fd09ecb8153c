/*
 * Holds the two compiled regular expressions used by the parser, along with small helpers that
 * each forward one call to Regex, MatchCollection, string or Convert. Both patterns are built
 * once, when the class is first used, and every instance shares them. The parsing code therefore
 * reads as a chain of helper calls, and each helper keeps the exact behaviour of the call it wraps
 * on null, empty or bad input.
 */
using System.Text.RegularExpressions;

public partial class ProfileParser
{
    /// <summary>
    /// Run once per input by ParseFields, which reads named groups from its first match only.
    /// </summary>
    private static readonly Regex MessagePattern =
        CreateRegex(
            Module.s<string>(-390782868),
            RegexOptions.Compiled | RegexOptions.Multiline);

    /// <summary>
    /// Every match of this pattern adds one key/value pair to the parsed values.
    /// </summary>
    private static readonly Regex TagPattern =
        CreateRegex(
            Module.p<string>(450084444),
            RegexOptions.Compiled | RegexOptions.Multiline);

    /// <summary>
    /// A null text throws here, so ParseFields does not return early for null input.
    /// </summary>
    internal static int MeasureLength(string text)
    {
        return text.Length;
    }

    internal static MatchCollection MatchAll(Regex regex, string input)
    {
        return regex.Matches(input);
    }

    internal static int CountOf(MatchCollection matches)
    {
        return matches.Count;
    }

    internal static Match GetMatchAt(MatchCollection matches, int index)
    {
        return matches[index];
    }

    internal static GroupCollection GetGroups(Match match)
    {
        return match.Groups;
    }

    internal static Group GetGroup(GroupCollection groups, string name)
    {
        return groups[name];
    }

    internal static bool IsSuccessful(Group group)
    {
        return group.Success;
    }

    internal static string GetValue(Capture capture)
    {
        return capture.Value;
    }

    internal static System.Collections.IEnumerator EnumerateMatches(MatchCollection matches)
    {
        return matches.GetEnumerator();
    }

    internal static object GetCurrent(System.Collections.IEnumerator enumerator)
    {
        return enumerator.Current;
    }

    internal static bool AdvanceEnumerator(System.Collections.IEnumerator enumerator)
    {
        return enumerator.MoveNext();
    }

    internal static void DisposeQuietly(System.IDisposable disposable)
    {
        disposable.Dispose();
    }

    /// <summary>
    /// Removes the given characters from the ends only; for example "##a#b#" with '#' becomes
    /// "a#b".
    /// </summary>
    internal static string TrimChars(string text, char[] trimChars)
    {
        return text.Trim(trimChars);
    }

    internal static bool IsEmptyText(string text)
    {
        return string.IsNullOrEmpty(text);
    }

    /// <summary>
    /// The comparison argument decides case handling; two nulls compare equal, and one null against
    /// text does not.
    /// </summary>
    internal static bool EqualsIgnoreCase(string first, string second, System.StringComparison comparison)
    {
        return string.Equals(first, second, comparison);
    }

    internal static bool ContainsText(string text, string value)
    {
        return text.Contains(value);
    }

    /// <summary>
    /// Text with no separator gives a one-element array, and adjacent separators give empty
    /// entries.
    /// </summary>
    internal static string[] SplitText(string text, char[] separators)
    {
        return text.Split(separators);
    }

    /// <summary>
    /// Lowercases using the current culture's rules.
    /// </summary>
    internal static string ToLowerText(string text)
    {
        return text.ToLower();
    }

    /// <summary>
    /// Null gives 0; non-numeric text throws FormatException, and values outside int range throw
    /// OverflowException.
    /// </summary>
    internal static int ParseInt(string text)
    {
        return System.Convert.ToInt32(text);
    }

    internal static bool StartsWithText(string text, string value)
    {
        // This string overload of StartsWith compares using the current culture.
        return text.StartsWith(value);
    }

    /// <summary>
    /// Throws ArgumentOutOfRangeException when startIndex is greater than the text length.
    /// </summary>
    internal static string SubstringFrom(string text, int startIndex)
    {
        return text.Substring(startIndex);
    }

    internal static string TrimText(string text)
    {
        return text.Trim();
    }

    internal static Regex CreateRegex(string pattern, RegexOptions options)
    {
        return new Regex(pattern, options);
    }
}
