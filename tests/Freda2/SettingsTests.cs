/*
 * Tests the Settings store and the screens that edit it. The first two tests work on Settings
 * objects directly. One saves a partly changed set to a file and reads it back, either over
 * factory values or into an empty set. The other checks the level of redraw work each change
 * reports through Different, SignificantlyDifferent and KeyString. The remaining tests start the
 * program and drive its modal forms with RunScript, which plays When steps from a timer while the
 * opening UIAction call waits inside ShowDialog. Each step calls the form's private handlers by
 * name through Call and Get, and the test then checks the applied values or saved files.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Freda2;
using Xunit;
using static Tests.Freda2.FredaTestHelper;

namespace Tests.Freda2
{
    /// <summary>
    /// xUnit never runs tests of one collection in parallel, which these tests need because they
    /// share the started program, its folders and Application.OpenForms.
    /// </summary>
    [Collection("Freda2")]
    public class SettingsTests
    {
        // ---- Settings files and invalidation levels ----

        [Fact]
        public void PartialFileLeavesOtherSettingsAtFactoryValuesAndKeepsTypes()
        {
            // A new folder named by a GUID keeps runs apart; it is deleted at the end of the test.
            string folder = Path.Combine(Path.GetTempPath(), "fredasettings-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "partial.fst");

            // A new Settings holds only what is set through its indexer. That gives seven entries,
            // one of each value type the file must round-trip: int, float, Color, Encoding, enum,
            // bool, and a string holding a pipe, a placeholder and a tab.
            Settings changed = new Settings();
            changed["fontsize"].value = 20;
            changed["linespacing"].value = 1.5f;
            changed["fgcolor"].value = Color.FromArgb(10, 20, 30);
            changed["encoding"].value = Encoding.GetEncoding("iso-8859-1");
            changed["forcealignment"].value = Setting.ForceAlignment.Centred;
            changed["showpagenumber"].value = false;
            changed["dictionarycommand"].value = "dict|{0}\tx";
            changed.SaveToFile(file);

            // Factory values are loaded first and the file is read over them, so only keys present
            // in the file are replaced.
            Settings s = new Settings();
            s.LoadFactorySettings();
            s.LoadFromFile(file);
            Assert.Equal(20, (int)s["fontsize"].value);
            Assert.Equal(1.5f, (float)s["linespacing"].value);
            // Colours are compared through ToArgb, because Color equality also compares how the
            // colour was made (named or from ARGB), not only its components.
            Assert.Equal(Color.FromArgb(10, 20, 30).ToArgb(), ((Color)s["fgcolor"].value).ToArgb());
            // The Encoding read back must carry the code page of the one saved.
            Assert.Equal(28591, ((Encoding)s["encoding"].value).CodePage);
            Assert.Equal(Setting.ForceAlignment.Centred, (Setting.ForceAlignment)s["forcealignment"].value);
            Assert.False((bool)s["showpagenumber"].value);
            Assert.Equal("dict|{0}\tx", (string)s["dictionarycommand"].value);
            // not in the file: factory values
            Assert.Equal(Setting.Factory("bgcolor").value, s["bgcolor"].value);
            Assert.Equal(Setting.Factory("maxmargin").value, s["maxmargin"].value);

            // a file read into an empty Settings defines only what the file holds
            Settings only = new Settings();
            // Without LoadFactorySettings the result defines only the file's keys, so the count
            // equals the seven entries saved.
            only.LoadFromFile(file);
            Assert.Equal(7, only.Count);
            Assert.False(only.Defines("bgcolor"));

            // a missing file changes nothing
            s.LoadFromFile(Path.Combine(folder, "missing.fst"));
            Assert.Equal(20, (int)s["fontsize"].value);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void DifferentReportsWhatEachChangeInvalidates()
        {
            // current holds every factory value. Each case below builds a Settings holding one
            // changed key and compares it against current.
            Settings current = new Settings();
            current.LoadFactorySettings();

            // iv is passed by ref and reset to None before each case, so the assertion sees only
            // the level that one change reports.
            Setting.Invalidates iv = Setting.Invalidates.None;
            Settings font = new Settings();
            font["fontname"].value = "Some Other Font";
            Assert.True(current.Different(font, ref iv));
            Assert.Equal(Setting.Invalidates.Sizes, iv);

            iv = Setting.Invalidates.None;
            Settings border = new Settings();
            // Adding 4 to the current width guarantees the value differs.
            border["pageborderwidth"].value = (int)current["pageborderwidth"].value + 4;
            Assert.True(current.Different(border, ref iv));
            Assert.Equal(Setting.Invalidates.Positions, iv);

            iv = Setting.Invalidates.None;
            Settings colour = new Settings();
            colour["bgcolor"].value = Color.FromArgb(1, 2, 3);
            Assert.True(current.Different(colour, ref iv));
            // A background colour is still a difference, yet it reports no invalidation level at
            // all.
            Assert.Equal(Setting.Invalidates.None, iv);
            // a colour alone undoes no work, and keeps the cache keys
            Assert.False(current.SignificantlyDifferent(colour, ref iv));
            // Import lays one set over another, with later imports winning for the keys they
            // define. recoloured is therefore current with only bgcolor changed, and its Positions
            // key must match current's.
            Settings recoloured = new Settings();
            recoloured.Import(current);
            recoloured.Import(colour);
            Assert.Equal(current.KeyString(Setting.Invalidates.Positions), recoloured.KeyString(Setting.Invalidates.Positions));

            // the same value (a colour by its ARGB value) is no difference
            Settings same = new Settings();
            // Rebuilt from its ARGB integer, this Color need not be Color.Equals to the factory
            // value, yet Different must see no change.
            same["fgcolor"].value = Color.FromArgb(((Color)current["fgcolor"].value).ToArgb());
            Assert.False(current.Different(same, ref iv));

            // a font change gives other keys for the sizes and lines, not for the words
            Settings refonted = new Settings();
            refonted.Import(current);
            refonted.Import(font);
            // The Sizes key must change for a new font name, while the Words key stays the same.
            Assert.NotEqual(current.KeyString(Setting.Invalidates.Sizes), refonted.KeyString(Setting.Invalidates.Sizes));
            Assert.Equal(current.KeyString(Setting.Invalidates.Words), refonted.KeyString(Setting.Invalidates.Words));
        }

        // ---- The settings screens, driven through their own handlers ----

        // Tap a setting, type a number outside its limits (refused), then a good one; the list
        // marks it changed; "Use These Settings" applies it and saves freda.fst.
        [Fact]
        public void ChangeOneSettingThenUseTheseSettings()
        {
            // Each screen test starts the program through the helper before opening the settings
            // screen.
            FredaTestHelper.Start();
            // UIAction opens FormManageSettings modally, so main returns only when the last dialog
            // closes.
            RunScript(() => Program.Control.UIAction(FredaControl.Command.Settings, null),
                When<FormManageSettings>(f =>
                {
                    // The list is a private field read by reflection. Selecting the linespacing
                    // row and calling the click handler opens FormEditSetting for that setting.
                    SettingsListBox list = (SettingsListBox)Get(f, "settingsListBox1");
                    list.SelectedIndex = list.SettingsToDisplay.FindIndex(s => s.name == "linespacing");
                    Call(f, "settingsListBox1_ItemClicked");
                }),
                When<FormEditSetting>(f =>
                {
                    // 9 is refused: the OK handler leaves the form visible and puts text in
                    // labelError, and only then is 1.5 entered.
                    f.textBoxValue.Text = "9";
                    Call(f, "menuItemOK_Click");
                    Assert.True(f.Visible);
                    Assert.NotEqual("", f.labelError.Text);
                    f.textBoxValue.Text = "1.5";
                    Call(f, "menuItemOK_Click");
                }),
                When<FormManageSettings>(f => (float)f.settings["linespacing"].value == 1.5f, f =>
                {
                    SettingsListBox list = (SettingsListBox)Get(f, "settingsListBox1");
                    int i = list.SettingsToDisplay.FindIndex(s => s.name == "linespacing");
                    // Only the edited row is marked changed; maxmargin, left alone, serves as the
                    // unchanged case.
                    Assert.True(list.IsChanged(i));
                    Assert.False(list.IsChanged(list.SettingsToDisplay.FindIndex(s => s.name == "maxmargin")));
                    // The program itself is updated only when Use These Settings is clicked; up to
                    // then the change lives in the form's settings copy.
                    Call(f, "menuItemUseSettings_Click");
                }));

            Assert.Equal(1.5f, (float)Program.Control.GetSettingValue("linespacing"));
            Settings saved = new Settings();
            // Use These Settings also writes freda.fst in SettingsFolder, which is read back into
            // a fresh Settings here.
            saved.LoadFromFile(Path.Combine(Program.SettingsFolder, "freda.fst"));
            Assert.Equal(1.5f, (float)saved["linespacing"].value);
        }

        [Fact]
        public void CancelKeepsTheOldValues()
        {
            FredaTestHelper.Start();
            // The program's current value is recorded first so the checkbox can be set to its
            // opposite.
            bool before = (bool)Program.Control.GetSettingValue("showpagenumber");
            RunScript(() => Program.Control.UIAction(FredaControl.Command.Settings, null),
                When<FormManageSettings>(f =>
                {
                    SettingsListBox list = (SettingsListBox)Get(f, "settingsListBox1");
                    list.SelectedIndex = list.SettingsToDisplay.FindIndex(s => s.name == "showpagenumber");
                    Call(f, "settingsListBox1_ItemClicked");
                }),
                When<FormEditSetting>(f =>
                {
                    f.checkBoxValue.Checked = !before;
                    Call(f, "menuItemOK_Click");
                }),
                When<FormManageSettings>(f => (bool)f.settings["showpagenumber"].value != before, f => Call(f, "menuItemCancel_Click")));

            Assert.Equal(before, (bool)Program.Control.GetSettingValue("showpagenumber"));
        }

        // Text appearance: a colour through FormChooseColour, a font size and a texture, with the
        // preview drawn.
        [Fact]
        public void TextAppearanceChangesColourSizeAndTexture()
        {
            FredaTestHelper.Start();
            using (Bitmap b = new Bitmap(8, 8))
            {
                // An 8 by 8 bitmap saved as paper.bmp in TexturesFolder makes "paper" appear in
                // the texture list, without its extension.
                b.Save(Path.Combine(Program.TexturesFolder, "paper.bmp"), System.Drawing.Imaging.ImageFormat.Bmp);
            }
            RunScript(() => Program.Control.UIAction(FredaControl.Command.Settings, null),
                When<FormManageSettings>(f => Call(f, "pictureBoxTextAppearance_Click")),
                When<FormTextAppearance>(f => Call(f, "buttonForeground_Click")),
                When<FormChooseColour>(f =>
                {
                    // The three track bars set the red, green and blue parts of the colour handed
                    // back to FormTextAppearance, which the next step's ready check waits for.
                    f.trackBarRed.Value = 100;
                    f.trackBarGreen.Value = 0;
                    f.trackBarBlue.Value = 50;
                    Call(f, "menuItemOK_Click");
                }),
                When<FormTextAppearance>(f => f.fgColour.ToArgb() == Color.FromArgb(100, 0, 50).ToArgb(), f =>
                {
                    ComboBox sizes = (ComboBox)Get(f, "comboBoxFontSize");
                    sizes.SelectedIndex = sizes.Items.IndexOf("16");
                    ComboBox textures = (ComboBox)Get(f, "comboBoxTexture");
                    textures.SelectedIndex = textures.Items.IndexOf("paper");
                    // Choosing a size and a texture must leave a drawn preview image before OK is
                    // pressed.
                    Assert.NotNull(((PictureBox)Get(f, "pictureBoxAppearance")).Image);
                    Call(f, "menuItemOK_Click");
                }),
                When<FormManageSettings>(f => Call(f, "menuItemUseSettings_Click")));

            Assert.Equal(Color.FromArgb(100, 0, 50).ToArgb(), ((Color)Program.Control.GetSettingValue("fgcolor")).ToArgb());
            Assert.Equal(16, (int)Program.Control.GetSettingValue("fontsize"));
            Assert.Equal("paper", (string)Program.Control.GetSettingValue("texture"));
        }

        // Presets: an empty name saves nothing; a named preset holds only the ticked settings;
        // using it from the menu changes those and leaves the rest; loading "-Restore Factory
        // Settings-" brings back the factory values.
        [Fact]
        public void PresetsSaveUseLoadAndRestore()
        {
            FredaTestHelper.Start();
            // These values are applied straight to the program so that the preset's contents can
            // later be told apart from them.
            Program.Control.ApplySetting("maxmargin", 33);
            Program.Control.ApplySetting("bgcolor", Color.FromArgb(0, 0, 0));
            string preset = Path.Combine(Program.PresetsFolder, "Night.fst");

            RunScript(() => Program.Control.UIAction(FredaControl.Command.Settings, null),
                When<FormManageSettings>(f => Call(f, "menuItemSave_Click")),
                When<FormSaveSettings>(f =>
                {
                    // With an empty name OK saves nothing, which the next step checks by finding
                    // the presets folder empty.
                    f.comboBoxPresetName.Text = "";
                    Call(f, "menuItemOK_Click");
                }),
                When<FormManageSettings>(f =>
                {
                    Assert.Empty(Directory.GetFiles(Program.PresetsFolder));
                    Call(f, "menuItemSave_Click");
                }),
                When<FormSaveSettings>(f =>
                {
                    f.comboBoxPresetName.Text = "Night";
                    // checkBoxes runs parallel to saveableSettingNames. Ticking only bgcolor
                    // yields a preset file holding that one setting, whose name inFile[0] returns.
                    f.checkBoxes[f.saveableSettingNames.IndexOf("bgcolor")].Checked = true;
                    Call(f, "menuItemOK_Click");
                }),
                When<FormManageSettings>(f => Call(f, "menuItemCancel_Click")));

            Settings inFile = new Settings();
            inFile.LoadFromFile(preset);
            Assert.Equal(1, inFile.Count);
            Assert.Equal("bgcolor", inFile[0]);

            // use it from the menu
            Program.Control.ApplySetting("bgcolor", Color.FromArgb(255, 255, 255));
            RunScript(() => Program.Control.UIAction(FredaControl.Command.Settings, null),
                When<FormManageSettings>(f =>
                {
                    // The Use Preset submenu lists the saved presets, and Night is the only one.
                    // This is the script's last step, so main returns only if using a preset
                    // closes the settings screen and applies it.
                    Menu.MenuItemCollection items = ((MenuItem)Get(f, "menuItemUsePreset")).MenuItems;
                    Assert.Equal("Night", items[0].Text);
                    items[0].PerformClick();
                }));
            Assert.Equal(Color.Black.ToArgb(), ((Color)Program.Control.GetSettingValue("bgcolor")).ToArgb());
            Assert.Equal(33, (int)Program.Control.GetSettingValue("maxmargin"));

            // load it, then restore the factory settings
            Program.Control.ApplySetting("bgcolor", Color.FromArgb(255, 255, 255));
            RunScript(() => Program.Control.UIAction(FredaControl.Command.Settings, null),
                When<FormManageSettings>(f => Call(f, "menuItemLoad_Click")),
                When<FormLoadSettings>(f =>
                {
                    // Loading a preset fills only the form's working copy: bgcolor turns black
                    // from the file, and maxmargin keeps the 33 already in force.
                    f.listBoxSettingsName.SelectedItem = "Night";
                    Call(f, "menuItemLoad_Click");
                }),
                When<FormManageSettings>(f => ((Color)f.settings["bgcolor"].value).ToArgb() == Color.Black.ToArgb(), f =>
                {
                    Assert.Equal(33, (int)f.settings["maxmargin"].value);
                    Call(f, "menuItemLoad_Click");
                }),
                When<FormLoadSettings>(f =>
                {
                    // Restore Factory Settings is offered as an entry of the same load list.
                    f.listBoxSettingsName.SelectedItem = "-Restore Factory Settings-";
                    Call(f, "menuItemLoad_Click");
                }),
                When<FormManageSettings>(f => (int)f.settings["maxmargin"].value != 33, f => Call(f, "menuItemUseSettings_Click")));
            Assert.Equal(Setting.Factory("maxmargin").value, Program.Control.GetSettingValue("maxmargin"));
            // After the factory restore, tempfolder is expected to hold the helper's TempFolder
            // rather than a factory value.
            Assert.Equal(FredaTestHelper.TempFolder, (string)Program.Control.GetSettingValue("tempfolder"));
        }

        // "-Whenever this book is opened-" saves the ticked settings for the open book; they are
        // applied when the book opens again.
        [Fact]
        public void BookSettingsAreAppliedWhenTheBookOpensAgain()
        {
            FredaTestHelper.Start();
            string book = Path.Combine(FredaTestHelper.ProgramFolder, "book.txt");
            // The text is written in ISO-8859-1 with an accented letter, so the final check on
            // "café" shows which encoding the reopened book was read in.
            File.WriteAllText(book, "Some caf\u00e9 words in a book.\n\nAnd a second paragraph.\n", Encoding.GetEncoding("iso-8859-1"));
            Program.Control.OpenBookURI("file://" + book);
            // WaitFor holds until a book is open, loading has finished and NumPagesInBook no
            // longer returns -1.
            WaitFor(() => !Program.Book.noBook && !Program.Book.bookIsLoading && Program.Book.NumPagesInBook() != -1);

            RunScript(() => Program.Control.UIAction(FredaControl.Command.Settings, null),
                When<FormManageSettings>(f =>
                {
                    // The working copy is changed directly rather than through edit dialogs. The
                    // manage form is then cancelled, so only the book's settings file receives
                    // these values.
                    f.settings["linespacing"].value = 2.0f;
                    f.settings["encoding"].value = Encoding.GetEncoding("iso-8859-1");
                    Call(f, "menuItemSave_Click");
                }),
                When<FormSaveSettings>(f =>
                {
                    f.comboBoxPresetName.Text = "-Whenever this book is opened-";
                    f.checkBoxes[f.saveableSettingNames.IndexOf("linespacing")].Checked = true;
                    f.checkBoxes[f.saveableSettingNames.IndexOf("encoding")].Checked = true;
                    Call(f, "menuItemOK_Click");
                }),
                When<FormManageSettings>(f => Call(f, "menuItemCancel_Click")));

            // The bookname setting is the id that BookSettingsFileName turns into the book's
            // settings file, which holds exactly the two ticked settings.
            string bookId = (string)Program.Control.GetSettingValue("bookname");
            Settings inFile = new Settings();
            inFile.LoadFromFile(Program.BookSettingsFileName(bookId));
            Assert.Equal(2, inFile.Count);
            // The program's own line spacing is still 1.0, because the settings screen was
            // cancelled.
            Assert.Equal(1.0f, (float)Program.Control.GetSettingValue("linespacing"));

            // the book thread takes the close (the empty book leaves no position) before the book
            // opens again; a reopen before that finds the book loaded and loads nothing
            Program.Control.UIAction(FredaControl.Command.CloseBook, null);
            WaitFor(() => Program.Book.noBook && Program.Book.position.isInvalid);
            // Reopening by id must apply the book's saved settings, which WaitFor detects by the
            // line spacing becoming 2.0.
            Program.Control.OpenBook(bookId);
            WaitFor(() => (float)Program.Control.GetSettingValue("linespacing") == 2.0f);
            // the book's own encoding, not in force when the book began to load, is what it is read in
            WaitFor(() => !Program.Book.bookIsLoading && Program.Book.NumPagesInBook() != -1
                && Program.Book.GetWordText(new WordRef(0, 1)) == "caf\u00e9");
        }


        // ---- Driving modal dialogs ----

        class Step
        {
            /// <summary>
            /// Matched by exact type: RunScript compares GetType, so a subclass of formType does
            /// not match.
            /// </summary>
            public Type formType;
            /// <summary>
            /// An extra condition checked on a visible form of the type before act runs.
            /// </summary>
            public Func<Form, bool> ready;
            public Action<Form> act;
        }

        /// <summary>
        /// A step that acts as soon as a form of its type is visible.
        /// </summary>
        static Step When<T>(Action<T> act) where T : Form
        {
            return When<T>(f => true, act);
        }

        // ready waits for what the dialog just closed hands back: a form is shown again before
        // the ShowDialog that hid it returns.
        static Step When<T>(Func<T, bool> ready, Action<T> act) where T : Form
        {
            // Wraps the typed delegates as Form delegates. The casts hold because RunScript passes
            // only a form whose type equals formType.
            Step s = new Step();
            s.formType = typeof(T);
            s.ready = f => ready((T)f);
            s.act = f => act((T)f);
            return s;
        }

        // Runs main (which shows modal dialogs) while a timer plays the steps: each waits for a
        // visible, active form of its type, then acts on it. A failure, or steps left after 20 s,
        // closes every open dialog so that main returns, and fails the test.
        static void RunScript(Action main, params Step[] steps)
        {
            // next and failure are shared by the tick handler and the acts it posts. Both run on
            // this thread, because a Windows Forms timer ticks through the message loop.
            int next = 0;
            Exception failure = null;
            DateTime deadline = DateTime.Now.AddSeconds(20);
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            timer.Tick += (sender, e) =>
            {
                // Once every step has been played without failure, the tick does nothing while
                // main returns.
                if (next >= steps.Length && failure == null)
                {
                    return;
                }
                // On failure or timeout every tick closes each open modal form, working on a copy
                // because closing changes Application.OpenForms. When failure is null here, next
                // is still below steps.Length, so steps[next] exists for the message.
                if (failure != null || DateTime.Now > deadline)
                {
                    if (failure == null)
                    {
                        failure = new TimeoutException("step " + next + " (" + steps[next].formType.Name + ") never came");
                    }
                    foreach (Form open in new List<Form>(FormsOpen()))
                    {
                        if (open.Modal) open.Close();
                    }
                    return;
                }
                Form form = null;
                foreach (Form open in FormsOpen())
                {
                    // If several forms match, the last one found in OpenForms is used.
                    if (open.Visible && open.GetType() == steps[next].formType && steps[next].ready(open)) form = open;
                }
                if (form == null)
                {
                    return;
                }
                // The act is posted, not run in the tick: a timer does not tick again while its
                // own handler waits in a modal dialog's loop.
                Step step = steps[next++];
                // Only the first exception is kept; the next tick sees it and closes the dialogs
                // so main can return.
                form.BeginInvoke((MethodInvoker)delegate
                {
                    try
                    {
                        step.act(form);
                    }
                    catch (Exception ex)
                    {
                        if (failure == null) failure = ex;
                    }
                });
            };
            timer.Start();
            try
            {
                // main runs on this thread, and the message loop of its ShowDialog is what lets
                // the timer tick.
                main();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
            if (failure != null)
            {
                throw new Exception("script failed", failure);
            }
            // Fails a script whose main returned before all its steps were played.
            Assert.Equal(steps.Length, next);
        }

        /// <summary>
        /// A list copy of Application.OpenForms, so the caller can close forms while walking it.
        /// </summary>
        static List<Form> FormsOpen()
        {
            List<Form> forms = new List<Form>();
            foreach (Form f in Application.OpenForms)
            {
                forms.Add(f);
            }
            return forms;
        }

        /// <summary>
        /// Reads an instance field by name, public or not, so private controls of a form can be
        /// reached.
        /// </summary>
        static object Get(object o, string field)
        {
            return o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }

        static void Call(object o, string handler)
        {
            // Calls the named handler through the helper, with a null sender and EventArgs.Empty.
            FredaTestHelper.Call(o, handler, null, EventArgs.Empty);
        }
    }
}
