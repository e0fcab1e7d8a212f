/*
 * Stand-in for the few Windows kernel32 functions that fendato imports, for running the
 * program on Linux (Mono loads libkernel32.so from beside porecovery.exe). It is not
 * Windows' kernel32: it maps drive paths onto this machine's mounts and card image files.
 *
 * A path loses one trailing backslash and a leading "\\.\". A mount point listed in
 * /proc/self/mounts is a drive whose device is the mount's source; a regular file is a
 * card image, a drive of its own.
 */
#include <errno.h>
#include <fcntl.h>
#include <mntent.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <sys/stat.h>
#include <sys/statvfs.h>
#include <unistd.h>

#define DRIVE_NO_ROOT_DIR 1
#define DRIVE_REMOVABLE 2
#define DRIVE_FIXED 3
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_PATH_NOT_FOUND 3
#define ERROR_ACCESS_DENIED 5
#define ERROR_NOT_READY 21

static __thread int last_error = 0;
static int error_mode = 0;

int GetLastError(void) { return last_error; }

void SetLastError(int code) { last_error = code; }

int SetErrorMode(int mode)
{
	int old = error_mode;
	error_mode = mode;
	return old;
}

static void drive_path(const char *path, char *out, size_t size)
{
	size_t len;
	if (strncmp(path, "\\\\.\\", 4) == 0)
		path += 4;
	snprintf(out, size, "%s", path);
	len = strlen(out);
	if (len > 0 && out[len - 1] == '\\')
		out[len - 1] = '\0';
}

/* Copies the source device of the mount at dir into device; 0 when dir is no mount point. */
static int mount_device(const char *dir, char *device, size_t size)
{
	struct mntent *m;
	int found = 0;
	FILE *f = setmntent("/proc/self/mounts", "r");
	if (f == NULL)
		return 0;
	while ((m = getmntent(f)) != NULL)
		if (strcmp(m->mnt_dir, dir) == 0)
		{
			snprintf(device, size, "%s", m->mnt_fsname);
			found = 1;
		}
	endmntent(f);
	return found;
}

static int is_card_image(const char *path)
{
	struct stat st;
	return stat(path, &st) == 0 && S_ISREG(st.st_mode);
}

static int is_removable_device(const char *device)
{
	char sys[512];
	const char *name = strrchr(device, '/');
	FILE *f;
	int c = 0;
	name = name ? name + 1 : device;
	if (strncmp(name, "loop", 4) == 0)
		return 1;
	/* A partition's own folder has no "removable"; its disk's folder, one level up, has. */
	snprintf(sys, sizeof sys, "/sys/class/block/%s/removable", name);
	if ((f = fopen(sys, "r")) == NULL)
	{
		snprintf(sys, sizeof sys, "/sys/class/block/%s/../removable", name);
		f = fopen(sys, "r");
	}
	if (f != NULL)
	{
		c = fgetc(f);
		fclose(f);
	}
	return c == '1';
}

int GetDriveType(const char *root)
{
	char path[4096], device[4096];
	drive_path(root, path, sizeof path);
	if (mount_device(path, device, sizeof device))
		return is_removable_device(device) ? DRIVE_REMOVABLE : DRIVE_FIXED;
	if (is_card_image(path))
		return DRIVE_REMOVABLE;
	return DRIVE_NO_ROOT_DIR;
}

int GetDiskFreeSpace(const char *root, int64_t *secPerClst, int64_t *bytPerSec,
	int64_t *numOfFreeClst, int64_t *totalNumOfClst)
{
	char path[4096], device[4096];
	struct statvfs vfs;
	struct stat st;
	drive_path(root, path, sizeof path);
	if (mount_device(path, device, sizeof device))
	{
		if (statvfs(path, &vfs) != 0)
		{
			last_error = ERROR_NOT_READY;
			return 0;
		}
		*bytPerSec = 512;
		*secPerClst = vfs.f_frsize / 512;
		*numOfFreeClst = vfs.f_bavail;
		*totalNumOfClst = vfs.f_blocks;
		return 1;
	}
	if (stat(path, &st) != 0)
	{
		last_error = ERROR_PATH_NOT_FOUND;
		return 0;
	}
	if (!S_ISREG(st.st_mode) || access(path, R_OK) != 0)
	{
		last_error = ERROR_NOT_READY;
		return 0;
	}
	*bytPerSec = 512;
	*secPerClst = 1;
	*numOfFreeClst = 0;
	*totalNumOfClst = st.st_size / 512;
	return 1;
}

int CreateFile(const char *filename, uint32_t desiredAccess, uint32_t shareMode,
	uint32_t attributes, uint32_t creationDisposition, uint32_t flagsAndAttributes,
	uint32_t templateFile)
{
	char path[4096], device[4096];
	int fd = -1;
	drive_path(filename, path, sizeof path);
	if (mount_device(path, device, sizeof device))
		fd = open(device, O_RDONLY);
	else if (is_card_image(path))
		fd = open(path, O_RDONLY);
	else
		errno = ENOENT;
	if (fd < 0)
		last_error = errno == ENOENT ? ERROR_FILE_NOT_FOUND : ERROR_ACCESS_DENIED;
	return fd;
}

int ReadFile(int file, void *buffer, int bytesToRead, int *bytesRead, int overlapped)
{
	ssize_t n = read(file, buffer, bytesToRead);
	if (n < 0)
	{
		*bytesRead = 0;
		last_error = ERROR_ACCESS_DENIED;
		return 0;
	}
	*bytesRead = (int)n;
	return 1;
}

void CloseHandle(int handle)
{
	close(handle);
}
