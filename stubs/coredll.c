/* Stand-in for coredll.dll, the device's kernel: only CreateEvent and WaitForSingleObject, as
 * Program.Main calls them to let one copy run. An event is an flock on a file named after it in
 * the temp folder: the first process whose zero-timeout wait takes the lock gets WAIT_OBJECT_0,
 * any other WAIT_TIMEOUT while that one runs, and the kernel drops the lock when it ends. */
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/file.h>

#define WAIT_OBJECT_0 0
#define WAIT_TIMEOUT 0x102

intptr_t CreateEvent(void *attributes, int manualReset, int initialState, const uint16_t *name)
{
    char path[512];
    const char *tmp = getenv("TMPDIR");
    int n = snprintf(path, sizeof path, "%s/", tmp ? tmp : "/tmp");
    /* The name arrives as UTF-16; the event names that the program uses are ASCII. */
    while (*name && n < (int)sizeof path - 7)
        path[n++] = (char)*name++;
    snprintf(path + n, sizeof path - n, ".event");
    return open(path, O_RDWR | O_CREAT, 0666) + 1;
}

int WaitForSingleObject(intptr_t handle, int wait)
{
    return flock((int)handle - 1, LOCK_EX | LOCK_NB) == 0 ? WAIT_OBJECT_0 : WAIT_TIMEOUT;
}
