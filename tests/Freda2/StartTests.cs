using System.IO;
using Freda2;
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
    }
}
