/* Stand-in for Encry.DLL, the tax disk's invoice reader. ReadInvoices(cxfs, sh), with cxfs the
   window "yyyyMMddyyyyMMdd", reads the disk described in DEVICE_FILE (the first description with a
   skpbh line) and writes <folder>/<sh>.xml in GB2312 (code page 936, as .NET reads "gb2312"):
   <response><result><code>0</code><message/>[<stock/>]</result><data>the description's "inv="
   lines whose kprq lies in the window and whose xfsh is sh</data></response>.
   <folder> is the description's "basedir", else the folder this library was loaded from
   (native.targets puts it beside the program, i.e. the AppDomain BaseDirectory).
   Returns 1 when the file is written; 0 when no disk is attached, the disk is locked (returncode
   not 0) or it holds another tax number. */
#include "device.h"
#include <ctype.h>
#include <dlfcn.h>
#include <iconv.h>
#include <libgen.h>

/* Copies the text of the first <tag> element of xml into buf ("" when missing). */
static void xml_text(const char *xml, const char *tag, char *buf, size_t size)
{
    char open[64];
    const char *s, *e;
    snprintf(open, sizeof open, "<%s>", tag);
    buf[0] = 0;
    if ((s = strstr(xml, open)) && (e = strchr(s += strlen(open), '<')))
        snprintf(buf, size, "%.*s", (int)(e - s), s);
}

/* Whether the invoice is sh's and its kprq (the first 8 digits of it) lies in the window. */
static int inv_match(const char *inv, const char *sh, const char *cxfs)
{
    char kprq[64], xfsh[64], day[9];
    int i, n = 0;
    xml_text(inv, "kprq", kprq, sizeof kprq);
    xml_text(inv, "xfsh", xfsh, sizeof xfsh);
    for (i = 0; kprq[i] && n < 8; i++)
        if (isdigit((unsigned char)kprq[i]))
            day[n++] = kprq[i];
    day[n] = 0;
    return strcmp(xfsh, sh) == 0 && strncmp(day, cxfs, 8) >= 0 && strncmp(day, cxfs + 8, 8) <= 0;
}

int ReadInvoices(const char *cxfs, const char *sh)
{
    char path[4096], *nsrsbh, *rc, *dir, *v, *xml = NULL, *gbk, *ip, *op;
    size_t len = 0, inl, outl;
    FILE *f = dev_open("skpbh", 0, path, sizeof path), *m;
    Dl_info self;
    iconv_t cd;
    int ok;
    if (!f)
        return 0;
    nsrsbh = dev_get(f, "nsrsbh", "");
    rc = dev_get(f, "returncode", "0");
    ok = strcmp(nsrsbh, sh) == 0 && strcmp(rc, "0") == 0 && strlen(cxfs) == 16;
    free(nsrsbh);
    free(rc);
    if (!ok) {
        fclose(f);
        return 0;
    }
    m = open_memstream(&xml, &len);
    fputs("<?xml version=\"1.0\" encoding=\"gb2312\"?><response><result><code>0</code><message>读取成功</message>", m);
    if ((v = dev_get(f, "stock", NULL)))
        fprintf(m, "<stock>%s</stock>", v);
    free(v);
    fputs("</result><data>", m);
    for (rewind(f); (v = dev_next(f, "inv")); free(v))
        if (inv_match(v, sh, cxfs))
            fputs(v, m);
    fputs("</data></response>", m);
    fclose(m);

    /* UTF-8 to GB2312/GBK: never longer than the UTF-8 text. */
    cd = iconv_open("GBK", "UTF-8");
    ip = xml, inl = len, op = gbk = malloc(len + 1), outl = len + 1;
    ok = iconv(cd, &ip, &inl, &op, &outl) != (size_t)-1;
    iconv_close(cd);
    if (!(dir = dev_get(f, "basedir", NULL)) && dladdr((void *)ReadInvoices, &self))
        dir = strdup(dirname(strcpy(path, self.dli_fname)));
    snprintf(path, sizeof path, "%s/%s.xml", dir ? dir : ".", sh);
    fclose(f);
    free(dir);
    free(xml);
    if (ok && (m = fopen(path, "wb"))) {
        ok = fwrite(gbk, 1, op - gbk, m) == (size_t)(op - gbk);
        ok = fclose(m) == 0 && ok;
    } else
        ok = 0;
    free(gbk);
    return ok;
}
