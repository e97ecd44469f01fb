/* Stand-in for the Windows kernel32 calls LorreZo makes on INI files: GetPrivateProfileString and
   WritePrivateProfileString, over real INI files ("[Section]" lines, then "Key=Value" lines; section and key
   names without regard to case). A path may use backslashes, as on Windows. */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static char *unix_path(const char *path)
{
    char *p = strdup(path);
    for (char *c = p; *c; c++) if (*c == '\\') *c = '/';
    return p;
}

static char *trim(char *s)
{
    while (isspace((unsigned char)*s)) s++;
    char *e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

/* The file's lines (without line ends), or 0 lines when it cannot be read. */
static char **read_lines(const char *path, int *count)
{
    char *p = unix_path(path), line[4096];
    FILE *f = fopen(p, "r");
    char **lines = NULL;
    *count = 0;
    free(p);
    if (!f) return NULL;
    while (fgets(line, sizeof line, f))
    {
        line[strcspn(line, "\r\n")] = 0;
        lines = realloc(lines, (*count + 1) * sizeof *lines);
        lines[(*count)++] = strdup(line);
    }
    fclose(f);
    return lines;
}

/* 1 when the line is the header of the section; -1 when it is another section's header; 0 otherwise. */
static int header(const char *line, const char *section)
{
    char *copy = strdup(line), *s = trim(copy);
    int r = 0;
    if (*s == '[' && s[strlen(s) - 1] == ']')
    {
        s[strlen(s) - 1] = 0;
        r = strcasecmp(trim(s + 1), section) == 0 ? 1 : -1;
    }
    free(copy);
    return r;
}

/* The value when the line is "key=value" for the key, else NULL (the caller frees it). */
static char *value_of(const char *line, const char *key)
{
    char *copy = strdup(line), *eq = strchr(copy, '='), *v = NULL;
    if (eq)
    {
        *eq = 0;
        if (strcasecmp(trim(copy), key) == 0) v = strdup(trim(eq + 1));
    }
    free(copy);
    return v;
}

unsigned int GetPrivateProfileString(const char *section, const char *key, const char *def,
                                     char *result, unsigned int size, const char *path)
{
    int n, in = 0;
    char **lines = read_lines(path, &n), *found = NULL;
    for (int i = 0; i < n; i++)
    {
        int h = header(lines[i], section);
        if (h) in = h > 0;
        else if (in && !found) found = value_of(lines[i], key);
        free(lines[i]);
    }
    free(lines);
    const char *v = found ? found : def ? def : "";
    unsigned int len = size == 0 ? 0 : strlen(v) < size - 1 ? strlen(v) : size - 1;
    if (size) { memcpy(result, v, len); result[len] = 0; }
    free(found);
    return len;
}

long WritePrivateProfileString(const char *section, const char *key, const char *value, const char *path)
{
    int n, in = 0, at = -1, last = -1;
    char **lines = read_lines(path, &n);
    for (int i = 0; i < n && at < 0; i++)
    {
        int h = header(lines[i], section);
        char *v;
        if (h) { in = h > 0; if (in) last = i; }
        else if (in && (v = value_of(lines[i], key))) { free(v); at = i; }
        else if (in && *lines[i]) last = i;
    }
    char *p = unix_path(path);
    FILE *f = fopen(p, "w");
    free(p);
    if (!f) return 0;
    for (int i = 0; i < n; i++)
    {
        if (i != at) fprintf(f, "%s\n", lines[i]);
        if (i == at || (at < 0 && i == last)) fprintf(f, "%s=%s\n", key, value);
        free(lines[i]);
    }
    if (last < 0) fprintf(f, "[%s]\n%s=%s\n", section, key, value);
    free(lines);
    return fclose(f) == 0;
}
