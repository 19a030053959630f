// Stands in for the modem-control lines of a serial cable: preloaded (LD_PRELOAD), it answers
// TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC on a pseudo-terminal, which has no such lines, as a cable
// without lines would (no line set, setting succeeds). Every other call goes to the real ioctl.
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>

static int is_pty(int fd)
{
    struct stat st;
    if (fstat(fd, &st) != 0 || !S_ISCHR(st.st_mode))
        return 0;
    // 136-143: pseudo-terminal slaves (/dev/pts/N); 5,2: the master multiplexer (/dev/ptmx).
    return (major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143)
        || (major(st.st_rdev) == 5 && minor(st.st_rdev) == 2);
}

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...) = 0;
    va_list ap;
    void *arg;
    int result, saved;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    result = real_ioctl(fd, request, arg);
    saved = errno;
    if (result == -1 && (saved == ENOTTY || saved == EINVAL) && is_pty(fd))
    {
        if (request == TIOCMGET)
        {
            *(int *)arg = 0;
            return 0;
        }
        if (request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)
            return 0;
    }
    errno = saved;
    return result;
}
