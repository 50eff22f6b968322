/*
 * Stand-in for SMIFormatDLL.dll, the drive controller's native library that comes with the
 * device: it exports the six functions that the program's SMIFormatDLL class declares and
 * stands for one drive whose state is kept in memory. It touches no disk.
 * When SMIFORMAT_STUB_PASSWORD is set, the drive starts locked with that password.
 */
#include <stdlib.h>
#include <string.h>

#ifdef _WIN32
#define EXPORT __declspec(dllexport)
#else
#define EXPORT
#endif

struct drive {
    int started;
    int locked;
    char password[64];
    char fileSystem[8];
    char label[64];
};

static struct drive theDrive;

static void copyText(char *to, size_t size, const char *from)
{
    strncpy(to, from, size - 1);
    to[size - 1] = '\0';
}

EXPORT int OpenDisk(char driveLetter, void **handle)
{
    const char *password = getenv("SMIFORMAT_STUB_PASSWORD");
    (void)driveLetter;
    if (!theDrive.started) {
        theDrive.started = 1;
        if (password != NULL) {
            theDrive.locked = 1;
            copyText(theDrive.password, sizeof theDrive.password, password);
        }
    }
    *handle = &theDrive;
    return 0;
}

EXPORT int GetSecurityData(void *handle, int *isLock)
{
    *isLock = ((struct drive *)handle)->locked;
    return 0;
}

/* chipName is the caller's 128-byte buffer. */
EXPORT int GetChipName(void *handle, char *chipName)
{
    (void)handle;
    copyText(chipName, 128, "SM stand-in");
    return 0;
}

EXPORT int SetSecurityData(void *handle, int isLock, const char *password)
{
    struct drive *drive = handle;
    if (isLock) {
        drive->locked = 1;
        copyText(drive->password, sizeof drive->password, password);
        return 0;
    }
    if (strcmp(drive->password, password) != 0) {
        return 1;
    }
    drive->locked = 0;
    return 0;
}

static int format(struct drive *drive, const char *fileSystem, const char *label)
{
    if (drive->locked) {
        return 1;
    }
    copyText(drive->fileSystem, sizeof drive->fileSystem, fileSystem);
    copyText(drive->label, sizeof drive->label, label);
    return 0;
}

EXPORT int FAT32(void *handle, const char *label)
{
    return format(handle, "FAT32", label);
}

EXPORT int exFAT(void *handle, const char *label)
{
    return format(handle, "exFAT", label);
}
