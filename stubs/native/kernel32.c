/* Stand-in for the three kernel32.dll calls that the device drivers make (Windows API, not
 * available here): LoadLibrary, GetProcAddress and FreeLibrary over dlopen, dlsym and dlclose.
 * Handles are small ints (1, 2, ...), as the C# side keeps them in an int. */
#include <dlfcn.h>
#include <stddef.h>

#define MAX_MODULES 64

static void *s_modules[MAX_MODULES];

int LoadLibrary(const char *path)
{
    for (int i = 0; i < MAX_MODULES; i++)
    {
        if (s_modules[i] == NULL)
        {
            s_modules[i] = dlopen(path, RTLD_NOW);
            return s_modules[i] != NULL ? i + 1 : 0;
        }
    }
    return 0;
}

void *GetProcAddress(int module, const char *name)
{
    if (module < 1 || module > MAX_MODULES || s_modules[module - 1] == NULL)
        return NULL;
    return dlsym(s_modules[module - 1], name);
}

int FreeLibrary(int module)
{
    if (module < 1 || module > MAX_MODULES || s_modules[module - 1] == NULL)
        return 0;
    dlclose(s_modules[module - 1]);
    s_modules[module - 1] = NULL;
    return 1;
}
