/* Stand-in for the device's Btdrt.dll: BthGetHardwareStatus, answered from this machine's
 * Bluetooth controllers (/sys/class/bluetooth/hci*), in the values of BthStatus in
 * PPC_SysInfo/src/InterfaceInfo.cs. */
#include <glob.h>
#include <stdio.h>

#define HCI_HARDWARE_NOT_PRESENT 1
#define HCI_HARDWARE_RUNNING 3
#define HCI_HARDWARE_SHUTDOWN 4

unsigned BthGetHardwareStatus(int *pistatus)
{
	glob_t g;
	FILE *f;
	int state = 1;
	if (glob("/sys/class/bluetooth/hci*", 0, NULL, &g) != 0) {
		*pistatus = HCI_HARDWARE_NOT_PRESENT;
		return 0;
	}
	globfree(&g);
	/* a controller switched off by rfkill has the state 0 (soft) or 2 (hard blocked) */
	if (glob("/sys/class/bluetooth/hci*/rfkill*/state", 0, NULL, &g) == 0) {
		if ((f = fopen(g.gl_pathv[0], "r"))) {
			if (fscanf(f, "%d", &state) != 1)
				state = 1;
			fclose(f);
		}
		globfree(&g);
	}
	*pistatus = state == 1 ? HCI_HARDWARE_RUNNING : HCI_HARDWARE_SHUTDOWN;
	return 0;
}
