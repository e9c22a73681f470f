/* Stand-in for the device's coredll.dll: GetSystemPowerStatusEx from this machine's power
 * supply (/sys/class/power_supply; none: AC online and no system battery), CreateProcess
 * (starts the named program, does not wait) and SetPowerRequirement /
 * ReleasePowerRequirement (hand out a handle and take it back), as the C# code declares them
 * (PPC_SysInfo/src/BatteryInfo.cs, ManillaCustomizer/src/Form1.cs,
 * Freda2/src/FredaDisplay.cs). Strings come as UTF-8. */
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/wait.h>
#include <unistd.h>

#define ERROR_SUCCESS 0
#define UNKNOWN_TIME 0xFFFFFFFF

/* in the field order of SYSTEM_POWER_STATUS_EX in BatteryInfo.cs */
typedef struct {
	uint8_t ACLineStatus, BatteryFlag, BatteryLifePercent, Reserved1;
	uint32_t BatteryLifeTime, BatteryFullLifeTime;
	uint8_t Reserved2, BackupBatteryFlag, BackupBatteryLifePercent, Reserved3;
	uint32_t BackupBatteryLifeTime, BackupBatteryFullLifeTime;
} SYSTEM_POWER_STATUS_EX;

_Static_assert(sizeof(SYSTEM_POWER_STATUS_EX) == 24, "SYSTEM_POWER_STATUS_EX");

static int supply_read(const char *supply, const char *file, char *buf, int len)
{
	char path[512];
	FILE *f;
	snprintf(path, sizeof path, "/sys/class/power_supply/%s/%s", supply, file);
	buf[0] = 0;
	if (!(f = fopen(path, "r")))
		return 0;
	if (fgets(buf, len, f))
		buf[strcspn(buf, "\n")] = 0;
	fclose(f);
	return buf[0] != 0;
}

static long long supply_num(const char *supply, const char *file)
{
	char buf[32];
	return supply_read(supply, file, buf, sizeof buf) ? strtoll(buf, NULL, 10) : -1;
}

int GetSystemPowerStatusEx(SYSTEM_POWER_STATUS_EX *s, int fUpdate)
{
	DIR *d = opendir("/sys/class/power_supply");
	struct dirent *e;
	char buf[32], status[32] = "";
	int mains = 0, online = 0, battery = 0;
	long long percent = -1, now = -1, full = -1, rate = -1;
	(void)fUpdate;
	memset(s, 0, sizeof *s);
	while (d && (e = readdir(d))) {
		if (e->d_name[0] == '.' || !supply_read(e->d_name, "type", buf, sizeof buf))
			continue;
		if (!strcmp(buf, "Mains") || !strncmp(buf, "USB", 3)) {
			mains = 1;
			online |= supply_num(e->d_name, "online") == 1;
		} else if (!strcmp(buf, "Battery") && !battery
		           && !(supply_read(e->d_name, "scope", buf, sizeof buf) && !strcmp(buf, "Device"))
		           && supply_num(e->d_name, "present") != 0) {
			/* the first system battery (not a mouse's or a keyboard's) */
			battery = 1;
			percent = supply_num(e->d_name, "capacity");
			supply_read(e->d_name, "status", status, sizeof status);
			if ((now = supply_num(e->d_name, "energy_now")) >= 0) {
				full = supply_num(e->d_name, "energy_full");
				rate = supply_num(e->d_name, "power_now");
			} else if ((now = supply_num(e->d_name, "charge_now")) >= 0) {
				full = supply_num(e->d_name, "charge_full");
				rate = supply_num(e->d_name, "current_now");
			}
		}
	}
	if (d)
		closedir(d);
	if (!mains)
		online = !battery || strcmp(status, "Discharging") != 0;
	s->ACLineStatus = online;
	s->BatteryLifeTime = s->BatteryFullLifeTime = UNKNOWN_TIME;
	if (battery) {
		s->BatteryLifePercent = percent >= 0 && percent <= 100 ? percent : 0xFF;
		if (percent > 66)
			s->BatteryFlag = 0x01;
		else if (percent >= 0 && percent < 5)
			s->BatteryFlag = 0x02 | 0x04;
		else if (percent >= 0 && percent < 33)
			s->BatteryFlag = 0x02;
		if (!strcmp(status, "Charging"))
			s->BatteryFlag |= 0x08;
		/* seconds left at the present drain, only while running on the battery */
		if (!strcmp(status, "Discharging") && rate > 0) {
			if (now >= 0)
				s->BatteryLifeTime = now * 3600 / rate;
			if (full > 0)
				s->BatteryFullLifeTime = full * 3600 / rate;
		}
	} else {
		s->BatteryFlag = 0x80; /* no system battery */
		s->BatteryLifePercent = 0xFF;
	}
	/* no backup battery here */
	s->BackupBatteryFlag = 0x80;
	s->BackupBatteryLifePercent = 0xFF;
	s->BackupBatteryLifeTime = s->BackupBatteryFullLifeTime = UNKNOWN_TIME;
	return 1;
}

/* Starts imageName with the words of cmdLine as its arguments and returns at once: 0 when it
 * doesn't exist, else 1. The program is a grandchild, so that no zombie is left behind. */
int CreateProcess(const char *imageName, const char *cmdLine, void *pProcessAttributes,
                  void *pThreadAttributes, int bInheritsHandle, int dwCreationFlags,
                  void *pEnvironment, void *pCurrentDir, uint8_t *bArray, void *proc)
{
	char *line, *argv[64];
	int argc = 0;
	pid_t child;
	if (!imageName || access(imageName, F_OK) != 0)
		return 0;
	line = strdup(cmdLine ? cmdLine : "");
	argv[argc++] = (char *)imageName;
	for (char *w = strtok(line, " \t"); w && argc < 63; w = strtok(NULL, " \t"))
		argv[argc++] = w;
	argv[argc] = NULL;
	if ((child = fork()) == 0) {
		if (fork() == 0)
			execv(imageName, argv);
		_exit(0);
	}
	free(line);
	if (child > 0)
		waitpid(child, NULL, 0);
	return 1;
}

void *SetPowerRequirement(const char *device, int ceDevicePowerState, uint32_t deviceFlags,
                          void *systemState, uint64_t stateFlags)
{
	return malloc(1);
}

uint32_t ReleasePowerRequirement(void *handle)
{
	free(handle);
	return ERROR_SUCCESS;
}
