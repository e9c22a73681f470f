using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Freda2;
using Xunit;

namespace Tests.Freda2
{
    // The book commands of the shortcuts panel, search, bookmarks, word menus, autoscroll and the
    // device actions, each driven through the display's own handlers on a three-chapter .txt book.
    [Collection("Freda2")]
    public class CommandTests
    {
        static string _bookPath;

        // 2100 lines: chapters of 1000, 1000 and 100 lines. "alphaword" twice in the first chapter,
        // "zetaword" once in the last.
        static void OpenBook()
        {
            FredaTestHelper.Start();
            Program.Display.CreateControl();
            IntPtr h = Program.Display.Handle;
            _bookPath = Path.Combine(FredaTestHelper.ProgramFolder, "book.txt");
            using (StreamWriter w = new StreamWriter(_bookPath))
            {
                for (int i = 0; i < 2100; i++)
                    w.WriteLine("line" + i + (i == 5 || i == 600 ? " alphaword" : "") + (i == 2050 ? " zetaword" : "") + " text.");
            }
            Program.Control.OpenBookURI("file://" + _bookPath);
            WaitFor(() => !Program.Book.noBook && !Program.Book.bookIsLoading && Program.Book.NumPagesInBook() != -1 && !Program.Book.position.isInvalid && !Program.Book.position.isTBD);
        }

        static void WaitFor(Func<bool> condition, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0)
        {
            DateTime end = DateTime.Now.AddSeconds(60);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out (line " + line + ") at " + Program.Book.position.c + "," + Program.Book.position.w + " " + WordAt(Program.Book.position) + " panel " + (FredaDisplay.frmShortcuts != null && FredaDisplay.frmShortcuts.Visible));
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
        }

        // Runs action while a timer answers the first modal form of type T (or the message box)
        // that opens.
        static void WithModal<T>(Action<T> answer, Action action) where T : Form
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 200;
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                {
                    if (f is T && f.Visible)
                    {
                        timer.Stop();
                        answer((T)f);
                        return;
                    }
                }
            };
            timer.Start();
            action();
            timer.Stop();
        }

        static FormShortcuts OpenShortcuts(WordDetails wd)
        {
            Call(Program.Display, "GestureTapToOpenShortcuts", wd);
            return FredaDisplay.frmShortcuts;
        }

        static Button PanelButton(string text)
        {
            foreach (Control c in FredaDisplay.frmShortcuts.Controls)
                if (c is Button && c.Text == text) return (Button)c;
            throw new Exception("no button " + text);
        }

        static void MenuClick(Form f, string text)
        {
            foreach (MenuItem m in f.Menu.MenuItems)
                if (m.Text == text) { m.PerformClick(); return; }
            throw new Exception("no menu item " + text);
        }

        static string WordAt(WordRef wr)
        {
            return Program.Book.GetWordText(wr);
        }

        static void FindFromPanel(string text, bool forwards)
        {
            OpenShortcuts(null);
            WithModal<FormFind>(f =>
            {
                f.textBoxSearchFor.Text = text;
                f.radioButtonSearchForwards.Checked = forwards;
                f.radioButtonSearchBackwards.Checked = !forwards;
                MenuClick(f, "Find");
            }, () => PanelButton("Find...").PerformClick());
        }

        [Fact]
        public void FindFromThePanelForwardsAgainAndBackwardsMarksTheFoundText()
        {
            OpenBook();
            FindFromPanel("alphaword", true);
            WaitFor(() => Program.Book.position.c == 0 && Program.Book.position.w > 0 && WordAt(Program.Book.position) == "alphaword");
            WordRef first = Program.Book.position;
            Assert.False(FredaDisplay.frmShortcuts.Visible);

            // found text is marked: the word under it reports isFoundText
            Rectangle box = Program.Book.GetWordCoordinates(first);
            WaitFor(() => (box = Program.Book.GetWordCoordinates(first)) != Rectangle.Empty);
            WordDetails wd = Program.Book.GetWordAt(box.X + box.Width / 2, box.Y + box.Height / 2);
            Assert.True(wd.isFoundText);

            // find again: the next occurrence
            Program.Control.UIAction(FredaControl.Command.Find, null);
            WaitFor(() => Program.Book.position.w > first.w);
            Assert.Equal("alphaword", WordAt(Program.Book.position));
            WordRef second = Program.Book.position;

            // backwards from here: the first one again
            FindFromPanel("alphaword", false);
            WaitFor(() => Program.Book.position.w < second.w);
            Assert.Equal(first.w, Program.Book.position.w);
        }

        // A forward search from the last chapter reports that nothing was found; finding again goes
        // on from the first chapter.
        [Fact]
        public void SearchWrapsFromTheLastChapterToTheFirst()
        {
            OpenBook();
            string message = null;
            Program.Control.UIAction(FredaControl.Command.GoTo, 2);
            WaitFor(() => Program.Book.position.c == 2);

            WithModal<Form>(f => { if (f.GetType().Name.Contains("MessageBox")) { message = FindLabelText(f); f.Close(); } },
                () =>
                {
                    Program.Control.UIAction(FredaControl.Command.Find, new FindParameters { searchFor = "alphaword", searchForwards = true });
                    WaitFor(() => message != null);
                });
            Assert.Equal("Search string was not found.", message);
            Assert.Equal(2, Program.Book.position.c);

            Program.Control.UIAction(FredaControl.Command.Find, null);
            WaitFor(() => Program.Book.position.c == 0);
            Assert.Equal("alphaword", WordAt(Program.Book.position));
        }

        static string FindLabelText(Form f)
        {
            FieldInfo fi = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            return fi != null ? (string)fi.GetValue(f) : f.Text;
        }
    }
}
