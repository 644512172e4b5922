/* Stand-in for interface.dll, the USB hub that switches tax devices on and off by port (Cdecl).
   The hub has the ports given by the "port=<device id>:<port>" lines of the DEVICE_FILE
   descriptions: open_usbport and close_usbport return 0 only for such a pair, 1 otherwise. While a
   port is open only the device on it is attached (device.h); closing it attaches them all again. Every
   call is appended to "<first DEVICE_FILE path>.log" as "initial", "open <id> <port> <result>",
   "close <id> <port> <result>" or "clean", so that a run or a test sees which port was switched. */
#include "device.h"

static int hub_log(const char *what, const char *id, int port, int result)
{
    const char *list = getenv("DEVICE_FILE");
    FILE *log;
    char path[4096];
    if (!list)
        return result;
    snprintf(path, sizeof path, "%.*s.log", (int)(strchrnul(list, ':') - list), list);
    if ((log = fopen(path, "a"))) {
        if (id)
            fprintf(log, "%s %s %d %d\n", what, id, port, result);
        else
            fprintf(log, "%s\n", what);
        fclose(log);
    }
    return result;
}

static int hub_port(const char *what, const char *id, int port)
{
    char path[4096], pair[512], *v;
    FILE *f;
    int i, found = 0;
    snprintf(pair, sizeof pair, "%s:%d", id ? id : "", port);
    for (i = 0; !found && (f = dev_open("port", i, path, sizeof path)); i++) {
        for (rewind(f); !found && (v = dev_next(f, "port")); free(v))
            found = strcmp(v, pair) == 0;
        fclose(f);
    }
    if (found && strcmp(what, "open") == 0)
        setenv("DEVICE_HUB_PORT", pair, 1);
    else if (found)
        unsetenv("DEVICE_HUB_PORT");
    return hub_log(what, id ? id : "", port, found ? 0 : 1);
}

int initial_interface(void) { return hub_log("initial", NULL, 0, 0); }
int clean_interface(void) { return hub_log("clean", NULL, 0, 0); }
int open_usbport(const char *id, int port) { return hub_port("open", id, port); }
int close_usbport(const char *id, int port) { return hub_port("close", id, port); }
