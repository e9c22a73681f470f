/* Stand-in for the device's Cellcore.dll: ConnMgrQueryDetailedStatus, one connection status
 * record for each network interface of this machine that is up, in the layout of
 * CONNMGR_CONNECTION_DETAILED_STATUS in PPC_SysInfo/src/InterfaceInfo.cs (64-bit pointers).
 * The last connect time is when this process first saw the interface up. */
#include <stdint.h>
#include <sys/time.h>
#include <time.h>
#include "netif.h"

#define S_OK 0
#define E_INSUFFICIENT_BUFFER 0x8007007A /* HRESULT of ERROR_INSUFFICIENT_BUFFER */
#define E_NO_DATA 0x800700E8             /* HRESULT of ERROR_NO_DATA */
#define E_INVALIDARG 0x80070057

/* the values of InterfaceInfo.cs: Type_Constants.CM_CONNTYPE_NIC, Status_Constants.CONNMGR_STATUS_CONNECTED */
#define CM_CONNTYPE_NIC 2
#define CM_CONNSUBTYPE_NIC_UNKNOWN 0
#define CM_CONNSUBTYPE_NIC_ETHERNET 1
#define CM_CONNSUBTYPE_NIC_WIFI 2
#define CONNMGR_STATUS_CONNECTED 0x10
/* dwParams: type, subtype, flags, description, adapter name, status, last connect time */
#define PARAMS (0x1 | 0x2 | 0x10 | 0x40 | 0x80 | 0x100 | 0x200)

typedef struct status {
	struct status *pNext;
	uint32_t dwVer, dwParams, dwType, dwSubtype, dwFlags, dwSecure;
	uint8_t guidDestNet[16], guidSourceNet[16];
	uint16_t *pszDescription, *pszAdapterName;
	uint32_t dwConnectionStatus;
	uint16_t LastConnectTime[8]; /* SYSTEMTIME, UTC */
	uint32_t dwSignalQuality;
	void *pIPAddr;
} CONNMGR_CONNECTION_DETAILED_STATUS;

_Static_assert(sizeof(CONNMGR_CONNECTION_DETAILED_STATUS) == 112, "CONNMGR_CONNECTION_DETAILED_STATUS");

static struct seen { unsigned index; struct timeval since; } seen[64];
static int nseen;

static int is_up(const struct netif *i)
{
	return (i->flags & IFF_UP) && (i->flags & IFF_RUNNING);
}

/* forgets the interfaces that are no longer up */
static void forget(struct netif *list, int n)
{
	int k, j;
	for (k = 0; k < nseen; k++) {
		for (j = 0; j < n && !(list[j].index == seen[k].index && is_up(&list[j])); j++)
			;
		if (j == n)
			seen[k--] = seen[--nseen];
	}
}

/* the time the interface was first seen up */
static struct timeval since(unsigned index)
{
	struct timeval now;
	int k;
	for (k = 0; k < nseen; k++)
		if (seen[k].index == index)
			return seen[k].since;
	gettimeofday(&now, NULL);
	if (nseen < 64) {
		seen[nseen].index = index;
		seen[nseen++].since = now;
	}
	return now;
}

static uint16_t *wide(uint16_t *to, const char *s)
{
	do
		*to++ = (unsigned char)*s;
	while (*s++);
	return to;
}

uint32_t ConnMgrQueryDetailedStatus(uint8_t *pStatusBuffer, uint32_t *pcbBufferSize)
{
	struct netif *list;
	CONNMGR_CONNECTION_DETAILED_STATUS *r;
	uint16_t *str;
	int n, k, count = 0;
	uint32_t need = 0;
	if (!pcbBufferSize)
		return E_INVALIDARG;
	n = netif_list(&list);
	forget(list, n);
	for (k = 0; k < n; k++)
		if (is_up(&list[k])) {
			count++;
			/* the record, its description and adapter name (both the name, UTF-16) */
			need += sizeof *r + 4 * (strlen(list[k].name) + 1);
		}
	if (!count) {
		*pcbBufferSize = 0;
		free(list);
		return E_NO_DATA;
	}
	if (!pStatusBuffer || *pcbBufferSize < need) {
		*pcbBufferSize = need;
		free(list);
		return E_INSUFFICIENT_BUFFER;
	}
	memset(pStatusBuffer, 0, need);
	r = (CONNMGR_CONNECTION_DETAILED_STATUS *)pStatusBuffer;
	str = (uint16_t *)(r + count);
	for (k = 0; k < n; k++) {
		struct timeval t;
		struct tm tm;
		if (!is_up(&list[k]))
			continue;
		r->dwVer = 1;
		r->dwParams = PARAMS;
		r->dwType = CM_CONNTYPE_NIC;
		r->dwSubtype = list[k].wireless ? CM_CONNSUBTYPE_NIC_WIFI
			: list[k].arptype == 1 ? CM_CONNSUBTYPE_NIC_ETHERNET : CM_CONNSUBTYPE_NIC_UNKNOWN;
		r->pszDescription = str;
		str = wide(str, list[k].name);
		r->pszAdapterName = str;
		str = wide(str, list[k].name);
		r->dwConnectionStatus = CONNMGR_STATUS_CONNECTED;
		t = since(list[k].index);
		gmtime_r(&t.tv_sec, &tm);
		r->LastConnectTime[0] = tm.tm_year + 1900;
		r->LastConnectTime[1] = tm.tm_mon + 1;
		r->LastConnectTime[2] = tm.tm_wday;
		r->LastConnectTime[3] = tm.tm_mday;
		r->LastConnectTime[4] = tm.tm_hour;
		r->LastConnectTime[5] = tm.tm_min;
		r->LastConnectTime[6] = tm.tm_sec;
		r->LastConnectTime[7] = t.tv_usec / 1000;
		r->pNext = --count ? r + 1 : NULL;
		r++;
	}
	*pcbBufferSize = need;
	free(list);
	return S_OK;
}
