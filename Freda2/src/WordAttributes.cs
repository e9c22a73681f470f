/*
 * Collects paragraph and character formatting from CSS declarations into nullable fields, where
 * null means no declaration has set that property. Declarations come in through
 * SetFromDeclarations or SetFromDeclaration, which pass the first term's value and unit to
 * SetFromAttributeValue. Length values are sorted by GuessMarginSize into four margin sizes. Add
 * lays another instance's non-null fields over this one, so when several sets are combined the
 * last one added wins. SetWordAttribsFromSelf writes the result onto a Word, filling unset fields
 * with fixed defaults, and ToString gives a compact one-line summary.
 */
using System;
using System.Collections.Generic;

using Freda2.CSS;


namespace Freda2
{
    public class WordAttributes
    {
        /// <summary>
        /// Every field starts as null, meaning unspecified, so passing a freshly built instance to
        /// Add changes nothing.
        /// </summary>
        public WordAttributes()
        {
            align = null;
            isLarge = null;
            isItalic = null;
            isBold = null;
            indentLeft = null;
            indentRight = null;
            marginAbove = null;
            marginBelow = null;
            indentFirst = null;
            pageBreakAfter = null;
            direction = null;
        }

        // This method is used to convert the word attributes to original word object attributes
        public void SetWordAttribsFromSelf(Word w)
        {
            // Only alignment, bold, italic, large and the left and right indents are written here.
            // Unset values fall back to Justify, false and None. Direction, the vertical margins,
            // first-line indent and page breaks are not copied to the Word.
            if (align != null)
                w.align = (Word.Alignment)align;
            else
                w.align = Word.Alignment.Justify;

            if (isBold != null)
                w.bold = (bool)isBold;
            else
                w.bold = false;

            if (isItalic != null)
                w.italic = (bool)isItalic;
            else
                w.italic = false;

            if (isLarge != null)
                w.large = (bool)isLarge;
            else
                w.large = false;

            if (indentLeft != null)
                w.indentLeft = (Word.MarginSize)indentLeft;
            else
                w.indentLeft = Word.MarginSize.None;

            if (indentRight != null)
                w.indentRight = (Word.MarginSize)indentRight;
            else
                w.indentRight = Word.MarginSize.None;
        }


        public override string ToString()
        {
            // Builds a fixed-order summary in which ? marks a null field. For example: align Left,
            // direction unset, large false, italic unset, bold true, margins
            // None/Small/unset/Large, indentFirst true and pageBreakAfter unset give "aL, d?, l-,
            // i?, b+, M(0, 10, ?, 30), F+, B?".
            string summary = "";

            summary += "a";
            switch (align)
            {
                case Word.Alignment.Left: summary += "L"; break;

                case Word.Alignment.Right: summary += "R"; break;

                case Word.Alignment.Justify: summary += "J"; break;

                case Word.Alignment.Center: summary += "C"; break;

                case null: summary += "?"; break;
            }

            summary += ", d";
            switch (direction)
            {
                case Word.Direction.LTR: summary += ">"; break;

                case Word.Direction.RTL: summary += "<"; break;

                case null: summary += "?"; break;
            }

            summary += ", l";
            // A switch on a bool? matches the true and false cases, and default catches null.
            switch (isLarge)
            {
                case true: summary += "+"; break;

                case false: summary += "-"; break;

                default: summary += "?"; break;
            }

            summary += ", i";
            switch (isItalic)
            {
                case true: summary += "+"; break;

                case false: summary += "-"; break;
              
                default: summary += "?"; break;
            }
            
            summary += ", b";
            switch (isBold)
            {
                case true: summary += "+"; break;

                case false: summary += "-"; break;
             
                default: summary += "?"; break;
            }

            // The four margin values appear in the order left indent, right indent, above, below.
            // None, Small, Medium and Large are shown as 0, 10, 20 and 30.
            summary += ", M(";
            switch (indentLeft)
            {
                case Word.MarginSize.None: summary += "0"; break;

                case Word.MarginSize.Small: summary += "10"; break;

                case Word.MarginSize.Medium: summary += "20"; break;

                case Word.MarginSize.Large: summary += "30"; break;

                case null: summary += "?"; break;
            }
            summary += ", ";
            switch (indentRight)
            {
                case Word.MarginSize.None: summary += "0"; break;

                case Word.MarginSize.Small: summary += "10"; break;

                case Word.MarginSize.Medium: summary += "20"; break;

                case Word.MarginSize.Large: summary += "30"; break;

                case null: summary += "?"; break;
            }
            summary += ", ";
            switch (marginAbove)
            {
                case Word.MarginSize.None: summary += "0"; break;

                case Word.MarginSize.Small: summary += "10"; break;

                case Word.MarginSize.Medium: summary += "20"; break;

                case Word.MarginSize.Large: summary += "30"; break;

                case null: summary += "?"; break;
            }
            summary += ", ";
            switch (marginBelow)
            {
                case Word.MarginSize.None: summary += "0"; break;

                case Word.MarginSize.Small: summary += "10"; break;

                case Word.MarginSize.Medium: summary += "20"; break;

                case Word.MarginSize.Large: summary += "30"; break;

                case null: summary += "?"; break;
            }
            summary += "), F";
            switch (indentFirst)
            {
                case true: summary += "+"; break;

                case false: summary += "-"; break;

                default: summary += "?"; break;
            }
            summary += ", B";
            switch (pageBreakAfter)
            {
                case true: summary += "+"; break;

                case false: summary += "-"; break;

                default: summary += "?"; break;
            }
            return summary;
        }

        public void SetFromDeclarations(List<CSS.Declaration> declarations)
        {
            // Declarations are applied in list order, so a later declaration of the same property
            // overwrites an earlier one, except where its branch leaves the field untouched.
            foreach (Declaration dec in declarations)
            	SetFromDeclaration(dec);
        }

        public void SetFromDeclaration(Declaration dec)
        {
            string attribute = dec.Name;
            // Only the first term of the expression is read, and the code assumes at least one
            // term exists. Any further terms, such as the extra values of a margin shorthand, are
            // ignored.
            string value = dec.Expression.Terms[0].Value;
            Unit? unit = dec.Expression.Terms[0].Unit;
            SetFromAttributeValue(attribute, value, unit);
        }

        public void SetFromAttributeValue(String attribute, String value, Unit? unit)
        {
            // Property names and keywords are compared exactly and case-sensitively. An unknown
            // property, or an unknown keyword for text-align or direction, leaves every field as
            // it was.
            if(attribute == "text-align")
            {
                if (value == "left")
                    align = Word.Alignment.Left;
                else if (value == "right")
                    align = Word.Alignment.Right;
                else if (value == "center")
                    align = Word.Alignment.Center;
                else if (value == "justify")
                    align = Word.Alignment.Justify;
                }

            else if (attribute == "font-weight")
            {
                // Only the keyword bold sets the flag. Normal or numeric weights leave isBold
                // unchanged rather than setting it false, so an earlier bold survives.
                if (value == "bold")
                    isBold = true;
                }

            else if (attribute == "font-style")
            {
                // As with bold, only italic sets the flag; other styles never clear it.
                if (value == "italic")
                    isItalic = true;
                }

            else if (attribute == "font-size")
            {
                // Any value containing large counts, so large, x-large, xx-large and larger all
                // set true. Values such as small, medium or 12 set false.
                if (value.IndexOf("large") != -1)
                    isLarge = true;
                else
                    isLarge = false;
                }

            else if (attribute == "direction")
            {
                if (value == "ltr")
                    direction = Word.Direction.LTR;
                else if (value == "rtl")
                    direction = Word.Direction.RTL;
                }

            else if (attribute == "margin")
            {
                try
                {
                    // Remove any decimal portion of the number
                    if (value.Contains("."))
                        value = value.Split('.')[0];
                    if (value == "")
                        value = "0";
                    // Zero skips GuessMarginSize. Negative numbers such as -10 still go there and
                    // come back as None because they fall at or below 2.
                    if (Convert.ToDouble(value) == 0)
                    {
                        indentLeft = Word.MarginSize.None;
                        indentRight = Word.MarginSize.None;
                    }
                    else
                    {
                        indentLeft = GuessMarginSize(Convert.ToDouble(value), unit);
                        indentRight = GuessMarginSize(Convert.ToDouble(value), unit);
                    }
                }
                catch (FormatException)
                {
                    indentLeft = Word.MarginSize.None;
                    indentRight = Word.MarginSize.None;
                }
            }

            else if (attribute == "margin-left")
            {
                // Same parsing as the shorthand, applied to the left indent only. For example, 15
                // with unit PX becomes 7.5 in GuessMarginSize and gives Small.
                try
                {
                    // Remove any decimal portion of the number
                    if (value.Contains("."))
                        value = value.Split('.')[0];
                    if (value == "")
                        value = "0";
                    if (Convert.ToDouble(value) == 0)
                        indentLeft = Word.MarginSize.None;
                    else
                        indentLeft = GuessMarginSize(Convert.ToDouble(value), unit);
                }
                catch (FormatException)
                {
                    indentLeft = Word.MarginSize.None;
                }
            }

            else if (attribute == "margin-right")
            {
                // Mirrors margin-left but sets only the right indent.
                try
                {
                    // Remove any decimal portion of the number
                    if (value.Contains("."))
                        value = value.Split('.')[0];
                    if (value == "")
                        value = "0";
                    if (Convert.ToDouble(value) == 0)
                        indentRight = Word.MarginSize.None;
                    else
                        indentRight = GuessMarginSize(Convert.ToDouble(value), unit);
                }
                catch (FormatException)
                {
                    indentRight = Word.MarginSize.None;
                }
            }

            else if (attribute == "margin-top")
            {
                // margin-top and margin-bottom feed marginAbove and marginBelow instead of the
                // indents, with the same truncation and the same fallback to None.
                try
                {
                    // Remove any decimal portion of the number
                    if (value.Contains("."))
                        value = value.Split('.')[0];
                    if (value == "")
                        value = "0";
                    if (Convert.ToDouble(value) == 0)
                        marginAbove = Word.MarginSize.None;
                    else
                        marginAbove = GuessMarginSize(Convert.ToDouble(value), unit);
                }
                catch (FormatException)
                {
                    marginAbove = Word.MarginSize.None;
                }
            }

            else if (attribute == "margin-bottom")
            {
                try
                {
                    // Remove any decimal portion of the number
                    if (value.Contains("."))
                        value = value.Split('.')[0];
                    if (value == "")
                        value = "0";
                    if (Convert.ToDouble(value) == 0)
                        marginBelow = Word.MarginSize.None;
                    else
                        marginBelow = GuessMarginSize(Convert.ToDouble(value), unit);
                }
                catch (FormatException)
                {
                    marginBelow = Word.MarginSize.None;
                }
            }

            else if (attribute == "text-indent")
            {
                // Any non-zero whole part turns on first-line indentation and the size itself is
                // discarded. A value under 1, such as 0.8em, truncates to 0 and turns it off.
                try
                {
                    // Remove any decimal portion of the number
                    if (value.Contains("."))
                        value = value.Split('.')[0];
                    if (value == "")
                        value = "0";
                    if (Convert.ToDouble(value) == 0)
                        indentFirst = false;
                    else
                        indentFirst = true;
                }
                catch (FormatException)
                {
                    indentFirst = false;
                }
            }

            else if (attribute == "page-break-after")
            {
                // The keywords always, left and right ask for a break. Any other value, such as
                // auto or avoid, sets false.
                if (value == "always" || value == "left" || value == "right")
                    pageBreakAfter = true;
                else
                    pageBreakAfter = false;
            }

            else if (attribute == "page-break-before")
            {
                // pageBreakBefore is recorded and merged by Add, but ToString and
                // SetWordAttribsFromSelf do not use it.
                if (value == "always" || value == "left" || value == "right")
                    pageBreakBefore = true;
                else
                    pageBreakBefore = false;
            }
        }

        public Word.MarginSize GuessMarginSize(double size, Unit? unit)
        {
            // Scales the length by a per-unit factor onto one common scale and buckets the result:
            // 2 or less is None, below 10 is Small, below 20 is Medium, otherwise Large. For
            // example, 1 CM gives 20 and Large, 3 EM gives 12 and Medium, and 8 PX gives 4 and
            // Small.
            double guessed_size = 0;
            // A missing unit uses the number as it stands, just like PT, Percent and any unit not
            // listed.
            if (unit == null)
                guessed_size = size;
            else
            {
                switch (unit)
                {
                    case Unit.IN: guessed_size = 50 * size; break;
                    case Unit.CM: guessed_size = 20 * size; break;
                    case Unit.MM: guessed_size = 2 * size; break;
                    case Unit.EM: guessed_size = 4 * size; break;
                    case Unit.EX: guessed_size = 2 * size; break;
                    case Unit.PT: guessed_size = size; break;
                    case Unit.PC: guessed_size = 4 * size; break;
                    case Unit.PX: guessed_size = (size / 2); break;
                    case Unit.Percent: guessed_size = size; break;
                    default: guessed_size = size; break;
                }
            }
            if (guessed_size <= 2) return Word.MarginSize.None;
            // 1 < 10
            else if (10 > guessed_size) return Word.MarginSize.Small;
            // 2 < 20
            else if (20 > guessed_size) return Word.MarginSize.Medium;
            // 3 >= 20
            else return Word.MarginSize.Large;
        }
    
        public void Add(WordAttributes that)
        {
            // Each field that is non-null in the argument replaces the value here, and null fields
            // there leave this one alone. The argument is not changed. The outcome depends on call
            // order, since the last non-null value added wins.
            if(null != that.align)
                this.align = that.align;
            if (null!=that.direction)
                this.direction = that.direction;
            if(null != that.indentLeft)
                this.indentLeft = that.indentLeft;
            if(null != that.indentRight)
                this.indentRight = that.indentRight;
            if(null != that.marginAbove)
                this.marginAbove = that.marginAbove;
            if(null != that.marginBelow)
                this.marginBelow = that.marginBelow;
            if(null != that.isLarge)
                this.isLarge = that.isLarge;
            if(null != that.isItalic)
                this.isItalic = that.isItalic;
            if(null != that.isBold)
                this.isBold = that.isBold;
            if(null != that.indentFirst)
                this.indentFirst = that.indentFirst;
            if(null != that.pageBreakAfter)
                this.pageBreakAfter = that.pageBreakAfter;
            if(null != that.pageBreakBefore)
                this.pageBreakBefore = that.pageBreakBefore;
        }

        // Class variables
        public Word.Alignment? align;
        /// <summary>
        /// The fields are nullable so that null can mark a property no declaration has set. Add and
        /// ToString rely on that difference, while SetWordAttribsFromSelf turns null into a
        /// default.
        /// </summary>
        public bool? isLarge;
        public bool? isItalic;
        public bool? isBold;
        public Word.MarginSize? indentLeft;
        public Word.MarginSize? indentRight;
        public Word.MarginSize? marginAbove;
        public Word.MarginSize? marginBelow;
        public bool? indentFirst;
        public bool? pageBreakAfter;
        public bool? pageBreakBefore;
        public Word.Direction? direction;

    }
}
