/*
 * Parses a template once into placeholders and fills them from named values on each ToString call.
 * Parse runs a character state machine that records each "{...}" span's start, length, name,
 * optional format or plural forms, and an empty-output flag, then sorts the spans by descending
 * start. ToString copies the template and replaces each span whose name has a value, leaving spans
 * with no value untouched. A template without any '{' keeps no placeholders and is returned as is.
 */
using ALNOMEX;
using System;
using System.Text;
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;

/// <summary>
/// String template, implementation of "{name}" substitusion.
/// </summary>
[DebuggerDisplay("{_template}")]
public class StringTemplate {

    /// <summary>
    /// Null when the template holds no '{'; otherwise sorted by descending Start, and empty if
    /// every brace was dropped as text.
    /// </summary>
    private readonly Substitution[] _substitutions;
    private readonly string _template;

    /// <summary>
    /// Initializes a new instance from the specified format template.
    /// </summary>
    /// <param name="template">Format template (in "{name[:format]}" format).</param>
    /// <exception cref="ArgumentException">template</exception>
    public StringTemplate(string template) {
        if (template == null) {
            throw new ArgumentNullException("template");
        }
        _template = template;
        _substitutions = Parse(template);
    }

    /// <summary>
    /// Counts placeholders, not distinct names: "{a}{a}" gives 2.
    /// </summary>
    public int CountTemplates {
        get { return _substitutions == null ? 0 : _substitutions.Length; }
    }

    #region Implementation
    static readonly Comparison<Substitution> Comparer = Compare;

    private enum FSMState {
        String,
        Key,
        Format,
        Plural
    }

    /// <summary>
    /// One placeholder: Start and Length cover the braces in the original text, Name is the key,
    /// and Template is the inner text without braces, used as the fallback when no value string is
    /// produced.
    /// </summary>
    [DebuggerDisplay("{Start} {Template}")]
    private class Substitution {
        public readonly string Name;
        public readonly string Template;
        public readonly int Start;
        public readonly int Length;
        public readonly string Format;
        public readonly string[] Plural;
        /// <summary>
        /// Set from a leading '~'; when the value exists, the placeholder is removed and nothing is
        /// inserted.
        /// </summary>
        public bool EmptyString;

        public Substitution(string name, string template, int start, int length, string format = null, string[] plural = null) {
            Name = name;
            Template = template;
            Start = start;
            Length = length;
            Format = format;
            Plural = plural;
        }

        public string SelectPlural(long l) {
            // Return null if there are no plural forms
            if (Plural == null || Plural.Length == 0) {
                return null;
            }
            // With three forms, 11 to 19 within each hundred take the third form; otherwise a last
            // digit of 1 takes the first, 2 to 4 the second, the rest the third, so 21 gives the
            // first, 22 the second, 112 and 5 the third.
            if (Plural.Length == 3) {
                // Russian style
                if (l < 0) {
                    l = -l;
                }
                l %= 100;
                if (l >= 11 && l <= 19) {
                    return Plural[2];
                }
                l %= 10;
                switch (l) {
                    case 1: {
                            return Plural[0];
                        }
                    case 2:
                    case 3:
                    case 4: {
                            return Plural[1];
                        }
                    default: {
                            return Plural[2];
                        }
                }
            }
            // With two forms only 1 or -1 takes the first and 0 or 2 the second; any other count
            // of forms, such as the single empty form from "{@n:}", returns the first.
            if (Plural.Length == 2) {
                // English style
                if (l < 0) {
                    l = -l;
                }
                var index = l == 1 ? 0 : 1;
                return Plural[index];
            }
            // Returns first element if no conditions given or format is invalid
            return Plural[0];
        }

        /// <summary>
        /// Convertible values, strings included, go through ToInt64 with the provider; anything
        /// else, and null, counts as 1 and gets the singular form.
        /// </summary>
        public string SelectPlural(object value, IFormatProvider provider) {
            IConvertible conv = value as IConvertible;
            if (conv != null) {
                return SelectPlural(conv.ToInt64(provider));
            }
            if (value is string) {
                return SelectPlural(long.Parse(value.ToString()), provider);
            }
            return SelectPlural(1L);
        }
    }

    private Substitution[] Parse(string template) {
        // If we don't have open/close brackets, then we have no
        // format items and can return early
        if (!template.Contains("{")) {
            return null;
        }

        // Tokenize the format string and build the format object
        StringBuilder name = new StringBuilder();
        StringBuilder format = new StringBuilder();
        StringBuilder templ = new StringBuilder();
        StringBuilder plrl = new StringBuilder();
        List<Substitution> subs = new List<Substitution>();
        FSMState state = FSMState.String;

        int count = template.Length;
        int start = 0;
        bool selectPlural = false;
        bool emptyString = false;

        for (int i = 0; i != count; i++) {
            char c = template[i];
            switch (state) {
                // String state: only '{' matters, and it starts a placeholder at its index.
                case FSMState.String: {
                        if (c == '{') {
                            state = FSMState.Key;
                            start = i;
                        }
                        break;
                    }
                // Key state: every character but '}' also goes into Template; ':' ends the name
                // and picks Plural after a leading '@', otherwise Format.
                case FSMState.Key: {
                        // Key mode
                        if (c == '}') {
                            state = FSMState.String;
                            // Example: "{n}" with '{' at index 4 gives Name "n", Template "n",
                            // Start 4, Length 3 and no format.
                            var subst = new Substitution(name.ToString(), templ.ToString(), start, i - start + 1, format.Length == 0 ? null : format.ToString());
                            subst.EmptyString = emptyString;
                            subs.Add(subst);
                            name.Length = 0;
                            templ.Length = 0;
                            format.Length = 0;
                            plrl.Length = 0;
                            selectPlural = false;
                            emptyString = false;
                        } else {
                            templ.Append(c);
                            switch (c) {
                                case '@': {
                                        // '@' counts only right after the '{'; later it is part of
                                        // the name, so "{a@b}" has Name "a@b".
                                        if (i == start + 1) {
                                            selectPlural = true;
                                        } else {
                                            name.Append(c);
                                        }
                                        break;
                                    }
                                case '~': {
                                        if (i == start + 1) {
                                            emptyString = true;
                                        } else {
                                            name.Append(c);
                                        }
                                        break;
                                    }
                                // Example: "{@n:item,items}" has Name "n" and plural text
                                // "item,items"; "{x:F2}" has Name "x" and format "F2".
                                case ':': {
                                        state = selectPlural ? FSMState.Plural : FSMState.Format;
                                        selectPlural = false;
                                        break;
                                    }
                                default: {
                                        name.Append(c);
                                        // A second '{' inside a key drops what the key gathered and
                                        // restarts scanning, so "{{x}" becomes plain text up to the next '{'.
                                        if (c == '{') {
                                            state = FSMState.String;
                                            name.Length = 0;
                                            templ.Length = 0;
                                            selectPlural = false;
                                            emptyString = false;
                                        }
                                        break;
                                    }
                            }
                        }
                        break;
                    }
                // Plural state collects the comma-separated forms; the first '}' closes the
                // placeholder, so forms cannot contain it.
                case FSMState.Plural: {
                        if (c == '}') {
                            state = FSMState.String;
                            var subst = new Substitution(name.ToString(), templ.ToString(), start, i - start + 1, null, ParsePlural(plrl.ToString()));
                            subst.EmptyString = emptyString;
                            subs.Add(subst);
                            name.Length = 0;
                            templ.Length = 0;
                            format.Length = 0;
                            plrl.Length = 0;
                            selectPlural = false;
                            emptyString = false;
                        } else {
                            templ.Append(c);
                            plrl.Append(c);
                        }
                        break;
                    }
                // Format state: everything up to '}' is the format, including ':' or '{', so
                // "{t:a{b}" has format "a{b".
                default: {
                        // Format mode
                        if (c == '}') {
                            state = FSMState.String;
                            var subst = new Substitution(name.ToString(), templ.ToString(), start, i - start + 1, format.Length == 0 ? null : format.ToString());
                            subst.EmptyString = emptyString;
                            subs.Add(subst);
                            name.Length = 0;
                            templ.Length = 0;
                            format.Length = 0;
                            selectPlural = false;
                            emptyString = false;
                        } else {
                            format.Append(c);
                            templ.Append(c);
                        }
                        break;
                    }
            }
        }
        // An unclosed placeholder throws; the message quotes text from the last space, comma or
        // brace at or before five characters before the '{', up to ten characters past it.
        // Example: "Hello {name" has start 6 and no such character at or before index 1, so the
        // whole text is quoted.
        if (state != FSMState.String) {
            int s = Math.Max(start - 5, 0);
            s = Math.Max(0, template.LastIndexOfAny(new[] { ' ', ',', '{', '}' }, s));
            int l = Math.Min(start + 10, template.Length) - s;
            throw new ArgumentException("Token '}' expected from the " + start + " position near '" + template.Substring(s, l) + "'.", "template");
        }
        subs.Sort(Comparer);
        return subs.ToArray();
    }

    /// <summary>
    /// Each form is trimmed, so "item, items" gives "item" and "items"; an empty list gives one
    /// empty form.
    /// </summary>
    private string[] ParsePlural(string p) {
        var strings = p.Split(',');
        if (strings.Length == 0) {
            return null;
        }
        for (var i = 0; i != strings.Length; i++) {
            strings[i] = strings[i].Trim();
        }
        return strings;
    }

    /// <summary>
    /// Reversed operands sort by descending Start; the subtraction cannot overflow because both
    /// values are string indices.
    /// </summary>
    private static int Compare(Substitution a, Substitution b) {
        return b.Start - a.Start;
    }
    #endregion

    /// <summary>
    /// Checks the specified parameters on correctness in accordance with current template.
    /// </summary>
    /// <param name="parameters">Template parameters.</param>
    public bool IsValid(IDictionary<string, object> parameters = null) {
        // With no placeholders any parameters, even null, are valid; otherwise every placeholder
        // name must be a key, and values are not checked.
        if (_substitutions == null) {
            return true;
        }
        if (parameters == null) {
            return false;
        }
        for (var i = 0; i != _substitutions.Length; i++) {
            if (!parameters.ContainsKey(_substitutions[i].Name)) {
                return false;
            }
        }
        return true;
    }

    #region Overrides
    public override string ToString() {
        return _template;
    }

    /// <summary>
    /// A template equals another template or a plain string with the same text; GetHashCode uses
    /// that text too, keeping the two consistent.
    /// </summary>
    public override bool Equals(object obj) {
        if (obj is StringTemplate) {
            return _template.Equals(((StringTemplate)obj)._template);
        }
        if (obj is string) {
            return _template.Equals(obj);
        }
        return base.Equals(obj);
    }

    public override int GetHashCode() {
        return _template.GetHashCode();
    }
    #endregion

    #region Builder
    /// <summary>
    /// Null values give null so the caller falls back to the placeholder's inner text. A format is
    /// used only for IFormattable values; otherwise the IConvertible form with the provider, then
    /// plain ToString, is used.
    /// </summary>
    private static string MakeString(object value, string format, IFormatProvider formatProvider) {
        if (value == null) {
            return null;
        }
        var fmt = value as IFormattable;
        var conv = value as IConvertible;
        if (fmt != null && format != null) {
            return fmt.ToString(format, formatProvider);
        }
        if (conv != null) {
            return conv.ToString(formatProvider);
        }
        return value.ToString();
    }

    /// <summary>
    /// Reads the object's public properties into a dictionary, so an anonymous object like new { n
    /// = 3 } fills "{n}"; parameters must be non-null.
    /// </summary>
    public string ToString(object parameters) {
        var dic = new Dictionary<string, object>();
        var properties = parameters.GetType().GetProperties();
        foreach (var prop in properties) {
            dic[prop.Name] = prop.GetValue(parameters, null);
        }
        return ToString(dic);
    }

    public string ToString(IDictionary<string, object> parameters) {
        return ToString(parameters, null);
    }

    public string ToString(IDictionary<string, object> parameters, IFormatProvider formatProvider) {
        if (_substitutions == null) {
            return _template;
        }
        StringBuilder result = new StringBuilder(_template);
        for (var i = 0; i != _substitutions.Length; i++) {
            // Substitutions are ordered by descending start position,
            // so replacing one keeps the start of the next valid.
            var fmt = _substitutions[i];
            object value;
            if (parameters.TryGetValue(fmt.Name, out value)) {
                result.Remove(fmt.Start, fmt.Length);
                if (!fmt.EmptyString) {
                    if (fmt.Plural == null) {
                        // A null value inserts Template, so "{n:D3}" with n = null becomes "n:D3".
                        result.Insert(fmt.Start, MakeString(value, fmt.Format, formatProvider) ?? fmt.Template);
                    } else {
                        result.Insert(fmt.Start, fmt.SelectPlural(value, formatProvider) ?? fmt.Template);
                    }
                }
            }
        }
        return result.ToString();
    }

    [DebuggerStepThrough]
    public static implicit operator StringTemplate(string value) {
        // Null or empty text converts to a null template instead of throwing or building an empty
        // one.
        return string.IsNullOrEmpty(value) ? null : new StringTemplate(value);
    }
    #endregion
}
