using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Freda2;
using Ionic.Zip;
using Xunit;
using static Tests.Freda2.FredaTestHelper;

namespace Tests.Freda2
{
    [Collection("Freda2")]
    public class StartTests
    {
        // The start saves settings2/freda.fst in the program folder, and the next start reads it.
        [Fact]
        public void SecondStartReadsBackTheSavedSettings()
        {
            FredaTestHelper.Start();
            int fontSize = (int)Program.Control.GetSettingValue("fontsize") + 2;
            Program.Control.ApplySetting("fontsize", fontSize);
            Assert.True(File.Exists(Path.Combine(FredaTestHelper.ProgramFolder, "settings2", "freda.fst")));

            Program.Control = new FredaControl();
            Program.LoadSettings(false);

            Assert.Equal(fontSize, (int)Program.Control.GetSettingValue("fontsize"));
            Assert.Equal(FredaTestHelper.TempFolder, (string)Program.Control.GetSettingValue("tempfolder"));
        }

        // As Program.Main starts: a new book thread, the settings, then the book named on the
        // command line, opened while the book thread still loads the empty book. Its page shows at
        // every start.
        [Fact]
        public void EachStartShowsTheBookNamedOnTheCommandLine()
        {
            FredaTestHelper.Start();
            string book = "file://" + BookTests.MakeEpub("http://127.0.0.1/");
            for (int start = 0; start < 20; start++)
            {
                StopBook();
                Program.Control = new FredaControl();
                Program.Book = new FredaBook();
                Program.LoadSettings(false);
                Program.Control.OpenBookURI(book);
                WaitFor(() => !Program.Book.bookIsLoading && Program.Book.NumPagesInBook() > 0 && !Program.Book.position.isInvalid);
            }
        }

        // A book file that is not there gives the empty book and the program's notice.
        [Fact]
        public void MissingBookGivesTheEmptyBookAndTheFailureNotice()
        {
            FredaTestHelper.Start();
            Program.Control.OpenBookURI("file://" + Path.Combine(FredaTestHelper.ProgramFolder, "nosuch.epub"));
            FieldInfo notice = typeof(FredaDisplay).GetField("_mErrorMsg", BindingFlags.Instance | BindingFlags.NonPublic);
            WaitFor(() => (string)notice.GetValue(Program.Display) == "Failed to load book.");
            Assert.True(Program.Book.noBook);
        }

        // An EPUB with no OPF in it fails on the book thread: the program's message shows once,
        // then the program exits (its display, shown as Application.Run shows it, is closed) and
        // the book thread ends.
        [Fact]
        public void BrokenBookShowsTheProgramsMessageOnceAndExits()
        {
            FredaTestHelper.Start();
            Program.Display.Show();
            string broken = Path.Combine(FredaTestHelper.ProgramFolder, "broken.epub");
            using (ZipFile z = new ZipFile())
            {
                z.AddEntry("mimetype", "application/epub+zip");
                z.Save(broken);
            }
            Thread worker = BookThread();
            List<string> messages = new List<string>();
            CommandTests.WithModal<Form>(f => { messages.Add(CommandTests.FindLabelText(f)); f.Close(); },
                () =>
                {
                    Program.Control.OpenBookURI("file://" + broken);
                    WaitFor(() => !worker.IsAlive);
                }, "MessageBox");
            Assert.Equal(new string[] { "Sorry: Freda has encountered an unexpected problem and has to exit." }, messages);
            Assert.True(Program.Display.IsDisposed);
            string log = File.ReadAllText(Path.Combine(FredaTestHelper.ProgramFolder, "logfile.txt"));
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(log, "Exit\\(\\) called"));
        }
    }
}
