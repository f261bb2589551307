/* Stand-in for ReceiverShim, the receiver's native library, which is not available here. It
   shows no notices, starts no VPN and restarts no client: it numbers the launch notices, tells a
   store's network location from its address (loopback and private addresses are the LAN; none
   without a host), takes every restart-and-launch of a named app, reports the VPN as
   connected, takes every store configuration and account change it is given, names as its
   primary store the one that RECEIVER_SHIM_PRIMARY_STORE names (else none), and records every
   call, one line each, in the file that RECEIVER_SHIM_LOG names (else /tmp/ReceiverShim.log).
   Strings come as UTF-16, as the program's imports pass them. */
#include <stdarg.h>
#include <stdbool.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

enum { LOCATION_LAN = 1, LOCATION_OUTSIDE = 2, STATUS_VPN_CONNECTED = 113, STATUS_NETWORK_ALIVE = 128 };

static unsigned int last_notice;

static void to_utf8(const uint16_t *s, char *out, size_t size)
{
    size_t n = 0;
    for (; s && *s && n + 5 < size; s++) {
        uint32_t c = *s;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
        if (c < 0x80) {
            out[n++] = (char)c;
        } else if (c < 0x800) {
            out[n++] = (char)(0xC0 | c >> 6);
            out[n++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            out[n++] = (char)(0xE0 | c >> 12);
            out[n++] = (char)(0x80 | (c >> 6 & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        } else {
            out[n++] = (char)(0xF0 | c >> 18);
            out[n++] = (char)(0x80 | (c >> 12 & 0x3F));
            out[n++] = (char)(0x80 | (c >> 6 & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[n] = 0;
}

static void record(const char *format, ...)
{
    const char *path = getenv("RECEIVER_SHIM_LOG");
    FILE *log = fopen(path ? path : "/tmp/ReceiverShim.log", "a");
    if (!log)
        return;
    va_list args;
    va_start(args, format);
    vfprintf(log, format, args);
    va_end(args);
    fputc('\n', log);
    fclose(log);
}

unsigned int ShowProgressNotification(const uint16_t *title, const uint16_t *text, const uint16_t *transactionId,
                                      const uint16_t *iconPath, const uint16_t *appOrDesktopTitle)
{
    char t[512], x[1024];
    to_utf8(title, t, sizeof t);
    to_utf8(text, x, sizeof x);
    unsigned int id = __sync_add_and_fetch(&last_notice, 1);
    record("show %u %s | %s", id, t, x);
    return id;
}

void CloseProgressNotification(unsigned int id, const uint16_t *transactionId)
{
    record("close %u", id);
}

/* The host of the address decides: loopback, 10/8, 172.16/12 and 192.168/16 are the LAN. An
   address without a host has no location yet. */
bool GetNetworkLocationForStore(const uint16_t *store, unsigned int *location)
{
    char url[1024], host[256];
    to_utf8(store, url, sizeof url);
    const char *start = strstr(url, "://");
    start = start ? start + 3 : url;
    size_t n = strcspn(start, ":/");
    snprintf(host, sizeof host, "%.*s", (int)n, start);
    if (n == 0) {
        record("location %s none", url);
        return false;
    }
    int second = 0;
    bool lan = strcmp(host, "localhost") == 0 || strncmp(host, "127.", 4) == 0 || strncmp(host, "10.", 3) == 0 ||
               strncmp(host, "192.168.", 8) == 0 ||
               (sscanf(host, "172.%d.", &second) == 1 && second >= 16 && second <= 31);
    *location = lan ? LOCATION_LAN : LOCATION_OUTSIDE;
    record("location %s %u", url, *location);
    return true;
}

void NotifyLaunchError(const uint16_t *transactionId, const uint16_t *errorMessage)
{
    char id[256], text[1024];
    to_utf8(transactionId, id, sizeof id);
    to_utf8(errorMessage, text, sizeof text);
    record("error %s %s", id, text);
}

/* Takes the restart of any app it is named. */
bool RestartCwaAndLaunchResource(const uint16_t *resourceName, const uint16_t *transactionId)
{
    char name[512], id[256];
    to_utf8(resourceName, name, sizeof name);
    to_utf8(transactionId, id, sizeof id);
    record("restart %s %s", name, id);
    return name[0] != 0;
}

unsigned int ConnectivityCheck(int connect)
{
    record("connectivity %s", connect ? "connect" : "check");
    return connect ? STATUS_VPN_CONNECTED : STATUS_NETWORK_ALIVE;
}

bool EnableAccount(const uint16_t *accountId, int enable)
{
    char id[512];
    to_utf8(accountId, id, sizeof id);
    record("account %s %s", id, enable ? "enable" : "disable");
    return true;
}

void GetPrimaryStore(uint16_t *primaryStoreId, int size)
{
    const char *primary = getenv("RECEIVER_SHIM_PRIMARY_STORE");
    int n = 0;
    for (; primary && primary[n] && n + 1 < size; n++)
        primaryStoreId[n] = (unsigned char)primary[n];
    if (size > 0)
        primaryStoreId[n] = 0;
    record("primary %s", primary ? primary : "");
}

bool ServiceRecordUpdate(const uint16_t *serviceRecord)
{
    char text[2048];
    to_utf8(serviceRecord, text, sizeof text);
    record("store %s", text);
    return true;
}

int SendNotificationToClients(void)
{
    record("notify");
    return 1;
}
