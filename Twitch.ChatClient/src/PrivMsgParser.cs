/*
 * Process stores the raw text in RawMessage and then passes it to ParseMessages. Two compiled
 * patterns split that text into lines and into key=value tags. Each of the remaining static
 * helpers makes one direct call on a string, Regex, match collection or enumerator, so parsing
 * code can run these steps through named methods.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;

public partial class PrivMsgParser : CommandContext
{
  /// <summary>
  /// Each match is one run of non-newline characters plus its newline if there is one, so "a\nb"
  /// yields "a\n" and "b", and blank lines yield no match.
  /// </summary>
  private static readonly Regex LinePattern = new Regex(@"[^\n]+\n?", RegexOptions.Compiled | RegexOptions.Multiline);

  /// <summary>
  /// The lookbehind needs a semicolon before each key, so the first pair is skipped: "x=1;b=2;c=3"
  /// gives b/2 and c/3 in groups 1 and 2, and a pair with an empty value never matches.
  /// </summary>
  private static readonly Regex TagPattern = new Regex(@"(?<=\;)([^\=]+)=([^\;]+)", RegexOptions.Compiled | RegexOptions.Multiline);

  public override void Process(string raw)
  {
    RawMessage = raw;
    ParseMessages(raw);
  }

  internal static int GetLength(string value)
  {
    return value.Length;
  }

  internal static MatchCollection MatchAll(Regex regex, string input)
  {
    return regex.Matches(input);
  }

  internal static int GetMatchCount(MatchCollection matches)
  {
    return matches.Count;
  }

  internal static Match GetMatch(MatchCollection matches, int index)
  {
    return matches[index];
  }

  internal static GroupCollection GetGroups(Match match)
  {
    return match.Groups;
  }

  internal static Group GetGroup(GroupCollection groups, string name)
  {
    // A name the pattern does not define returns a group whose Success is false, so check
    // IsSuccess before reading its value.
    return groups[name];
  }

  internal static bool IsSuccess(Group group)
  {
    return group.Success;
  }

  internal static string GetValue(Capture capture)
  {
    return capture.Value;
  }

  internal static IEnumerator GetMatchEnumerator(MatchCollection matches)
  {
    return matches.GetEnumerator();
  }

  internal static object GetCurrent(IEnumerator enumerator)
  {
    return enumerator.Current;
  }

  internal static bool AdvanceEnumerator(IEnumerator enumerator)
  {
    return enumerator.MoveNext();
  }

  internal static void DisposeResource(IDisposable resource)
  {
    resource.Dispose();
  }

  internal static string TrimChars(string value, char[] chars)
  {
    return value.Trim(chars);
  }

  internal static bool IsEmpty(string value)
  {
    return string.IsNullOrEmpty(value);
  }

  internal static bool EqualsIgnoreCase(string left, string right, StringComparison comparison)
  {
    // Whether case is ignored depends only on the comparison argument passed in.
    return string.Equals(left, right, comparison);
  }

  internal static bool ContainsText(string value, string part)
  {
    return value.Contains(part);
  }

  internal static string[] SplitByChars(string value, char[] separators)
  {
    return value.Split(separators);
  }

  internal static string ToLowerCase(string value)
  {
    return value.ToLower();
  }

  internal static int ToInt(string value)
  {
    // Null gives 0, text that is not a number throws FormatException, and a number outside the
    // Int32 range throws OverflowException.
    return Convert.ToInt32(value);
  }

  internal static bool StartsWithText(string value, string prefix)
  {
    return value.StartsWith(prefix);
  }

  internal static string SubstringFrom(string value, int startIndex)
  {
    return value.Substring(startIndex);
  }

  internal static string TrimText(string value)
  {
    return value.Trim();
  }

  internal static Regex CreateRegex(string pattern, RegexOptions options)
  {
    return new Regex(pattern, options);
  }
}
