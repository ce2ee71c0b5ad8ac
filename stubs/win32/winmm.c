/*
 * Stands in for the MCI of Windows' winmm.dll, which RXMp3.cs calls through
 * [DllImport("winmm.dll")] mciSendString. Mono loads it as libwinmm.so.
 * It plays nothing: it keeps one open alias, checks that an opened file exists, and writes
 * each command it receives to standard error as "mci: <command>".
 * Commands: "open <file> type MPEGVideo alias <a>" answers 275 (file not found) for a missing
 * file; any other command on <a> ("play <a> from 0", "stop <a>", "setaudio <a> ...",
 * "close <a>") answers 0 while <a> is open and 263 (invalid device name) when it is not.
 */
#include <stdio.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

#define MCIERR_INVALID_DEVICE_NAME 263
#define MCIERR_FILE_NOT_FOUND 275

static char gAlias[256];
static int gOpen;

int mciSendString(const char *command, char *returnString, int returnLength, void *callback)
{
    char verb[32] = "";
    char alias[256] = "";
    char file[1024];
    const char *type;
    const char *aliasAt;

    fprintf(stderr, "mci: %s\n", command);
    fflush(stderr);
    if (returnString != NULL && returnLength > 0)
        returnString[0] = '\0';

    sscanf(command, "%31s %255s", verb, alias);
    if (strcasecmp(verb, "open") == 0)
    {
        type = strstr(command, " type ");
        aliasAt = strstr(command, " alias ");
        if (type == NULL || aliasAt == NULL || type - command - 5 >= (long)sizeof(file))
            return MCIERR_FILE_NOT_FOUND;
        memcpy(file, command + 5, type - command - 5);
        file[type - command - 5] = '\0';
        if (access(file, F_OK) != 0)
            return MCIERR_FILE_NOT_FOUND;
        sscanf(aliasAt + 7, "%255s", gAlias);
        gOpen = 1;
        return 0;
    }

    if (!gOpen || strcasecmp(alias, gAlias) != 0)
        return MCIERR_INVALID_DEVICE_NAME;
    if (strcasecmp(verb, "close") == 0)
        gOpen = 0;
    return 0;
}
