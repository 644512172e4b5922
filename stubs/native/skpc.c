/* Stand-in for skpc.DLL, the tax disk (税控盘) library. OperateDisk answers the SKSBBH (device
   number) and SKPXXCX (disk information) requests from the disk described in DEVICE_FILE (the first
   description with a skpbh line): nsrsbh, skpbh, nsrmc, swjgdm, swjgmc, blxx, returncode (0, or
   09d1c1..09d1c4 when the disk is locked), returnmsg. The reply is UTF-8 (Mono marshals Ansi
   strings as UTF-8) and is cut to the caller's 1000-character buffer. With no disk attached or
   another request the reply is empty and the result -1. */
#include "device.h"

int OperateDisk(const char *in, char *out)
{
    static const char *all[] = { "nsrsbh", "skpbh", "nsrmc", "swjgdm", "swjgmc", "blxx", "returncode", "returnmsg", NULL };
    static const char *number[] = { "skpbh", "returncode", "returnmsg", NULL };
    const char *id = strstr(in, "'SKPXXCX'") ? "SKPXXCX" : strstr(in, "'SKSBBH'") ? "SKSBBH" : NULL;
    const char **keys = id && strcmp(id, "SKPXXCX") == 0 ? all : number;
    char path[4096], *rc;
    FILE *f = id ? dev_open("skpbh", 0, path, sizeof path) : NULL;
    int n;
    out[0] = 0;
    if (!f)
        return -1;
    rc = dev_get(f, "returncode", "0");
    n = snprintf(out, 1000, "<business id='%s'><body yylxdm='1'><output>", id);
    for (; *keys; keys++) {
        char *v = dev_get(f, *keys, strcmp(*keys, "returnmsg") ? "" : strcmp(rc, "0") ? "税控盘已锁死" : "成功");
        if (n < 1000)
            n += snprintf(out + n, 1000 - n, "<%s>%s</%s>", *keys, v, *keys);
        free(v);
    }
    if (n < 1000)
        snprintf(out + n, 1000 - n, "</output></body></business>");
    free(rc);
    fclose(f);
    return 0;
}
