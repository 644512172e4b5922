/* Stand-in helper shared by the device stand-ins (skpc, Encry, interface): reads the device
   description. DEVICE_FILE names one description file, or several separated by ':' (e.g. a disk
   and a card). A description holds one "key=value" a line; lines starting with '#' are notes. */
#define _GNU_SOURCE
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* The value of the next "key=..." line from the current position (malloc'd), or NULL. */
static char *dev_next(FILE *f, const char *key)
{
    char *line = NULL;
    size_t cap = 0, k = strlen(key);
    ssize_t n;
    while ((n = getline(&line, &cap, f)) > 0) {
        while (n > 0 && (line[n - 1] == '\n' || line[n - 1] == '\r'))
            line[--n] = 0;
        if (strncmp(line, key, k) == 0 && line[k] == '=') {
            memmove(line, line + k + 1, n - k);
            return line;
        }
    }
    free(line);
    return NULL;
}

/* The value of key, or a copy of def (NULL stays NULL) when the description lacks it. */
static char *dev_get(FILE *f, const char *key, const char *def)
{
    char *v;
    rewind(f);
    v = dev_next(f, key);
    return v ? v : def ? strdup(def) : NULL;
}

/* Whether the device of description f is attached: while a hub port is open (interface.c keeps its
   "<id>:<port>" in DEVICE_HUB_PORT), only a device whose description has that "port=" line is. */
static int dev_on_port(FILE *f)
{
    const char *open = getenv("DEVICE_HUB_PORT");
    char *v;
    int on = !open;
    for (rewind(f); !on && (v = dev_next(f, "port")); free(v))
        on = strcmp(v, open) == 0;
    return on;
}

/* Opens the description file of DEVICE_FILE that is the (skip+1)-th to have a "kind=" line and puts
   its name in path. NULL means no such device is attached; the hub's own "port" lookups see every
   description. */
static FILE *dev_open(const char *kind, int skip, char *path, size_t size)
{
    const char *p = getenv("DEVICE_FILE"), *e;
    for (; p && *p; p = *e ? e + 1 : e) {
        FILE *f;
        char *v;
        e = strchrnul(p, ':');
        snprintf(path, size, "%.*s", (int)(e - p), p);
        if (!(f = fopen(path, "r")))
            continue;
        if ((v = dev_get(f, kind, NULL)) && (strcmp(kind, "port") == 0 || dev_on_port(f)) && skip-- == 0) {
            free(v);
            return f;
        }
        free(v);
        fclose(f);
    }
    return NULL;
}
