using System;
using System.Runtime.InteropServices;

namespace PPC_SysInfo
{
    public class BatteryInfo

    {
        public enum ACLineStatusEnum : byte
        {
            Offline = 0x00,
            Online = 0x01,
            Unknown_State = 0xFF
        }
        /// <summary>
        /// These values are bits that can be combined, e.g. High | Charging gives 0x09. A combined
        /// value matches no single member and prints as its number. 0xFF on its own means the
        /// status is unknown.
        /// </summary>
        public enum BatteryFlagEnum : byte
        {
            High = 0x01,
            Low = 0x02,
            Critical = 0x04,
            Charging = 0x08,
            No_System_Battery = 0x80,
            Unknown_Status = 0xFF
        }

        /// <summary>
        /// Only the unknown marker is named. Ordinary readings of 0–100 still come through the cast
        /// as unnamed values, e.g. 57 for 57 percent.
        /// </summary>
        public enum BatteryLifePercentEnum : byte
        {
            Unknown_State = 0xFF
        }
        public enum Reserved3Enum : byte
        {
            Offline = 0x00,
            Online = 0x01,
            Unknown_State = 0xFF
        }

        /// <summary>
        /// 0xFFFFFFFF is (DWORD)-1, the marker for an unknown lifetime. Any other value is a count
        /// of seconds.
        /// </summary>
        public enum BatteryLifeTimeEnum : uint
        {
            Unknown_State = 0xFFFFFFFF
        }

        public enum BatteryFullLifeTimeEnum : uint
        {
            Unknown_State = 0xFFFFFFFF
        }
        public enum BackupBatteryLifePercentEnum : byte
        {
            Unknown_Status = 0xFF
        }
        public enum BackupBatteryFullLifeTimeEnum : uint
        {
            Unknown_State = 0xFFFFFFFF
        }
        /// <summary>
        /// Uses the same bit meanings as BatteryFlagEnum, applied to the backup battery.
        /// </summary>
        public enum BackupBatteryFlagEnum : byte
        {
            High = 0x01,
            Low = 0x02,
            Critical = 0x04,
            Charging = 0x08,
            No_System_Battery = 0x80,
            Unknown_Status = 0xFF
        }
        public enum BackupBatteryLifeTimeEnum : uint
        {
            Unknown_State = 0xFFFFFFFF
        }

        /// <summary>
        /// Field order and the Reserved bytes must match the native layout exactly, because the
        /// struct is passed by reference to native code. Reordering, removing or resizing a field
        /// shifts every later member and garbles the values read back.
        /// </summary>
        struct SYSTEM_POWER_STATUS_EX
        {
            public byte ACLineStatus;
            public byte BatteryFlag;
            public byte BatteryLifePercent;
            public byte Reserved1;
            public uint BatteryLifeTime;
            public uint BatteryFullLifeTime;
            public byte Reserved2;
            public byte BackupBatteryFlag;
            public byte BackupBatteryLifePercent;
            public byte Reserved3;
            public uint BackupBatteryLifeTime;
            public uint BackupBatteryFullLifeTime;

        }

        [DllImport("Coredll.dll")]
        static extern bool GetSystemPowerStatusEx(ref SYSTEM_POWER_STATUS_EX pstatus, bool fUpdate);

        /// <summary>
        /// Before the first successful update every field is zero. The properties then report
        /// Offline and 0 percent rather than the unknown markers, so callers should call
        /// updateInfos first.
        /// </summary>
        SYSTEM_POWER_STATUS_EX systemPWStatus = new SYSTEM_POWER_STATUS_EX();

        public BatteryInfo()
        {
            
        }
        /// <summary>
        /// Refreshes the cached power status that every property below reads from.
        /// </summary>
        public Boolean updateInfos()
        {
            // Passing true asks for a fresh reading rather than cached data. A false return means
            // the call failed, and the fields keep their previous contents.
            return GetSystemPowerStatusEx(ref systemPWStatus, true);
        }
        #region Property

        /// <summary>
        /// Gets information about whether the system is plugged into AC power ACLineStatus.
        /// </summary>
        public ACLineStatusEnum ACLineStatus
        {
            // The cast keeps whatever byte the system returned, including values that no member
            // names.
            get { return (ACLineStatusEnum)systemPWStatus.ACLineStatus; }
        }
        /// <summary>
        /// Gets information about the level of battery power BatteryFlag.
        /// </summary>
        public BatteryFlagEnum BatteryFlag
        {
            // Compare with bitwise tests, since several bits may be set at once.
            get { return (BatteryFlagEnum)systemPWStatus.BatteryFlag; }
        }
        /// <summary>
        /// Gets information about the percentage of full battery charge remaining BatteryLifePercent.
        /// </summary>
        public BatteryLifePercentEnum BatteryLifePercent
        {
            get { return (BatteryLifePercentEnum)systemPWStatus.BatteryLifePercent; }
        }
        /// <summary>
        /// Reserved1
        /// </summary>
        public byte Reserved1
        {
            get { return systemPWStatus.Reserved1; }
        }
        /// <summary>
        /// Gets information about the number of seconds of battery life remaining, 
        /// or ((DWORD)-1) if the remaining battery life is unknown. BatteryLifeTime.
        /// </summary>
        public BatteryLifeTimeEnum BatteryLifeTime
        {
            // Check against Unknown_State before treating the value as seconds. Otherwise the
            // unknown marker reads as roughly 136 years.
            get { return (BatteryLifeTimeEnum)systemPWStatus.BatteryLifeTime; }
        }
        /// <summary>
        /// Gets information about the number of seconds of battery life when at full charge, 
        /// or ((DWORD)-1) if the full lifetime of the battery is unknown. BatteryFullLifeTime.
        /// </summary>
        public BatteryFullLifeTimeEnum BatteryFullLifeTime
        {
            get { return (BatteryFullLifeTimeEnum)systemPWStatus.BatteryFullLifeTime; }
        }
        /// <summary>
        /// Reserved2
        /// </summary>
        public byte Reserved2
        {
            get { return systemPWStatus.Reserved2; }
        }
        /// <summary>
        /// Gets information about the backup battery flag.This member can be one or more of the following values.
        /// </summary>
        public BackupBatteryFlagEnum BackupBatteryFlag
        {
            get { return (BackupBatteryFlagEnum)systemPWStatus.BackupBatteryFlag; }
        }
        /// <summary>
        /// Gets information about the backup battery percentage.If the backup battery percentage is unknown, 255 is returned.
        /// </summary>
        public BackupBatteryLifePercentEnum BackupBatteryLifePercent
        {
            get { return (BackupBatteryLifePercentEnum)systemPWStatus.BackupBatteryLifePercent; }
        }
        public byte Reserved3
        {
            get { return systemPWStatus.Reserved3; }
        }
        /// <summary>
        /// Gets information about the number of seconds of backup battery life remaining. 
        /// If the remaining lifetime is unknown, the BackupBatteryLifeTime member contains (DWORD)-1.
        /// </summary>
        public BackupBatteryLifeTimeEnum BackupBatteryLifeTime
        {
            get { return (BackupBatteryLifeTimeEnum)systemPWStatus.BackupBatteryLifeTime; }
        }
        /// <summary>
        /// Gets information about how long the backup battery will last, if the backup battery is fully charged. 
        /// If the life expectancy is unknown, the BackupBatteryFullLifeTime member contains (DWORD)-1.
        /// </summary>
        public BackupBatteryFullLifeTimeEnum BackupBatteryFullLifeTime
        {
            get { return (BackupBatteryFullLifeTimeEnum)systemPWStatus.BackupBatteryFullLifeTime; }
        }
        #endregion
    }
}
