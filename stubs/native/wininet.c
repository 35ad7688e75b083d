/* Stands in for wininet.dll's InternetGetConnectedState: connected when a default route is up on a
   non-loopback interface that is not down. Routes come from $STUBS_DATA/route (same format as
   /proc/net/route) when that file exists, otherwise from this machine's /proc/net/route. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define INTERNET_CONNECTION_LAN 0x02

static int interface_up(const char *name)
{
    char path[300], state[32] = "";
    snprintf(path, sizeof path, "/sys/class/net/%s/operstate", name);
    FILE *f = fopen(path, "r");
    if (!f) return 1;  /* not an interface of this machine: the route's own flag decides */
    if (!fgets(state, sizeof state, f)) state[0] = 0;
    fclose(f);
    return strncmp(state, "down", 4) && strncmp(state, "lowerlayerdown", 14) && strncmp(state, "notpresent", 10);
}

int InternetGetConnectedState(int *flags, int reserved)
{
    char path[4096], line[512], iface[64];
    unsigned long dest, gateway, rtflags;
    const char *data = getenv("STUBS_DATA"), *home = getenv("HOME");
    int connected = 0;
    if (data && *data) snprintf(path, sizeof path, "%s/route", data);
    else snprintf(path, sizeof path, "%s/.config/stubs/route", home ? home : "");
    FILE *f = fopen(path, "r");
    if (!f) f = fopen("/proc/net/route", "r");
    while (f && !connected && fgets(line, sizeof line, f))
        if (sscanf(line, "%63s %lx %lx %lx", iface, &dest, &gateway, &rtflags) == 4)
            connected = dest == 0 && (rtflags & 1) && strcmp(iface, "lo") && interface_up(iface);
    if (f) fclose(f);
    if (flags) *flags = connected ? INTERNET_CONNECTION_LAN : 0;
    return connected;
}
