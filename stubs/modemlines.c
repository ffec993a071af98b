/*
 * Stand-in for an MC1322x board's modem lines (not the board itself): loaded into TelteLix
 * with LD_PRELOAD, it answers the modem-line ioctls that a pseudo-terminal refuses, as a
 * board's USB serial line answers them: DTR and RTS are kept as set, DSR and CTS are held.
 * A call that the device itself answers, as on a real serial port, is left as it is.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>

static int lines = TIOCM_DSR | TIOCM_CTS;

/* Unix98 pseudo-terminal slaves have the majors 136 to 143. */
static int is_pty(int fd)
{
    struct stat st;
    return fstat(fd, &st) == 0 && S_ISCHR(st.st_mode) && major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143;
}

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    int *arg;
    int result;

    va_start(args, request);
    arg = va_arg(args, int *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    result = real_ioctl(fd, request, arg);
    if (result == 0 || !is_pty(fd))
        return result;

    switch (request) {
    case TIOCMGET:
        *arg = lines | TIOCM_DSR | TIOCM_CTS;
        return 0;
    case TIOCMSET:
        lines = *arg;
        return 0;
    case TIOCMBIS:
        lines |= *arg;
        return 0;
    case TIOCMBIC:
        lines &= ~*arg;
        return 0;
    }
    return result;
}
