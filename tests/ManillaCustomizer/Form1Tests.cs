/*
 * Tests Form1 by calling its private event handlers through reflection against a throwaway program
 * folder and a Windows folder named by MANILLA_WINDOWS_DIR. The constructor builds category
 * folders with items, Backups subfolders and an empty ResetClock.txt. It then shows the form and
 * points its Whereami field at that folder. Swipes are fed in as mouse events, and message boxes
 * are answered by a timer that sets their DialogResult in turn and records their caption and text
 * in boxes. Each test then checks the files in both folders and the text of controls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Manilla_Customizer;
using Xunit;

namespace Tests.ManillaCustomizer
{
    // Each test drives Form1's own handlers on a program folder and a \Windows folder (MANILLA_WINDOWS_DIR) it makes.
    public class Form1Tests : IDisposable
    {
        /// <summary>
        /// Reaches the form's private instance fields and handlers.
        /// </summary>
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// The order matches the handler arrays in the tests, which are indexed in step with this
        /// array.
        /// </summary>
        static readonly string[] Categories = { "Clocks", "Icons", "Sliders", "TopCurtains", "BottomCurtains", "WallPapers", "TouchFocus" };
        readonly string app, win, startFolder;
        readonly Form1 form;
        readonly List<string> boxes = new List<string>();
        System.Windows.Forms.Timer answerer;

        public Form1Tests()
        {
            // A GUID keeps each test's folder tree apart; Dispose deletes it.
            app = Path.Combine(Path.GetTempPath(), "manilla-" + Guid.NewGuid().ToString("N"));
            win = Path.Combine(app, "Windows");
            Directory.CreateDirectory(win);
            // Backups holds one folder per category plus Manila, the last used by the whole-theme
            // backup.
            foreach (var c in Categories.Concat(new[] { "Manila" }))
                Directory.CreateDirectory(Path.Combine(app, "Backups", c));
            // Clocks gets three items so that stepping past the last one can be tested.
            for (int i = 1; i <= 3; i++)
                AddItem("Clocks", "Clock" + i);
            File.WriteAllText(Path.Combine(app, "ResetClock.txt"), "");
            // Set before the form is created so it sees the test's Windows folder.
            Environment.SetEnvironmentVariable("MANILLA_WINDOWS_DIR", win);
            form = new Form1();
            form.Show();
            // The Whereami value the form chose for itself is kept for the first test before it is
            // replaced by the test folder.
            startFolder = (string)typeof(Form1).GetField("Whereami", Private).GetValue(form);
            typeof(Form1).GetField("Whereami", Private).SetValue(form, app);
        }

        public void Dispose()
        {
            // The answering timer is disposed before the form, so it cannot tick against a
            // disposed form.
            if (answerer != null) answerer.Dispose();
            form.Dispose();
            // Cleared so the variable does not carry over into other tests.
            Environment.SetEnvironmentVariable("MANILLA_WINDOWS_DIR", null);
            Directory.Delete(app, true);
        }

        void AddItem(string category, string name)
        {
            // An item is a folder holding a clock_manila file whose content is the item's name,
            // with a picture named after the item beside it.
            Directory.CreateDirectory(Path.Combine(app, category, name));
            using (var bmp = new Bitmap(8, 8))
                bmp.Save(Path.Combine(app, category, name + ".jpg"), ImageFormat.Jpeg);
            File.WriteAllText(Path.Combine(app, category, name, "clock_manila"), name);
        }

        void Call(string handler, EventArgs e = null)
        {
            // Handlers get the form as sender and empty event arguments unless others are given.
            typeof(Form1).GetMethod(handler, Private).Invoke(form, new object[] { form, e ?? EventArgs.Empty });
        }

        T Control<T>(string name) { return (T)typeof(Form1).GetField(name, Private).GetValue(form); }

        void Drag(int fromX, params int[] toX)
        {
            // A left-button press at fromX, then a left-button move to each x in toX, all at y 50.
            Call("Form_MouseDown", new MouseEventArgs(MouseButtons.Left, 1, fromX, 50, 0));
            foreach (var x in toX)
                Call("Form_MouseMove", new MouseEventArgs(MouseButtons.Left, 0, x, 50, 0));
        }

        // Answers the next message boxes in turn, noting "caption: text" of each.
        void Answer(params DialogResult[] answers)
        {
            var queue = new Queue<DialogResult>(answers);
            // seen keeps a box from being answered twice while it is still closing.
            var seen = new HashSet<Form>();
            answerer = new System.Windows.Forms.Timer { Interval = 50 };
            answerer.Tick += (s, e) =>
            {
                // Boxes are found by type name and their text is read from a private field of that
                // type.
                var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible && !seen.Contains(f));
                if (box == null || queue.Count == 0) return;
                seen.Add(box);
                boxes.Add(box.Text + ": " + box.GetType().GetField("msgbox_text", Private).GetValue(box));
                box.DialogResult = queue.Dequeue();
            };
            answerer.Start();
        }

        /// <summary>
        /// Reads a file in the test's Windows folder.
        /// </summary>
        string Win(string name) { return File.ReadAllText(Path.Combine(win, name)); }

        [Fact]
        public void ChoosingACategoryShowsItsFirstItem()
        {
            // Before the test replaced it, the form's Whereami was the folder holding the Form1
            // assembly.
            Assert.Equal(Path.GetDirectoryName(typeof(Form1).Assembly.Location), startFolder);
            var handlers = new[] { "ClockSelect_Click", "IconsSelect_Click", "SlidersSelect_Click", "TopBarSelect_Click", "BottomBarSelect_Click", "WallPaperChange_Click", "TouchFocusClick_Click" };
            // Every other category gets one item, so it shows "1 of 1" where Clocks shows "1 of
            // 3".
            for (int i = 1; i < Categories.Length; i++)
                AddItem(Categories[i], Categories[i] + "1");
            for (int i = 0; i < Categories.Length; i++)
            {
                Call(handlers[i]);
                Assert.Equal(i == 0 ? "1 of 3" : "1 of 1", Control<TextBox>("CurrentItemText").Text);
                // Item names are the category plus "1", so the first four letters of the category
                // must lead the shown name.
                Assert.StartsWith(Categories[i].Substring(0, 4), Control<TextBox>("ItemNameText").Text);
                Assert.NotNull(Control<PictureBox>("ItemImage").Image);
            }
            Assert.Equal("Slide to Select TouchFocus", Control<Button>("HeaderButton").Text);
        }

        [Fact]
        public void SwipingStepsThroughTheItemsAndWraps()
        {
            Call("ClockSelect_Click");
            var first = Control<TextBox>("ItemNameText").Text;
            // A 150 pixel drag, then a move with no button, leaves the first item shown.
            Drag(300, 150);
            Call("Form_MouseMove", new MouseEventArgs(MouseButtons.None, 0, 0, 50, 0));
            Assert.Equal("1 of 3", Control<TextBox>("CurrentItemText").Text);
            // A 201 pixel drag steps to the next item.
            Drag(300, 99);
            Assert.Equal("2 of 3", Control<TextBox>("CurrentItemText").Text);
            Assert.NotEqual(first, Control<TextBox>("ItemNameText").Text);
            // A drag passing 201 and then 402 still moves only one item, from 2 to 3.
            Drag(0, 201, 402);
            Assert.Equal("3 of 3", Control<TextBox>("CurrentItemText").Text);
            // Stepping on from the last of three wraps back to the first.
            Drag(300, 99);
            Assert.Equal("1 of 3", Control<TextBox>("CurrentItemText").Text);
            Assert.Equal(first, Control<TextBox>("ItemNameText").Text);
        }

        [Fact]
        public void ApplyingAnItemBacksUpRemovesAndCopies()
        {
            // clock_manila is the file the item replaces, old_manila is listed in ResetClock.txt
            // as a file to remove, and stale_manila sits in the backup already.
            File.WriteAllText(Path.Combine(win, "clock_manila"), "rom clock");
            File.WriteAllText(Path.Combine(win, "old_manila"), "old");
            File.WriteAllText(Path.Combine(app, "ResetClock.txt"), "old_manila\r\n");
            File.WriteAllText(Path.Combine(app, "Backups", "Clocks", "stale_manila"), "stale");
            Call("ClockSelect_Click");
            Call("ItemApplyButton_Click");
            // The backup is expected to hold only the replaced clock_manila with its old text, the
            // stale file having gone.
            Assert.Equal(new[] { "clock_manila" }, Directory.GetFiles(Path.Combine(app, "Backups", "Clocks")).Select(Path.GetFileName));
            Assert.Equal("rom clock", File.ReadAllText(Path.Combine(app, "Backups", "Clocks", "clock_manila")));
            Assert.False(File.Exists(Path.Combine(win, "old_manila")));
            Assert.Equal(Control<TextBox>("ItemNameText").Text, Win("clock_manila"));
            // After applying, ResetClock.txt lists the files just copied in.
            Assert.Equal(new[] { "clock_manila" }, File.ReadAllLines(Path.Combine(app, "ResetClock.txt")));
        }

        [Fact]
        public void ACategoryWithNoImagesShowsAndAppliesNoItem()
        {
            // An Icons folder with no pictures gives an empty item: no name, no image.
            Directory.CreateDirectory(Path.Combine(app, "Icons"));
            File.WriteAllText(Path.Combine(app, "ResetIcons.txt"), "");
            File.WriteAllText(Path.Combine(app, "Backups", "Icons", "saved_manila"), "saved");
            Call("ClockSelect_Click");
            Call("IconsSelect_Click");
            Assert.Equal("", Control<TextBox>("ItemNameText").Text);
            Assert.Null(Control<PictureBox>("ItemImage").Image);
            Call("ItemApplyButton_Click");
            // Applying an empty item copies nothing and leaves the existing backup in place.
            Assert.Empty(Directory.GetFiles(win));
            Assert.True(File.Exists(Path.Combine(app, "Backups", "Icons", "saved_manila")));
        }

        [Fact]
        public void UndoRestoresEachCategoryFromItsBackup()
        {
            var handlers = new[] { "UndoClock_Click", "UndoIcons_Click", "UndoSlider_Click", "UndoTopCurtain_Click", "UndoBottomCurtain_Click", "UndoWallpaper_Click_1", "TouchFocusUndo_Click" };
            foreach (var c in Categories)
                File.WriteAllText(Path.Combine(app, "Backups", c, c + "_manila"), "saved " + c);
            // One Yes for each undo confirmation.
            Answer(Enumerable.Repeat(DialogResult.Yes, handlers.Length).ToArray());
            foreach (var h in handlers)
                Call(h);
            foreach (var c in Categories)
                Assert.Equal("saved " + c, Win(c + "_manila"));
            // Each undo restores the one file in its backup folder, so the last undo reports 1.
            Assert.Equal("1 files Restored", Control<Button>("ManilaButton").Text);
        }

        [Fact]
        public void TheWholeThemeIsBackedUpAndRestored()
        {
            File.WriteAllText(Path.Combine(win, "a_manila"), "A");
            File.WriteAllText(Path.Combine(win, "b_manila"), "B");
            // notes.txt is not a _manila file and is left out of the backup.
            File.WriteAllText(Path.Combine(win, "notes.txt"), "not manila");
            File.WriteAllText(Path.Combine(app, "Backups", "Manila", "stale_manila"), "stale");
            // OK answers the backup's message and Yes the restore's confirmation.
            Answer(DialogResult.OK, DialogResult.Yes);
            Call("CompleteManilaBackup_Click");
            Assert.Equal(new[] { "a_manila", "b_manila" }, Directory.GetFiles(Path.Combine(app, "Backups", "Manila")).Select(Path.GetFileName).OrderBy(n => n));
            File.WriteAllText(Path.Combine(win, "a_manila"), "changed");
            File.Delete(Path.Combine(win, "b_manila"));
            Call("CompleteManilaRestore_Click");
            Assert.Equal("A", Win("a_manila"));
            Assert.Equal("B", Win("b_manila"));
        }

        [Fact]
        public void ResetToRomDefaultRemovesEveryManilaFile()
        {
            File.WriteAllText(Path.Combine(win, "a_manila"), "A");
            File.WriteAllText(Path.Combine(win, "b_manila"), "B");
            File.WriteAllText(Path.Combine(win, "notes.txt"), "not manila");
            // Yes confirms the reset and OK dismisses the success message recorded last.
            Answer(DialogResult.Yes, DialogResult.OK);
            Call("ResetManilaButton_Click");
            // ResetManila.txt lists the _manila files removed, and only notes.txt stays in the
            // Windows folder.
            Assert.Equal(new[] { "a_manila", "b_manila" }, File.ReadAllLines(Path.Combine(app, "ResetManila.txt")).OrderBy(n => n));
            Assert.Equal(new[] { "notes.txt" }, Directory.GetFiles(win).Select(Path.GetFileName));
            Assert.Equal("Success: Manila Restored to Rom Default!", boxes.Last());
        }

        [Fact]
        public void HelpAndAboutAreShown()
        {
            // The first box comes from Help and the second from About.
            Answer(DialogResult.OK, DialogResult.OK);
            Call("HelpSelect_Click");
            Call("AboutSelect_Click");
            Assert.Contains("Version 0.95", boxes[0]);
            Assert.StartsWith("Manila Customizer: Written by", boxes[1]);
        }

        [Fact]
        public void ExitStartsNoPluginsTodayAndCloses()
        {
            var helper = Path.Combine(app, "NoPluginsToday.exe");
            // A shell script named NoPluginsToday.exe, made executable, leaves a .ran file beside
            // itself when run.
            File.WriteAllText(helper, "#!/bin/sh\necho ran > \"$0.ran\"\n");
            Process.Start("chmod", "+x " + helper).WaitForExit();
            Call("ExitSelect_Click");
            // Waits up to 5 seconds, 50 tries of 100 ms, for the script's file.
            for (int i = 0; i < 50 && !File.Exists(helper + ".ran"); i++)
                Thread.Sleep(100);
            Assert.True(File.Exists(helper + ".ran"));
            Assert.True(form.IsDisposed || !form.Visible);
        }
    }
}
