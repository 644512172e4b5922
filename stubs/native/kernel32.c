/* Stand-in for the Windows profile API of kernel32 (INI files), a host call: GetPrivateProfileString
   and WritePrivateProfileString on real files. Strings are UTF-8 (Mono marshals Ansi strings as
   UTF-8); '\' in the path becomes '/'; section and key names match without regard to case, as on
   Windows. */
#define _GNU_SOURCE
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* Reads the INI file into a malloc'd string ("" when missing); path gets the Linux path. */
static char *ini_load(const char *file, char *path, size_t size)
{
    char *text = NULL, *p;
    size_t len = 0;
    FILE *f;
    snprintf(path, size, "%s", file);
    for (p = path; *p; p++)
        if (*p == '\\')
            *p = '/';
    if (!(f = fopen(path, "r")) || getdelim(&text, &len, 0, f) < 0) {
        free(text);
        text = strdup("");
    }
    if (f)
        fclose(f);
    return text;
}

/* Whether [s, e) is name, ignoring case and surrounding blanks. */
static int ini_is(const char *s, const char *e, const char *name)
{
    while (s < e && isspace((unsigned char)*s))
        s++;
    while (e > s && isspace((unsigned char)e[-1]))
        e--;
    return (size_t)(e - s) == strlen(name) && strncasecmp(s, name, e - s) == 0;
}

/* Looks for key in [section]: returns the key's line (its length in *len), else NULL with *end at
   the end of the section's last entry (-1: no such section). */
static char *ini_find(char *text, const char *section, const char *key, size_t *len, long *end)
{
    char *p = text, *eol, *s;
    int in = 0;
    *end = -1;
    for (; *p; p = *eol ? eol + 1 : eol) {
        eol = strchrnul(p, '\n');
        for (s = p; s < eol && isspace((unsigned char)*s); s++)
            ;
        if (*s == '[' && memchr(s, ']', eol - s))
            in = ini_is(s + 1, memchr(s, ']', eol - s), section);
        else if (in && memchr(s, '=', eol - s) && ini_is(s, memchr(s, '=', eol - s), key))
            return *len = eol - p, p;
        if (in && (s < eol || *end < 0))
            *end = (*eol ? eol + 1 : eol) - text;
    }
    return NULL;
}

unsigned long GetPrivateProfileString(const char *section, const char *key, const char *def, char *ret, int size, const char *file)
{
    char path[4096], *text = ini_load(file, path, sizeof path), *line, *v, *e;
    size_t len, n;
    long end;
    if (section && key && (line = ini_find(text, section, key, &len, &end))) {
        for (v = strchr(line, '=') + 1, e = line + len; v < e && isspace((unsigned char)*v); v++)
            ;
        while (e > v && isspace((unsigned char)e[-1]))
            e--;
    } else
        v = (char *)(def ? def : ""), e = v + strlen(v);
    n = size > 0 && (size_t)(e - v) >= (size_t)size ? (size_t)size - 1 : (size_t)(e - v);
    if (size > 0)
        memcpy(ret, v, n), ret[n] = 0;
    free(text);
    return size > 0 ? n : 0;
}

unsigned long WritePrivateProfileString(const char *section, const char *key, const char *value, const char *file)
{
    char path[4096], *text = ini_load(file, path, sizeof path), *line;
    size_t len = 0;
    long end;
    int ok;
    FILE *f;
    if (!section || !key || !value || !(f = fopen(path, "w"))) {
        free(text);
        return 0;
    }
    if ((line = ini_find(text, section, key, &len, &end)))
        fprintf(f, "%.*s=%s%s", (int)(strchr(line, '=') - text), text, value, line + len);
    else if (end >= 0)
        fprintf(f, "%.*s%s%s=%s\n%s", (int)end, text, end > 0 && text[end - 1] != '\n' ? "\n" : "", key, value, text + end);
    else
        fprintf(f, "%s%s[%s]\n%s=%s\n", text, *text && text[strlen(text) - 1] != '\n' ? "\n" : "", section, key, value);
    ok = fclose(f) == 0;
    free(text);
    return ok;
}
