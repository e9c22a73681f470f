/* Stand-in for the device's Iphlpapi.dll: GetIfTable and GetInterfaceInfo, answered from
 * this machine's network interfaces (/sys/class/net), in the layouts that the structs of
 * PPC_SysInfo/src/InterfaceInfo.cs marshal. */
#include <stdint.h>
#include "netif.h"

#define NO_ERROR 0
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_INVALID_PARAMETER 87

typedef struct {
	/* 256 WCHARs on the device; Mono reads a by-value char array as UTF-8 bytes, whatever
	 * the struct's CharSet, so the name is written here as such */
	char wszName[512];
	uint32_t dwIndex, dwType, dwMtu, dwSpeed, dwPhysAddrLen;
	uint8_t bPhysAddr[8];
	uint32_t dwAdminStatus, dwOperStatus, dwLastChange;
	uint32_t dwInOctets, dwInUcastPkts, dwInNUcastPkts, dwInDiscards, dwInErrors, dwInUnknownProtos;
	uint32_t dwOutOctets, dwOutUcastPkts, dwOutNUcastPkts, dwOutDiscards, dwOutErrors, dwOutQLen;
	uint32_t dwDescrLen;
	uint8_t bDescr[256];
} MIB_IFROW;

/* MIB_IFTABLE: the row count, then the rows from offset 4 */
#define IFTABLE_ROWS 4

/* _IP_ADAPTER_INDEX_MAP as marshaled here: the struct has the default (ANSI) char set, so
 * its name is 128 single-byte chars. IP_INTERFACE_INFO: the count, then the maps from 4. */
typedef struct {
	uint32_t Index;
	char Name[128];
} IP_ADAPTER_INDEX_MAP;

_Static_assert(sizeof(MIB_IFROW) == 860, "MIB_IFROW");
_Static_assert(sizeof(IP_ADAPTER_INDEX_MAP) == 132, "IP_ADAPTER_INDEX_MAP");

/* the interface type (IF_Type of InterfaceInfo.cs) from the ARP hardware type */
static uint32_t if_type(const struct netif *i)
{
	if (i->wireless)
		return 71;
	switch (i->arptype) {
	case 1: return 6;            /* ethernet */
	case 772: return 24;         /* loopback */
	case 512: return 23;         /* PPP */
	case 800: return 9;          /* token ring */
	case 19: return 37;          /* ATM */
	case 24: return 144;         /* IEEE 1394 */
	case 768: case 769: case 776: case 778: case 65534: return 131; /* tunnels, tun */
	default: return 1;
	}
}

static int is_loopback(const struct netif *i)
{
	return i->arptype == 772 || (i->flags & IFF_LOOPBACK);
}

uint32_t GetIfTable(uint8_t *pIfTable, uint32_t *pdwSize, int bOrder)
{
	struct netif *list;
	int n, k;
	uint32_t need;
	(void)bOrder; /* the list is always sorted by index */
	if (!pdwSize)
		return ERROR_INVALID_PARAMETER;
	n = netif_list(&list);
	need = IFTABLE_ROWS + n * sizeof(MIB_IFROW);
	if (!pIfTable || *pdwSize < need) {
		*pdwSize = need;
		free(list);
		return ERROR_INSUFFICIENT_BUFFER;
	}
	memcpy(pIfTable, &n, 4);
	for (k = 0; k < n; k++) {
		struct netif *i = &list[k];
		MIB_IFROW r;
		unsigned long long mcast = netif_stat(i->name, "multicast");
		memset(&r, 0, sizeof r);
		strcpy(r.wszName, i->name);
		r.dwIndex = i->index;
		r.dwType = if_type(i);
		r.dwMtu = i->mtu;
		/* bits per second, from the Mbit/s the driver tells */
		r.dwSpeed = i->speed <= 0 ? 0 : i->speed >= 4294 ? 0xFFFFFFFF : (uint32_t)(i->speed * 1000000);
		r.dwPhysAddrLen = i->addrlen;
		memcpy(r.bPhysAddr, i->addr, 8);
		r.dwAdminStatus = (i->flags & IFF_UP) ? 1 : 2;
		/* IF_OPER_STATUS: operational, disconnected (up but no link), non operational */
		r.dwOperStatus = (i->flags & IFF_RUNNING) ? 5 : (i->flags & IFF_UP) ? 2 : 0;
		r.dwInOctets = netif_stat(i->name, "rx_bytes");
		r.dwInUcastPkts = netif_stat(i->name, "rx_packets") - mcast;
		r.dwInNUcastPkts = mcast;
		r.dwInDiscards = netif_stat(i->name, "rx_dropped");
		r.dwInErrors = netif_stat(i->name, "rx_errors");
		r.dwInUnknownProtos = netif_stat(i->name, "rx_nohandler");
		r.dwOutOctets = netif_stat(i->name, "tx_bytes");
		r.dwOutUcastPkts = netif_stat(i->name, "tx_packets");
		r.dwOutDiscards = netif_stat(i->name, "tx_dropped");
		r.dwOutErrors = netif_stat(i->name, "tx_errors");
		r.dwOutQLen = i->qlen;
		strcpy((char *)r.bDescr, i->name);
		r.dwDescrLen = strlen(i->name) + 1;
		memcpy(pIfTable + IFTABLE_ROWS + k * sizeof r, &r, sizeof r);
	}
	*pdwSize = need;
	free(list);
	return NO_ERROR;
}

/* the adapters, without the loopback interface (InterfaceInfo adds that one itself) */
uint32_t GetInterfaceInfo(uint8_t *pIfTable, uint32_t *dwOutBufLen)
{
	struct netif *list;
	int n, k, count = 0;
	uint32_t need;
	if (!dwOutBufLen)
		return ERROR_INVALID_PARAMETER;
	n = netif_list(&list);
	for (k = 0; k < n; k++)
		count += !is_loopback(&list[k]);
	need = 4 + count * sizeof(IP_ADAPTER_INDEX_MAP);
	if (!pIfTable || *dwOutBufLen < need) {
		*dwOutBufLen = need;
		free(list);
		return ERROR_INSUFFICIENT_BUFFER;
	}
	memcpy(pIfTable, &count, 4);
	for (count = 0, k = 0; k < n; k++) {
		IP_ADAPTER_INDEX_MAP m;
		if (is_loopback(&list[k]))
			continue;
		memset(&m, 0, sizeof m);
		m.Index = list[k].index;
		strcpy(m.Name, list[k].name);
		memcpy(pIfTable + 4 + count++ * sizeof m, &m, sizeof m);
	}
	*dwOutBufLen = need;
	free(list);
	return NO_ERROR;
}
