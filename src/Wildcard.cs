using System.Text.RegularExpressions;
using System;

/// <summary>
/// Simple wildcard matcher.
/// Usage:
/// Wildcard w = new Wildcard("?indow*.exe");
/// if (w.Match("Windows NT.exe"))
///		DoSomething();
/// </summary>
public class Wildcard {
    private Regex mRegex;

    public Wildcard(string pattern) {
        mRegex = new Regex(WildcardToRegex(pattern));
    }

    public static string WildcardToRegex(string pattern) {
        // Escape first so other regex characters stay literal; only * and ? become wildcards.
        // "a*.txt" becomes "^a.*\.txt$".
        return "^" + Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$";
    }

    /// <summary>
    /// Matches text to pattern.
    /// </summary>
    public bool Match(string text) {
        return mRegex.IsMatch(text);
    }

    /// <summary>
    /// Creates a text matching predicate from this wildcard.
    /// </summary>
    public static Func<string, bool> IsMatch(string pattern) {
        // The regex is built once here and reused by the returned predicate.
        return new Wildcard(pattern).Match;
    }
}
