/*
 * Defines each setting the reader knows, with its factory value, limits, how much work a change
 * undoes, and its screen text, plus the conversions between values and the text shown on screen or
 * stored in the .fst file. Factory builds a fresh Setting for a name from FactoryNames, working
 * out the font and temp folder on first need. The value property marks a setting as set once it is
 * assigned. ValueToFileString and TypeName write a value as text, and ValueFromFileString reads it
 * back into the same type. SameValue compares values by meaning, and ShowSettingDialog picks an
 * editing dialog by the value's type.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Freda2
{
    /// <summary>
    /// One named setting: its value (stored as exactly its type, since callers unbox it with a
    /// cast), its limits, how much background work a change to it undoes, and the text the
    /// settings screens show. A setting with no friendly name is internal: it is not listed and
    /// cannot go into a preset.
    /// </summary>
    public class Setting
    {
        // The order matters: callers compare levels with >=. Book reloads the book, Words reloads
        // the words of each chapter, Sizes measures them again, Positions paginates again and None
        // only stores the value.
        public enum Invalidates { None, Positions, Sizes, Words, Book }
        /// <summary>
        /// NoOverride keeps the direction the book gives, and LTR and RTL replace it;
        /// ValueToFriendlyString shows any other value as the book's own direction.
        /// </summary>
        public enum ForceRTL { NoOverride, LTR, RTL }
        public enum ForceAlignment { NoOverride, Justified, Left, Right, Centred }
        /// <summary>
        /// Shown on screen as Open shortcuts, Turn the page and Nothing; any value outside these
        /// three also shows as Nothing.
        /// </summary>
        public enum TapAction { OpenShortcuts, NextPageUp, DoNothing }
        public enum SwipeAction { UpDown, LeftRight }
        // P = portrait, L = landscape (rotated left), R = rotated right, U = upside down
        public enum PermissibleOrientations { PL, PLR, PLUR }

        /// <summary>
        /// Wraps the font enumeration that FactoryFontName relies on to check whether its preferred
        /// family is installed.
        /// </summary>
        public class FontInformation
        {
            public static List<string> ListInstalledFonts()
            {
                List<string> fonts = new List<string>();
                InstalledFontCollection collection = new InstalledFontCollection();
                foreach (FontFamily family in collection.Families)
                {
                    // Contains keeps each family name once, even if the collection reports the
                    // same name more than once.
                    if (!fonts.Contains(family.Name))
                    {
                        fonts.Add(family.Name);
                    }
                }
                // The collection holds system font resources, so it is disposed once the names are
                // copied out; the copied strings stay usable afterwards.
                collection.Dispose();
                // List.Sort with no comparer orders the names by the current culture's string
                // comparison.
                fonts.Sort();
                return fonts;
            }
        }

        /// <summary>
        /// The key a setting is found by; for factory settings it is one of FactoryNames.
        /// </summary>
        public string name;
        /// <summary>
        /// minValue, maxValue and stepSize are only given by the numeric constructor; settings
        /// built with the other constructor leave all three at zero.
        /// </summary>
        public double minValue;
        public double maxValue;
        public double stepSize;
        public Invalidates invalidates;
        /// <summary>
        /// Empty for internal settings such as tempfolder, bookname, screenwidth and screenheight,
        /// which keeps them off the settings screens and out of presets.
        /// </summary>
        public string friendlyName;
        public string documentationString;

        // Set once the value has been given, so that a Settings can tell which of its settings
        // were defined (Defines, Import, SaveToFile) from those only read at their factory value.
        internal bool isSet;
        /// <summary>
        /// Holds the value boxed as exactly its own type, so an int setting must be given an int
        /// and not, say, a double, or the callers' unboxing casts fail.
        /// </summary>
        private object _mValue;

        /// <summary>
        /// Only assignment through this property sets isSet; reading leaves it alone, and the
        /// constructor fills the field directly, so a fresh setting counts as unset.
        /// </summary>
        public object value
        {
            get { return _mValue; }
            set { _mValue = value; isSet = true; }
        }

        /// <summary>
        /// For settings without numeric limits: colours, booleans, enums, strings and encodings.
        /// isSet starts false even though a value is given, because that value is the factory one.
        /// </summary>
        public Setting(string name, object value, Invalidates invalidates, string friendlyName, string documentationString)
        {
            this.name = name;
            this._mValue = value;
            this.invalidates = invalidates;
            this.friendlyName = friendlyName;
            this.documentationString = documentationString;
            this.isSet = false;
        }

        /// <summary>
        /// Limits and step are given as doubles whatever the value's own type; for example fontsize
        /// holds int 12 within 6 to 36 in steps of 1, and linespacing holds float 1.0 within 0.5 to
        /// 3.0 in steps of 0.1.
        /// </summary>
        public Setting(string name, object value, double minValue, double maxValue, double stepSize, Invalidates invalidates, string friendlyName, string documentationString)
            : this(name, value, invalidates, friendlyName, documentationString)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.stepSize = stepSize;
        }

        #region Factory settings

        // The order in which the settings are listed and saved.
        public static readonly string[] FactoryNames = new string[] {
            "fontname", "fontsize", "fgcolor", "bgcolor", "hrefcolor", "texture",
            "linespacing", "maxmargin", "pageborderwidth", "showpagenumber", "forcealignment",
            "forceindentfirstline", "forcelinebreakafterpara", "suppressconsecutiveblanklines",
            "forcelinedirection", "forceworddirection", "forcelogogrammode",
            "encoding", "overrideencoding", "smartparabreaksintxtfiles", "unzipfilesfromepub",
            "tapedgeaction", "tapmiddleaction", "swipeaction", "edgewidth", "animatescrolling",
            "nontouchscreenui", "showclockandbattery", "lockorientation", "permissibleorientations",
            "rsvpwpm", "autoopenlastbook", "promptbeforenetworkaccess", "dictionarycommand",
            "defaultopdscatalog", "tempfolder", "bookname", "screenwidth", "screenheight" };

        /// <summary>
        /// A new setting holding the factory value of that name; null for a name Freda does not
        /// know.
        /// </summary>
        public static Setting Factory(string name)
        {
            // Every name in FactoryNames has a case here. Each call builds a new Setting, so a
            // caller may change the one returned without touching any other.
            switch (name)
            {
                case "fontname":
                    return new Setting(name, FactoryFontName(), Invalidates.Sizes, "Font",
                        "The font the text of books is drawn in.");
                // An int value, so it must be read back with an (int) cast even though its limits
                // are doubles.
                case "fontsize":
                    return new Setting(name, 12, 6, 36, 1, Invalidates.Sizes, "Font size",
                        "The size of the text, in points.");
                case "fgcolor":
                    return new Setting(name, Color.FromArgb(0, 0, 0), Invalidates.None, "Text colour",
                        "The colour of the text.");
                case "bgcolor":
                    return new Setting(name, Color.FromArgb(255, 255, 255), Invalidates.None, "Background colour",
                        "The colour of the page behind the text, when no texture is used.");
                case "hrefcolor":
                    return new Setting(name, Color.FromArgb(0, 0, 192), Invalidates.None, "Link colour",
                        "The colour of text that links to another place.");
                case "texture":
                    return new Setting(name, "(none)", Invalidates.None, "Background texture",
                        "A picture drawn behind the text instead of the background colour, or (none).");
                // A float value (1.0f), so the file and friendly forms take their float branches;
                // for example 1.5f shows as 1.5.
                case "linespacing":
                    return new Setting(name, 1.0f, 0.5, 3.0, 0.1, Invalidates.Positions, "Line spacing",
                        "The space between lines, as a multiple of the height of the text.");
                case "maxmargin":
                    return new Setting(name, 15, 0, 60, 1, Invalidates.Positions, "Indent width",
                        "How far indented text and block quotes are moved in from the edges.");
                case "pageborderwidth":
                    return new Setting(name, 8, 0, 60, 1, Invalidates.Positions, "Page border",
                        "The empty border around the text on each page, in pixels.");
                case "showpagenumber":
                    return new Setting(name, true, Invalidates.Positions, "Show page numbers",
                        "Shows the page number at the foot of each page.");
                case "forcealignment":
                    return new Setting(name, ForceAlignment.NoOverride, Invalidates.Positions, "Text alignment",
                        "Aligns every paragraph this way, instead of as the book says.");
                case "forceindentfirstline":
                    return new Setting(name, false, Invalidates.Positions, "Indent paragraphs",
                        "Indents the first line of every paragraph.");
                case "forcelinebreakafterpara":
                    return new Setting(name, false, Invalidates.Positions, "Blank line after paragraphs",
                        "Leaves a blank line after every paragraph.");
                case "suppressconsecutiveblanklines":
                    return new Setting(name, true, Invalidates.Positions, "Remove repeated blank lines",
                        "Shows several blank lines in a row as one.");
                // Sits at the Words level, above Sizes and Positions in the Invalidates order,
                // whereas the alignment and paragraph options above only reach Positions.
                case "forcelinedirection":
                    return new Setting(name, ForceRTL.NoOverride, Invalidates.Words, "Line direction",
                        "Lays lines out right to left or left to right, instead of as the book says.");
                // Only titles and authors in the bookshelf and library use this, so it is None and
                // the open book is not laid out again.
                case "forceworddirection":
                    return new Setting(name, ForceRTL.NoOverride, Invalidates.None, "Title direction",
                        "Draws titles and authors in the bookshelf and library right to left or left to right.");
                case "forcelogogrammode":
                    return new Setting(name, false, Invalidates.Words, "Character-by-character mode",
                        "Treats each character as a word, for scripts written without spaces.");
                // Holds an Encoding object rather than a name. SameValue compares it by code page,
                // and the file stores it by web name, so UTF-8 is written as utf-8.
                case "encoding":
                    return new Setting(name, Encoding.UTF8, Invalidates.Book, "Text encoding",
                        "The encoding of text files, and of other books when the override is on.");
                case "overrideencoding":
                    return new Setting(name, false, Invalidates.Words, "Override book encoding",
                        "Reads every book in the chosen text encoding, whatever the book says.");
                case "smartparabreaksintxtfiles":
                    return new Setting(name, true, Invalidates.Words, "Smart paragraphs in text files",
                        "Joins the lines of a text file into paragraphs, breaking only at blank lines.");
                case "unzipfilesfromepub":
                    return new Setting(name, false, Invalidates.Book, "Unzip whole books",
                        "Extracts every file of an EPUB book at once, instead of each file when it is needed.");
                // The edge of the page turns the page by default, while the middle opens the
                // shortcuts.
                case "tapedgeaction":
                    return new Setting(name, TapAction.NextPageUp, Invalidates.None, "Tap on the edge",
                        "What a tap near the edge of the page does.");
                case "tapmiddleaction":
                    return new Setting(name, TapAction.OpenShortcuts, Invalidates.None, "Tap in the middle",
                        "What a tap in the middle of the page does.");
                case "swipeaction":
                    return new Setting(name, SwipeAction.LeftRight, Invalidates.None, "Swipe direction",
                        "Which way a swipe turns the page.");
                // A percentage of the page, from 5 to 45 in steps of 1, that counts as the edge
                // for taps.
                case "edgewidth":
                    return new Setting(name, 20, 5, 45, 1, Invalidates.None, "Edge width",
                        "How much of the page, in percent, counts as its edge for taps.");
                case "animatescrolling":
                    return new Setting(name, true, Invalidates.None, "Animate page turns",
                        "Slides the pages when they turn.");
                case "nontouchscreenui":
                    return new Setting(name, false, Invalidates.None, "No touch screen",
                        "Lists every setting here, for devices without a touch screen.");
                case "showclockandbattery":
                    return new Setting(name, true, Invalidates.None, "Show clock and battery",
                        "Shows the time and the battery level over the page.");
                case "lockorientation":
                    return new Setting(name, false, Invalidates.None, "Lock orientation",
                        "Keeps the screen the way it is when the device is turned.");
                case "permissibleorientations":
                    return new Setting(name, PermissibleOrientations.PL, Invalidates.None, "Rotations",
                        "The orientations the rotate command steps through.");
                // A float like linespacing, although its limits are whole numbers; 300f is written
                // with the round-trip format and shown as 300.
                case "rsvpwpm":
                    return new Setting(name, 300f, 100, 1000, 50, Invalidates.None, "Flash reading speed",
                        "Words per minute when words are flashed one at a time.");
                case "autoopenlastbook":
                    return new Setting(name, true, Invalidates.None, "Open last book on start",
                        "Opens the most recent book when Freda starts.");
                case "promptbeforenetworkaccess":
                    return new Setting(name, false, Invalidates.None, "Ask before network access",
                        "Asks before Freda downloads anything.");
                // (none) is the same text texture uses to mean no value.
                case "dictionarycommand":
                    return new Setting(name, "(none)", Invalidates.None, "Dictionary program",
                        "The program that looks up words: program|arguments, with {0} for the word, or (none).");
                case "defaultopdscatalog":
                    return new Setting(name, "http://127.0.0.1/catalog.atom", Invalidates.None, "Default OPDS catalog",
                        "The address first offered when a catalog is added to the library.");
                // FactoryTempFolder runs each time this case is asked for, so building the factory
                // setting can create the folder on disk.
                case "tempfolder":
                    return new Setting(name, FactoryTempFolder(), Invalidates.Book, "",
                        "The folder that holds the unpacked books and downloads.");
                case "bookname":
                    return new Setting(name, "", Invalidates.Book, "", "The id of the open book.");
                // The limits run from 0 to 10000 pixels, and a change sits at the Sizes level.
                case "screenwidth":
                    return new Setting(name, 240, 0, 10000, 1, Invalidates.Sizes, "", "The width of the screen, in pixels.");
                case "screenheight":
                    return new Setting(name, 320, 0, 10000, 1, Invalidates.Sizes, "", "The height of the screen, in pixels.");
                // Unknown names give null rather than throwing, so callers must check the result.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Holds the result after the first lookup, so the installed fonts are listed only once per
        /// run; null means it has not been worked out yet.
        /// </summary>
        private static string _mFactoryFontName = null;

        private static string FactoryFontName()
        {
            // The device's font where this machine has it, else its own sans-serif font.
            if (_mFactoryFontName == null)
            {
                List<string> fonts = FontInformation.ListInstalledFonts();
                // The preferred family is used only if the installed list has that exact name;
                // otherwise the name of the generic sans-serif family is used.
                _mFactoryFontName = fonts.Contains("Tahoma") ? "Tahoma" : FontFamily.GenericSansSerif.Name;
            }
            return _mFactoryFontName;
        }

        /// <summary>
        /// A folder named freda2temp in the program's folder, created if needed (the temp folder
        /// must exist, or the caches cannot be opened); the system temp folder if that fails.
        /// </summary>
        private static string FactoryTempFolder()
        {
            string folder = Program.ProgramFolder;
            // Program.ProgramFolder may be null, empty or a folder that does not exist, and then
            // the folder of the running assembly is used instead.
            if ((folder == null) || (folder == "") || !Directory.Exists(folder))
            {
                // CodeBase is a URI, so it goes through Uri.LocalPath to become a file path before
                // its directory is taken.
                folder = Path.GetDirectoryName(new Uri(typeof(Setting).Assembly.CodeBase).LocalPath);
            }
            string path = Path.Combine(folder, "freda2temp");
            // CreateDirectory can throw, for example where the program folder cannot be written,
            // and then the system temp folder is used instead.
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
            catch (Exception)
            {
                // No freda2temp subfolder is made here, so files go straight into the system temp
                // folder.
                path = Path.GetTempPath();
            }
            return path;
        }

        #endregion

        #region Text

        /// <summary>
        /// Recomputed from the current value on every read.
        /// </summary>
        public string friendlyValueString
        {
            get { return ValueToFriendlyString(value); }
        }

        public static string ValueToFriendlyString(object v)
        {
            // Null shows as empty text rather than throwing.
            if (v == null) { return ""; }
            // Booleans are caught before the general fallback, which would give True or False.
            if (v is bool) { return (bool)v ? "On" : "Off"; }
            if (v is Color)
            {
                Color c = (Color)v;
                // Alpha is left out, so the factory link colour shows as RGB(0,0,192).
                return "RGB(" + c.R.ToString() + "," + c.G.ToString() + "," + c.B.ToString() + ")";
            }
            if (v is Encoding) { return ((Encoding)v).WebName; }
            // At most two decimals with trailing zeros dropped, so 1.0f shows as 1 and 300f as
            // 300.
            if (v is float) { return ((float)v).ToString("0.##", CultureInfo.InvariantCulture); }
            if (v is ForceRTL)
            {
                switch ((ForceRTL)v)
                {
                    case ForceRTL.LTR: return "Left to right";
                    case ForceRTL.RTL: return "Right to left";
                    default: return "As the book says";
                }
            }
            // The other alignments show their enum name as it stands: Justified, Left, Right or
            // Centred.
            if (v is ForceAlignment)
            {
                if ((ForceAlignment)v == ForceAlignment.NoOverride) { return "As the book says"; }
                return v.ToString();
            }
            if (v is TapAction)
            {
                switch ((TapAction)v)
                {
                    case TapAction.OpenShortcuts: return "Open shortcuts";
                    case TapAction.NextPageUp: return "Turn the page";
                    default: return "Nothing";
                }
            }
            if (v is SwipeAction)
            {
                // Any value other than UpDown shows as left and right.
                return ((SwipeAction)v == SwipeAction.UpDown) ? "Up and down" : "Left and right";
            }
            if (v is PermissibleOrientations)
            {
                switch ((PermissibleOrientations)v)
                {
                    case PermissibleOrientations.PL: return "Portrait, landscape";
                    case PermissibleOrientations.PLR: return "Portrait, both landscapes";
                    default: return "All four";
                }
            }
            // Ints, strings and any other type fall through to invariant conversion, so 12 shows
            // as 12 and (none) as (none).
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The value as the .fst file holds it: invariant culture, colours as AARRGGBB, encodings by
        /// their web name, enums by their name.
        /// </summary>
        public static string ValueToFileString(object v)
        {
            // ToArgb includes alpha, so the factory link colour becomes FF0000C0; X8 always writes
            // eight hex digits, keeping leading zeros.
            if (v is Color) { return ((Color)v).ToArgb().ToString("X8"); }
            if (v is Encoding) { return ((Encoding)v).WebName; }
            // R writes enough digits for float.Parse to give back the same float, unlike the
            // rounded friendly form.
            if (v is float) { return ((float)v).ToString("R", CultureInfo.InvariantCulture); }
            // Enums are written by their name, which Enum.Parse reads back, and bools as True or
            // False, which bool.Parse accepts.
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads a value written by ValueToFileString back into the given type.
        /// </summary>
        public static object ValueFromFileString(Type t, string s)
        {
            // Text that does not fit the type throws from the parse call; nothing is caught here.
            if (t == typeof(bool)) { return bool.Parse(s); }
            if (t == typeof(int)) { return int.Parse(s, CultureInfo.InvariantCulture); }
            if (t == typeof(float)) { return float.Parse(s, CultureInfo.InvariantCulture); }
            if (t == typeof(string)) { return s; }
            // Hex parsing reads FF0000C0 as a negative int, which FromArgb takes as alpha 255, red
            // 0, green 0 and blue 192.
            if (t == typeof(Color)) { return Color.FromArgb(int.Parse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture)); }
            // IsAssignableFrom rather than ==, because the type passed in can be a class derived
            // from Encoding instead of Encoding itself.
            if (typeof(Encoding).IsAssignableFrom(t)) { return Encoding.GetEncoding(s); }
            if (t.IsEnum) { return Enum.Parse(t, s); }
            // Any type not listed above cannot be read back from the file.
            throw new FormatException("Unknown setting type " + t.Name);
        }

        /// <summary>
        /// The name of a value's type in the .fst file.
        /// </summary>
        public static string TypeName(object v)
        {
            // Encodings are caught before the fallback because a stored encoding's own class can
            // be a derived one; enums fall through to their type name, such as ForceRTL.
            if (v is Color) { return "color"; }
            if (v is Encoding) { return "encoding"; }
            if (v is bool) { return "bool"; }
            if (v is int) { return "int"; }
            if (v is float) { return "float"; }
            if (v is string) { return "string"; }
            return v.GetType().Name;
        }

        /// <summary>
        /// Values compare by what they mean: colours by their ARGB value (Color.Equals also
        /// compares names), encodings by code page.
        /// </summary>
        public static bool SameValue(object a, object b)
        {
            // Two nulls are equal, and a null never equals a value.
            if (a == null || b == null) { return a == b; }
            if (a is Color && b is Color) { return ((Color)a).ToArgb() == ((Color)b).ToArgb(); }
            if (a is Encoding && b is Encoding) { return ((Encoding)a).CodePage == ((Encoding)b).CodePage; }
            // Everything else uses its own Equals, which for boxed numbers and enums also needs
            // the same type: int 12 does not equal float 12.
            return a.Equals(b);
        }

        #endregion

        /// <summary>
        /// Shows a dialog fitted to the type of this setting and returns the new value, or null
        /// when the user cancels. returnTo is shown again when the dialog closes.
        /// </summary>
        public object ShowSettingDialog(Form returnTo)
        {
            // Colours get the colour picker; every other type goes to the general edit form, which
            // is given the whole setting.
            if (value is Color)
            {
                FormChooseColour fm = new FormChooseColour(returnTo);
                fm.labelName.Text = friendlyName;
                fm.labelDocString.Text = documentationString;
                Color c = (Color)value;
                // Each track bar starts at one channel of the current colour; only red, green and
                // blue are offered.
                fm.trackBarRed.Value = c.R;
                fm.trackBarGreen.Value = c.G;
                fm.trackBarBlue.Value = c.B;
                // Runs once all three bars hold their values. On OK the label's BackColor is
                // returned, so that label carries the chosen colour.
                fm.UpdateColourLabel();
                if (fm.ShowDialog() == DialogResult.OK)
                {
                    return fm.labelColour.BackColor;
                }
                return null;
            }

            // The form's result is returned only on OK; because null stands for cancel, a caller
            // cannot tell a cancel from a null result.
            FormEditSetting form = new FormEditSetting(returnTo, this);
            if (form.ShowDialog() == DialogResult.OK)
            {
                return form.result;
            }
            return null;
        }
    }
}
