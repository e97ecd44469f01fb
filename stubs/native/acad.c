/* Stand-in for acad.exe's acedFindFile: finds a file as named (a full path, or in the current folder), else
   in each folder of the support path the command line was started with (the ACAD environment variable,
   folders separated by ';', as AutoCAD's is). Gives the full path found, as acedFindFile does.
   And for acad.exe's acedCmd: hands each text item of the resbuf list to the command line, as if typed there.
   The command line gives its entry for typed lines in the ACAD_COMMAND_LINE environment variable (the
   address, in hexadecimal, of a function taking a UTF-16 line and returning RTNORM or RTERROR). */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define RTNORM 5100
#define RTERROR (-5001)
#define MAX_RESULT 510
#define RTSTR 5005

/* ObjectARX's result buffer: the value is a union as wide as three doubles. */
struct resbuf
{
    struct resbuf *rbnext;
    short restype;
    union { double rreal; double rpoint[3]; short rint; int32_t rlong; const uint16_t *rstring; } resval;
};

/* Puts dir/file in result when that file exists. */
static int found(const char *dir, const char *file, char *result)
{
    char path[4096];
    int n = snprintf(path, sizeof path, "%s%s%s", dir, *dir ? "/" : "", file);
    if (n >= MAX_RESULT || access(path, F_OK) != 0) return 0;
    strcpy(result, path);
    return 1;
}

int acedFindFile(const char *name, char *result)
{
    char cwd[4096], *file = strdup(name), *dirs = strdup(getenv("ACAD") ? getenv("ACAD") : "");
    int ok;
    for (char *c = file; *c; c++) if (*c == '\\') *c = '/';
    result[0] = 0;
    if (file[0] == '/') ok = found("", file, result);
    else ok = getcwd(cwd, sizeof cwd) && found(cwd, file, result);
    for (char *dir = strtok(dirs, ";"); dir && !ok; dir = strtok(NULL, ";")) ok = found(dir, file, result);
    free(file);
    free(dirs);
    return ok ? RTNORM : RTERROR;
}

int acedCmd(const struct resbuf *rb)
{
    const char *entry = getenv("ACAD_COMMAND_LINE");
    int (*typed)(const uint16_t *);
    if (!entry) return RTERROR;
    typed = (int (*)(const uint16_t *))(intptr_t)strtoull(entry, NULL, 16);
    for (; rb; rb = rb->rbnext)
        if (rb->restype != RTSTR || typed(rb->resval.rstring) != RTNORM) return RTERROR;
    return RTNORM;
}
