/*
 * Stand-in for the Receiver's native Configuration.dll (src/Logic/ReceiverConfigReg.cs):
 * a store of named string values kept as "name=value" lines in a plain text file, by default
 * ~/.receiver-configuration, or the file that RECEIVER_CONFIG_STORE names.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define LINE_MAX_LEN 8192

static const char *StorePath(char *buf, size_t size)
{
    const char *path = getenv("RECEIVER_CONFIG_STORE");
    if (path != NULL && *path != '\0')
        return path;
    snprintf(buf, size, "%s/.receiver-configuration", getenv("HOME") ? getenv("HOME") : ".");
    return buf;
}

/* Copies at most *cbValue bytes, the terminating zero included. */
static void CopyOut(char *value, unsigned int *cbValue, const char *src)
{
    if (*cbValue == 0)
        return;
    strncpy(value, src, *cbValue - 1);
    value[*cbValue - 1] = '\0';
}

/* Copies the value stored under valueName and returns 1, or the default and 0 when it was never set. */
int CfgGetString(int local, const char *valueName, const char *defaultValue, char *value, unsigned int *cbValue)
{
    char pathBuf[4096], line[LINE_MAX_LEN];
    size_t nameLen = strlen(valueName);
    FILE *f = fopen(StorePath(pathBuf, sizeof pathBuf), "r");

    while (f != NULL && fgets(line, sizeof line, f) != NULL)
    {
        if (strncmp(line, valueName, nameLen) == 0 && line[nameLen] == '=')
        {
            line[strcspn(line, "\n")] = '\0';
            CopyOut(value, cbValue, line + nameLen + 1);
            fclose(f);
            return 1;
        }
    }
    if (f != NULL)
        fclose(f);
    CopyOut(value, cbValue, defaultValue);
    return 0;
}

/* Stores or replaces the value under valueName, keeping the other names. */
int CfgSetString(int local, const char *valueName, const char *value)
{
    char pathBuf[4096], line[LINE_MAX_LEN];
    const char *path = StorePath(pathBuf, sizeof pathBuf);
    size_t nameLen = strlen(valueName);
    char *kept = calloc(1, 1);
    size_t keptLen = 0;
    FILE *f = fopen(path, "r");

    while (f != NULL && fgets(line, sizeof line, f) != NULL)
    {
        if (strncmp(line, valueName, nameLen) == 0 && line[nameLen] == '=')
            continue;
        kept = realloc(kept, keptLen + strlen(line) + 1);
        strcpy(kept + keptLen, line);
        keptLen += strlen(line);
    }
    if (f != NULL)
        fclose(f);

    f = fopen(path, "w");
    if (f == NULL)
    {
        free(kept);
        return 0;
    }
    fprintf(f, "%s%s=%s\n", kept, valueName, value);
    free(kept);
    return fclose(f) == 0;
}
