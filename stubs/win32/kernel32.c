/*
 * Stands in for the parts of Windows' kernel32.dll that the engine calls through
 * [DllImport("kernel32")] (RXTimer.cs, RXMp3.cs). Mono loads it as libkernel32.so.
 * - QueryPerformanceFrequency / QueryPerformanceCounter: nanoseconds of the monotonic clock.
 * - GetShortPathName: Linux has no short names, so an existing path is given back as it is.
 */
#include <string.h>
#include <time.h>
#include <unistd.h>

int QueryPerformanceFrequency(long long *frequency)
{
    *frequency = 1000000000LL;
    return 1;
}

int QueryPerformanceCounter(long long *count)
{
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    *count = (long long)now.tv_sec * 1000000000LL + now.tv_nsec;
    return 1;
}

/*
 * Returns the length copied, 0 when the file does not exist, or the size needed (terminator
 * included) when the buffer is too small, in which case nothing is copied.
 */
int GetShortPathName(const char *longPath, char *shortPath, int length)
{
    int needed;

    if (access(longPath, F_OK) != 0)
        return 0;
    needed = (int)strlen(longPath);
    if (needed + 1 > length)
        return needed + 1;
    memcpy(shortPath, longPath, needed + 1);
    return needed;
}
