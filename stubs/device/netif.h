/* Stand-in helper for the device's network interface list: reads this machine's
 * interfaces from /sys/class/net (and their flags with SIOCGIFFLAGS), sorted by index.
 * Used by iphlpapi.c and cellcore.c. */
#include <dirent.h>
#include <net/if.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/ioctl.h>
#include <sys/socket.h>
#include <sys/stat.h>
#include <unistd.h>

struct netif {
	char name[IFNAMSIZ];
	unsigned index, arptype, mtu, qlen, flags, addrlen;
	long long speed; /* Mbit/s, -1 when the driver doesn't tell */
	unsigned char addr[8];
	int wireless;
};

static int netif_read(const char *name, const char *file, char *buf, int len)
{
	char path[256];
	FILE *f;
	snprintf(path, sizeof path, "/sys/class/net/%s/%s", name, file);
	if (!(f = fopen(path, "r")))
		return 0;
	if (!fgets(buf, len, f))
		buf[0] = 0;
	fclose(f);
	return buf[0] != 0;
}

static long long netif_num(const char *name, const char *file)
{
	char buf[64];
	return netif_read(name, file, buf, sizeof buf) ? strtoll(buf, NULL, 0) : -1;
}

/* a counter of the interface, 0 when it has none */
static unsigned long long netif_stat(const char *name, const char *counter)
{
	char file[64];
	long long v;
	snprintf(file, sizeof file, "statistics/%s", counter);
	v = netif_num(name, file);
	return v < 0 ? 0 : v;
}

static int netif_cmp(const void *a, const void *b)
{
	return (int)((const struct netif *)a)->index - (int)((const struct netif *)b)->index;
}

/* fills *list (malloc'ed, the caller frees it) and returns the count */
static int netif_list(struct netif **list)
{
	DIR *d = opendir("/sys/class/net");
	struct dirent *e;
	int n = 0, cap = 0, s = socket(AF_INET, SOCK_DGRAM, 0);
	*list = NULL;
	while (d && (e = readdir(d))) {
		struct netif *i;
		struct ifreq req;
		struct stat st;
		char buf[64], path[300], *p;
		if (e->d_name[0] == '.' || strlen(e->d_name) >= IFNAMSIZ)
			continue;
		if (n == cap)
			*list = realloc(*list, (cap = cap * 2 + 8) * sizeof **list);
		i = &(*list)[n++];
		memset(i, 0, sizeof *i);
		strcpy(i->name, e->d_name);
		i->index = netif_num(i->name, "ifindex");
		i->arptype = netif_num(i->name, "type");
		i->mtu = netif_num(i->name, "mtu");
		i->qlen = netif_num(i->name, "tx_queue_len");
		i->speed = netif_num(i->name, "speed");
		/* IFF_RUNNING is in the flags the kernel reports, not in the sysfs file */
		memset(&req, 0, sizeof req);
		strcpy(req.ifr_name, i->name);
		if (s >= 0 && ioctl(s, SIOCGIFFLAGS, &req) == 0)
			i->flags = (unsigned short)req.ifr_flags;
		if (netif_read(i->name, "address", buf, sizeof buf))
			for (p = buf; i->addrlen < 8 && *p && *p != '\n'; p++) {
				i->addr[i->addrlen++] = strtoul(p, &p, 16);
				if (*p != ':')
					break;
			}
		snprintf(path, sizeof path, "/sys/class/net/%s/wireless", i->name);
		i->wireless = stat(path, &st) == 0;
	}
	if (d)
		closedir(d);
	if (s >= 0)
		close(s);
	qsort(*list, n, sizeof **list, netif_cmp);
	return n;
}
