/*
 * Turns style sheet text into a CSSDocument of rule sets, each holding selector strings and
 * name/expression declarations, then reduces that document to TrivialDeclarations for simple
 * selectors. ParseText strips comments and walks the text rule by rule, skipping @-rules. It
 * splits selectors on commas and declarations on semicolons with FindOutside and SplitOutside,
 * which ignore separators inside quotes. ParseDeclaration cuts each value into terms, and
 * ParseTerm classifies each term as a quoted string, a function, a number with an optional unit,
 * or a lowercased keyword. ConvertToTrivialDeclarations copies each rule set's non-empty
 * declarations onto one WordAttributes per simple selector.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Freda2.CSS
{
    // The units a length can carry; a term without one (or with another) has a null Unit.
    public enum Unit { IN, CM, MM, EM, EX, PT, PC, PX, Percent }

    // One value of a declaration: "bold", "1.5" with Unit EM, "Times New Roman" (quotes removed).
    public class Term
    {
        public string Value;
        /// <summary>
        /// Null for unitless numbers, keywords, strings and functions.
        /// </summary>
        public Unit? Unit;
    }

    public class Expression
    {
        public List<Term> Terms = new List<Term>();
    }

    // name: expression
    public class Declaration
    {
        public string Name;
        public Expression Expression = new Expression();
    }

    // selector, selector { declarations }
    public class RuleSet
    {
        public List<string> Selectors = new List<string>();
        public List<Declaration> Declarations = new List<Declaration>();
    }

    public class CSSDocument
    {
        public List<RuleSet> RuleSets = new List<RuleSet>();

        // One TrivialDeclaration per selector that names an element, a class, an element with a
        // class, or an id. Selectors with combinators, pseudo-classes or attributes are left out,
        // since applying them to every matching element would style the wrong text.
        public List<TrivialDeclaration> ConvertToTrivialDeclarations()
        {
            List<TrivialDeclaration> result = new List<TrivialDeclaration>();
            foreach (RuleSet rs in RuleSets)
            {
                // Declarations whose value produced no terms are dropped, and a rule set with none
                // left yields nothing.
                List<Declaration> usable = new List<Declaration>();
                foreach (Declaration d in rs.Declarations)
                    if (d.Expression.Terms.Count > 0)
                        usable.Add(d);
                if (usable.Count == 0) continue;

                foreach (string sel in rs.Selectors)
                {
                    TrivialSelector ts = ToTrivialSelector(sel);
                    if (ts == null) continue;
                    TrivialDeclaration td = new TrivialDeclaration();
                    td.selector = ts;
                    // Each selector gets its own WordAttributes filled from the same declarations,
                    // so "h1, h2 {…}" gives two independent entries.
                    td.attributes = new WordAttributes();
                    td.attributes.SetFromDeclarations(usable);
                    result.Add(td);
                }
            }
            return result;
        }

        private static TrivialSelector ToTrivialSelector(string sel)
        {
            // Any blank, combinator, pseudo-class, attribute or universal character rejects the
            // selector. "div p" is rejected because CollapseSpaces leaves one space in it.
            if (sel.Length == 0 || sel.IndexOfAny(" >+~:[*".ToCharArray()) != -1) return null;
            TrivialSelector ts = new TrivialSelector();
            int hash = sel.IndexOf('#');
            if (hash != -1)
            {
                // Everything after the '#' is the id and anything before it is ignored, so
                // "p#intro" and "#intro" both give elementId "intro". "#a.b" and a bare "#" give
                // null.
                ts.elementId = sel.Substring(hash + 1);
                return ts.elementId.Length == 0 || ts.elementId.IndexOf('.') != -1 ? null : ts;
            }
            string[] parts = sel.Split('.');
            // More than one dot, as in "p.a.b", gives null.
            if (parts.Length > 2) return null;
            // Element names are lowercased and class names keep their case. "p.Note" gives
            // elementName "p" and childClass "Note", ".Note" gives elementClass "Note", and "p."
            // gives null.
            string element = parts[0].ToLowerInvariant();
            if (parts.Length == 1)
                ts.elementName = element;
            else if (parts[1].Length == 0)
                return null;
            else if (element.Length == 0)
                ts.elementClass = parts[1];
            else
            {
                ts.elementName = element;
                ts.childClass = parts[1];
            }
            return ts;
        }
    }

    // Reads the style sheets that books carry: rule sets with selector lists, comments,
    // declarations whose values have units or quoted strings; @-rules are skipped whole.
    public class CSSParser
    {
        public CSSDocument CSSDocument { get { return _mDocument; } }

        public void ParseFile(string path)
        {
            ParseText(File.ReadAllText(path));
        }

        public void ParseText(string text)
        {
            _mDocument = new CSSDocument();
            // Comments are removed first so that a brace or semicolon inside one cannot end a
            // rule.
            string css = RemoveComments(text ?? "");
            int i = 0;
            while (i < css.Length)
            {
                // Stray separators between rules, including a '}' with no rule before it, are
                // stepped over.
                if (char.IsWhiteSpace(css[i]) || css[i] == ';' || css[i] == '}') { i++; continue; }
                if (css[i] == '@')
                {
                    // an @-rule ends at its ';' or after its block
                    int end = FindOutside(css, i, ";{");
                    // After "@import x;" parsing resumes past the ';'. After "@media print { p { …
                    // } }" it resumes past the outer closing brace found by SkipBlock. An @-rule
                    // with neither runs to the end of the text.
                    i = (end == -1) ? css.Length : (css[end] == ';' ? end + 1 : SkipBlock(css, end));
                    continue;
                }
                int open = FindOutside(css, i, "{");
                // Trailing text with no '{' is not a rule and ends parsing.
                if (open == -1) break;
                int close = FindOutside(css, open + 1, "}");
                // A block missing its '}' takes the rest of the text as declarations.
                if (close == -1) close = css.Length;
                RuleSet rs = new RuleSet();
                // Selector text is split on commas outside quotes and its inner whitespace
                // collapsed. Empty pieces, such as the one after a trailing comma, are dropped.
                foreach (string s in SplitOutside(css.Substring(i, open - i), ','))
                {
                    string sel = CollapseSpaces(s);
                    if (sel.Length > 0) rs.Selectors.Add(sel);
                }
                // Blank pieces, such as the one after the last ';', come back null from
                // ParseDeclaration and are skipped.
                foreach (string d in SplitOutside(css.Substring(open + 1, close - open - 1), ';'))
                {
                    Declaration dec = ParseDeclaration(d);
                    if (dec != null) rs.Declarations.Add(dec);
                }
                _mDocument.RuleSets.Add(rs);
                i = close + 1;
            }
        }

        private static Declaration ParseDeclaration(string text)
        {
            int colon = text.IndexOf(':');
            // A piece with no colon, or one that starts with the colon, is not a declaration.
            if (colon <= 0) return null;
            Declaration dec = new Declaration();
            dec.Name = text.Substring(0, colon).Trim().ToLowerInvariant();
            if (dec.Name.Length == 0) return null;
            string value = text.Substring(colon + 1).Trim();
            // The last "!important", matched in any case, is cut off along with everything after
            // it.
            int important = value.ToLowerInvariant().LastIndexOf("!important");
            if (important != -1) value = value.Substring(0, important).Trim();

            // terms are separated by blanks or commas outside quotes and parentheses
            StringBuilder current = new StringBuilder();
            char quote = '\0';
            int depth = 0;
            // Running one step past the end with a space flushes the final term.
            for (int i = 0; i <= value.Length; i++)
            {
                char c = (i < value.Length) ? value[i] : ' ';
                if (quote != '\0')
                {
                    current.Append(c);
                    if (c == quote) quote = '\0';
                }
                else if (c == '"' || c == '\'') { quote = c; current.Append(c); }
                else if (c == '(') { depth++; current.Append(c); }
                else if (c == ')') { depth--; current.Append(c); }
                else if (depth <= 0 && (char.IsWhiteSpace(c) || c == ','))
                {
                    if (current.Length > 0) dec.Expression.Terms.Add(ParseTerm(current.ToString()));
                    current.Length = 0;
                }
                else current.Append(c);
            }
            return dec;
        }

        private static Term ParseTerm(string s)
        {
            Term t = new Term();
            // A term wrapped in matching quotes loses them and keeps its case.
            if (s.Length >= 2 && (s[0] == '"' || s[0] == '\'') && s[s.Length - 1] == s[0])
            {
                t.Value = s.Substring(1, s.Length - 2);
                return t;
            }
            // Function terms such as url(...) are kept verbatim, case included.
            if (s.IndexOf('(') != -1)
            {
                t.Value = s;
                return t;
            }
            // a number, perhaps followed by a unit
            int n = 0;
            if (n < s.Length && (s[n] == '+' || s[n] == '-')) n++;
            int digits = n;
            while (n < s.Length && (char.IsDigit(s[n]) || s[n] == '.')) n++;
            // A lone "." or a sign with no digits is not a number. For "-1.5em", the sign and
            // "1.5" are read (n = 4) and the unit is "em", giving Value "-1.5" and Unit EM. "12"
            // has an empty unit and gives Value "12" with a null Unit.
            if (n > digits && s.Substring(digits, n - digits) != ".")
            {
                string unit = s.Substring(n).ToLowerInvariant();
                Unit? u = null;
                switch (unit)
                {
                    case "in": u = Unit.IN; break;
                    case "cm": u = Unit.CM; break;
                    case "mm": u = Unit.MM; break;
                    case "em": u = Unit.EM; break;
                    case "ex": u = Unit.EX; break;
                    case "pt": u = Unit.PT; break;
                    case "pc": u = Unit.PC; break;
                    case "px": u = Unit.PX; break;
                    case "%": u = Unit.Percent; break;
                }
                if (u != null || unit.Length == 0)
                {
                    t.Value = s.Substring(0, n);
                    t.Unit = u;
                    return t;
                }
            }
            // Keywords, and numbers followed by an unknown unit such as "3vw", are kept whole in
            // lowercase with no Unit.
            t.Value = s.ToLowerInvariant();
            return t;
        }

        private static string RemoveComments(string css)
        {
            StringBuilder sb = new StringBuilder(css.Length);
            int i = 0;
            while (i < css.Length)
            {
                if (css[i] == '/' && i + 1 < css.Length && css[i + 1] == '*')
                {
                    int end = css.IndexOf("*/", i + 2);
                    i = (end == -1) ? css.Length : end + 2;
                    sb.Append(' ');
                }
                else if (css[i] == '"' || css[i] == '\'')
                {
                    int end = css.IndexOf(css[i], i + 1);
                    if (end == -1) end = css.Length - 1;
                    sb.Append(css, i, end - i + 1);
                    i = end + 1;
                }
                else sb.Append(css[i++]);
            }
            return sb.ToString();
        }

        // index of the first of chars at or after start that is not inside quotes, or -1
        private static int FindOutside(string css, int start, string chars)
        {
            char quote = '\0';
            for (int i = start; i < css.Length; i++)
            {
                char c = css[i];
                // Inside quotes only the matching closing quote is noticed; the other quote
                // character and the searched chars are passed over.
                if (quote != '\0') { if (c == quote) quote = '\0'; }
                else if (c == '"' || c == '\'') quote = c;
                else if (chars.IndexOf(c) != -1) return i;
            }
            return -1;
        }

        // index just after the block whose '{' is at open
        private static int SkipBlock(string css, int open)
        {
            int depth = 0;
            for (int i = open; i < css.Length; i++)
            {
                int next = FindOutside(css, i, "{}");
                if (next == -1) return css.Length;
                // Depth counts '{' up and '}' down from the opening brace. For "{ a { } } b" it
                // reaches 0 at the last brace and returns the index after it. An unbalanced block
                // runs to the end.
                depth += (css[next] == '{') ? 1 : -1;
                if (depth == 0) return next + 1;
                // Setting i to next lets the loop's increment resume the search just after that
                // brace.
                i = next;
            }
            return css.Length;
        }

        private static List<string> SplitOutside(string s, char separator)
        {
            List<string> parts = new List<string>();
            int start = 0;
            while (true)
            {
                int next = FindOutside(s, start, separator.ToString());
                // There is always at least one part: an empty string gives one empty part, and a
                // trailing separator gives an empty last part.
                if (next == -1) { parts.Add(s.Substring(start)); return parts; }
                parts.Add(s.Substring(start, next - start));
                start = next + 1;
            }
        }

        private static string CollapseSpaces(string s)
        {
            StringBuilder sb = new StringBuilder();
            // A null separator array splits on any whitespace, so newlines and tabs in a selector
            // also collapse to single spaces.
            foreach (string part in s.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
            {
                if (sb.Length > 0) sb.Append(' ');
                sb.Append(part);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Replaced by each ParseText call; the CSSDocument property returns the latest one.
        /// </summary>
        private CSSDocument _mDocument = new CSSDocument();
    }
}
