/* Stands in for kernel32.dll's LoadLibrary, GetProcAddress, FreeLibrary and CloseHandle: loads
   and calls a shared library for real through dlopen/dlsym/dlclose; "\" in the path becomes "/". */
#include <dlfcn.h>
#include <stdlib.h>
#include <string.h>

void *LoadLibrary(const char *path)
{
    char *unix_path = strdup(path), *c;
    for (c = unix_path; *c; c++)
        if (*c == '\\') *c = '/';
    void *module = dlopen(unix_path, RTLD_NOW | RTLD_LOCAL);
    free(unix_path);
    return module;
}

void *GetProcAddress(void *module, const char *name) { return module ? dlsym(module, name) : NULL; }

int FreeLibrary(void *module) { return module && dlclose(module) == 0; }

/* Handles given out by the advapi32 stand-in hold nothing to release. */
int CloseHandle(void *handle) { return handle != NULL; }
