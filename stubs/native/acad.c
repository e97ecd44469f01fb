/* Stand-in for acad.exe's acedFindFile: finds a file as named (a full path, or in the current folder), else
   in each folder of the support path the command line was started with (the ACAD environment variable,
   folders separated by ';', as AutoCAD's is). Gives the full path found, as acedFindFile does. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define RTNORM 5100
#define RTERROR (-5001)
#define MAX_RESULT 510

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
