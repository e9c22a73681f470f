// Stands in for the device assembly Microsoft.WindowsMobile.Status (SystemState.PowerBatteryStrength
// and SystemState.PowerBatteryState). Answers from this machine: the first battery under
// /sys/class/power_supply (its capacity and status). A machine without a battery is taken to be on
// AC power: strength VeryHigh, state Normal.
using System;
using System.IO;

namespace Microsoft.WindowsMobile.Status
{
    public enum BatteryLevel
    {
        VeryLow = 0,
        Low = 21,
        Medium = 41,
        High = 61,
        VeryHigh = 81
    }

    [Flags]
    public enum BatteryState
    {
        Normal = 0,
        NotPresent = 1,
        Charging = 2,
        Low = 4,
        Critical = 8
    }

    public static class SystemState
    {
        private const string PowerSupplyFolder = "/sys/class/power_supply";

        // The folder of the first power supply of type Battery, or null when there is none.
        private static string BatteryFolder()
        {
            try
            {
                if (!Directory.Exists(PowerSupplyFolder))
                    return null;
                foreach (string d in Directory.GetDirectories(PowerSupplyFolder))
                {
                    if (ReadValue(d, "type") == "Battery" && ReadValue(d, "capacity") != null)
                        return d;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        private static string ReadValue(string folder, string name)
        {
            try
            {
                return File.ReadAllText(Path.Combine(folder, name)).Trim();
            }
            catch (Exception)
            {
                return null;
            }
        }

        // Battery charge in percent, or -1 without a battery.
        private static int Capacity(string folder)
        {
            int percent;
            if (folder != null && int.TryParse(ReadValue(folder, "capacity"), out percent))
                return percent;
            return -1;
        }

        public static BatteryLevel PowerBatteryStrength
        {
            get
            {
                int percent = Capacity(BatteryFolder());
                if (percent < 0 || percent >= (int)BatteryLevel.VeryHigh)
                    return BatteryLevel.VeryHigh;
                if (percent >= (int)BatteryLevel.High)
                    return BatteryLevel.High;
                if (percent >= (int)BatteryLevel.Medium)
                    return BatteryLevel.Medium;
                if (percent >= (int)BatteryLevel.Low)
                    return BatteryLevel.Low;
                return BatteryLevel.VeryLow;
            }
        }

        public static BatteryState PowerBatteryState
        {
            get
            {
                string folder = BatteryFolder();
                if (folder == null)
                    return BatteryState.Normal;
                BatteryState state = BatteryState.Normal;
                if (ReadValue(folder, "status") == "Charging")
                    state |= BatteryState.Charging;
                int percent = Capacity(folder);
                if (percent >= 0 && percent <= 5)
                    state |= BatteryState.Critical;
                else if (percent >= 0 && percent <= 20)
                    state |= BatteryState.Low;
                return state;
            }
        }
    }
}
