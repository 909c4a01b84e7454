/*
 * Stand-in for Windows' kernel32.dll: the two file mapping calls that NativeMethods imports.
 * A mapping backed by the paging file and named by its last argument is the POSIX shared
 * memory object of that name (the file /dev/shm/NAME), so another process can open it.
 */
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <sys/mman.h>
#include <unistd.h>

void *CreateFileMapping(void *file, void *attributes, uint32_t protect, uint32_t sizeHigh, uint32_t sizeLow, const char *name)
{
    char path[512];
    int fd;

    snprintf(path, sizeof path, "/%s", name);
    fd = shm_open(path, O_RDWR | O_CREAT, 0600);
    if (fd < 0)
        return NULL;
    if (ftruncate(fd, ((off_t)sizeHigh << 32) | sizeLow) != 0) {
        close(fd);
        return NULL;
    }
    return (void *)(intptr_t)fd;
}

void *MapViewOfFile(void *mapping, uint32_t access, uint32_t offsetHigh, uint32_t offsetLow, size_t bytes)
{
    void *view = mmap(NULL, bytes, PROT_READ | PROT_WRITE, MAP_SHARED, (int)(intptr_t)mapping, ((off_t)offsetHigh << 32) | offsetLow);
    return view == MAP_FAILED ? NULL : view;
}
