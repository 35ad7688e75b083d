/* Stands in for advapi32.dll's LogonUser: checks the password against $STUBS_DATA/passwd, one
   "user:password" line per account; an unknown user or another password fails with
   ERROR_LOGON_FAILURE (1326) in errno, which Mono gives back as the last Win32 error. */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static void narrow(const uint16_t *wide, char *out, size_t size)
{
    size_t n = 0;
    for (; wide && *wide && n + 3 < size; wide++)
        if (*wide < 0x80) out[n++] = (char)*wide;
        else if (*wide < 0x800) { out[n++] = 0xC0 | (*wide >> 6); out[n++] = 0x80 | (*wide & 0x3F); }
        else { out[n++] = 0xE0 | (*wide >> 12); out[n++] = 0x80 | ((*wide >> 6) & 0x3F); out[n++] = 0x80 | (*wide & 0x3F); }
    out[n] = 0;
}

int LogonUser(const uint16_t *user, const uint16_t *domain, const uint16_t *password, int type, int provider, void **token)
{
    char path[4096], line[1024], account[1024];
    const char *data = getenv("STUBS_DATA"), *home = getenv("HOME");
    int ok = 0;
    if (data && *data) snprintf(path, sizeof path, "%s/passwd", data);
    else snprintf(path, sizeof path, "%s/.config/stubs/passwd", home ? home : "");
    narrow(user, account, 512);
    strcat(account, ":");
    narrow(password, account + strlen(account), 512);
    FILE *f = fopen(path, "r");
    while (f && !ok && fgets(line, sizeof line, f))
        ok = strcmp(strtok(line, "\r\n") ? line : "", account) == 0;
    if (f) fclose(f);
    *token = ok ? (void *)1 : NULL;
    errno = ok ? 0 : 1326;
    return ok;
}
