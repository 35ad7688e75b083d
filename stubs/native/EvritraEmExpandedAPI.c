/* Stands in for the battery vendor library Battery\{32,64}\EvritraEmExpandedAPI.dll (GetBatteryMode).
   The flags come from $STUBS_DATA/battery.xml, the file the power-manager stand-in reads:
   <batteries mode="STORAGE_MODE FAST_CHARGE …"><battery index="1|2" health="Green|Yellow|Red" genuine="true|false"/></batteries>.
   Main battery Red: MAIN_BAT_BAD; Yellow: BAT_FAILURE; second battery Red: SECOND_BAT_BAD; any
   battery not genuine: ILLEGAL_BAT; the other flags are named in mode. Returns 0, or -1 with no data. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

enum { FCC_RUNNING, MAIN_BAT_BAD, SECOND_BAT_BAD, STORAGE_MODE, ILLEGAL_BAT, BAT_FAILURE, BAT_72HRs, FAST_CHARGE, RESERVED_GET_MODE, FLAGS };
static const char *NAMES[FLAGS] = { "FCC_RUNNING", "MAIN_BAT_BAD", "SECOND_BAT_BAD", "STORAGE_MODE", "ILLEGAL_BAT",
                                    "BAT_FAILURE", "BAT_72HRs", "FAST_CHARGE", "RESERVED_GET_MODE" };

/* The value of attribute name in the element starting at tag (up to its '>'), or "". */
static const char *attribute(const char *tag, const char *name, char *value, size_t size)
{
    char key[64];
    const char *end = strchr(tag, '>'), *at;
    snprintf(key, sizeof key, " %s=\"", name);
    value[0] = 0;
    if ((at = strstr(tag, key)) && (!end || at < end)) {
        at += strlen(key);
        size_t n = strcspn(at, "\"");
        if (n >= size) n = size - 1;
        memcpy(value, at, n);
        value[n] = 0;
    }
    return value;
}

int GetBatteryMode(int *flags)
{
    char path[4096], value[256], *xml;
    const char *data = getenv("STUBS_DATA"), *home = getenv("HOME"), *tag;
    long size;
    int i;
    memset(flags, 0, FLAGS * sizeof(int));
    if (data && *data) snprintf(path, sizeof path, "%s/battery.xml", data);
    else snprintf(path, sizeof path, "%s/.config/stubs/battery.xml", home ? home : "");
    FILE *f = fopen(path, "rb");
    if (!f) return -1;
    fseek(f, 0, SEEK_END);
    size = ftell(f);
    rewind(f);
    xml = calloc(size + 1, 1);
    size = (long)fread(xml, 1, size, f);
    fclose(f);
    if ((tag = strstr(xml, "<batteries")))
        for (attribute(tag, "mode", value, sizeof value), i = 0; i < FLAGS; i++)
            if (strstr(value, NAMES[i])) flags[i] = 1;
    for (tag = xml; (tag = strstr(tag, "<battery ")); tag++) {
        int main_battery = strcmp(attribute(tag, "index", value, sizeof value), "2") != 0;
        attribute(tag, "health", value, sizeof value);
        if (!strcasecmp(value, "Red")) flags[main_battery ? MAIN_BAT_BAD : SECOND_BAT_BAD] = 1;
        if (!strcasecmp(value, "Yellow") && main_battery) flags[BAT_FAILURE] = 1;
        if (!strcasecmp(attribute(tag, "genuine", value, sizeof value), "false")) flags[ILLEGAL_BAT] = 1;
    }
    free(xml);
    return 0;
}
