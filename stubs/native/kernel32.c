/* Stand-in for the three kernel32.dll calls that the device drivers make (Windows API, not
 * available here): LoadLibrary, GetProcAddress and FreeLibrary over dlopen, dlsym and dlclose.
 * As on Windows, a module handle is the address the module is loaded at (above 4 GB here). */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <link.h>
#include <stddef.h>

#define MAX_MODULES 64

static void *s_modules[MAX_MODULES];
static void *s_bases[MAX_MODULES];

static int find(void *module)
{
    for (int i = 0; i < MAX_MODULES; i++)
    {
        if (module != NULL && s_bases[i] == module)
            return i;
    }
    return -1;
}

void *LoadLibrary(const char *path)
{
    struct link_map *map;
    int i;
    for (i = 0; i < MAX_MODULES && s_modules[i] != NULL; i++)
        ;
    if (i == MAX_MODULES || (s_modules[i] = dlopen(path, RTLD_NOW)) == NULL)
        return NULL;
    dlinfo(s_modules[i], RTLD_DI_LINKMAP, &map);
    s_bases[i] = (void *)map->l_addr;
    return s_bases[i];
}

void *GetProcAddress(void *module, const char *name)
{
    int i = find(module);
    return i < 0 ? NULL : dlsym(s_modules[i], name);
}

int FreeLibrary(void *module)
{
    int i = find(module);
    if (i < 0)
        return 0;
    dlclose(s_modules[i]);
    s_modules[i] = NULL;
    s_bases[i] = NULL;
    return 1;
}
