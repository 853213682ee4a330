/* STAND-IN for mpr.dll's admin-share connection (WNetAddConnection2 / WNetCancelConnection2),
 * for Mono on Linux, which finds it as libmpr.so. The remote PCs are not here: connecting to
 * \\host\share makes the local folder that path names under Mono's path mapping (/host/share),
 * so what the caller copies to the share really lands there. */
#include <errno.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

typedef struct {
    int dwScope, dwType, dwDisplayType, dwUsage;
    const char *lpLocalName, *lpRemoteName, *lpComment, *lpProvider;
} NETRESOURCE;

#define NO_ERROR 0
#define ERROR_BAD_NET_NAME 67
#define ERROR_ACCESS_DENIED 5

static int make_dirs(char *path)
{
    for (char *p = path + 1; *p; p++) {
        if (*p != '/') continue;
        *p = 0;
        if (mkdir(path, 0755) != 0 && errno != EEXIST) return -1;
        *p = '/';
    }
    return (mkdir(path, 0755) != 0 && errno != EEXIST) ? -1 : 0;
}

int WNetAddConnection2(NETRESOURCE *resource, const char *password, const char *username, int flags)
{
    (void)password; (void)flags;
    const char *remote = resource ? resource->lpRemoteName : NULL;
    if (!remote || strncmp(remote, "\\\\", 2) != 0 || !strchr(remote + 2, '\\'))
        return ERROR_BAD_NET_NAME;
    if (!username || !*username)
        return ERROR_ACCESS_DENIED;
    char *path = strdup(remote + 1);
    for (char *p = path; *p; p++)
        if (*p == '\\') *p = '/';
    int result = make_dirs(path) == 0 ? NO_ERROR : ERROR_ACCESS_DENIED;
    free(path);
    return result;
}

int WNetCancelConnection2(const char *name, int flags, int force)
{
    (void)name; (void)flags; (void)force;
    return NO_ERROR;
}
