using System.IO;
using Freda2;
using Xunit;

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
    }
}
