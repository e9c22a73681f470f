/*
 * Checks BatteryInfo.updateInfos against the host: it decides from the /sys/class/power_supply
 * type files whether a battery exists, then expects either a plausible battery reading or the
 * no-battery and unknown values. The backup battery always reads as none.
 */
using System.IO;
using System.Linq;
using PPC_SysInfo;
using Xunit;

namespace Tests.PPCSysInfo
{
    public class BatteryInfoTests
    {
        [Fact]
        public void UpdateInfosFillsThePropertiesFromThePowerStatus()
        {
            BatteryInfo battery = new BatteryInfo();
            // Before any update, the AC line status starts at Offline.
            Assert.Equal(BatteryInfo.ACLineStatusEnum.Offline, battery.ACLineStatus);

            Assert.True(battery.updateInfos());

            string supplies = "/sys/class/power_supply";
            // There is a battery when any supply's type file, trimmed, reads Battery.
            bool hasBattery = Directory.Exists(supplies) && Directory.GetDirectories(supplies)
                .Any(d => File.Exists(Path.Combine(d, "type")) && File.ReadAllText(Path.Combine(d, "type")).Trim() == "Battery");
            if (hasBattery)
            {
                Assert.NotEqual(BatteryInfo.BatteryFlagEnum.No_System_Battery, battery.BatteryFlag);
                Assert.InRange((int)battery.BatteryLifePercent, 0, 100);
            }
            else
            {
                // With no battery, the update reports AC online and every battery value as
                // unknown.
                Assert.Equal(BatteryInfo.ACLineStatusEnum.Online, battery.ACLineStatus);
                Assert.Equal(BatteryInfo.BatteryFlagEnum.No_System_Battery, battery.BatteryFlag);
                Assert.Equal(BatteryInfo.BatteryLifePercentEnum.Unknown_State, battery.BatteryLifePercent);
                Assert.Equal(BatteryInfo.BatteryLifeTimeEnum.Unknown_State, battery.BatteryLifeTime);
                Assert.Equal(BatteryInfo.BatteryFullLifeTimeEnum.Unknown_State, battery.BatteryFullLifeTime);
            }
            Assert.Equal(BatteryInfo.BackupBatteryFlagEnum.No_System_Battery, battery.BackupBatteryFlag);
            Assert.Equal(BatteryInfo.BackupBatteryLifePercentEnum.Unknown_Status, battery.BackupBatteryLifePercent);
            Assert.Equal(BatteryInfo.BackupBatteryFullLifeTimeEnum.Unknown_State, battery.BackupBatteryFullLifeTime);
        }
    }
}
