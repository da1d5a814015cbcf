/* Stand-in for the USB printer link library VELSATOUsbIntf (not the product): the printers it
 * lists are taken from VELSATO_USB_PRINTERS ("serial=host:port;serial2=host:port"), and a printer
 * it opens is a TCP link to that address (the printer emulator), so SendData/ReadData carry the
 * printer protocol as the USB link would. */
#include <arpa/inet.h>
#include <netinet/in.h>
#include <poll.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

static int lookup(const char *serial, char *host, int *port)
{
    const char *list = getenv("VELSATO_USB_PRINTERS");
    char buf[1024], *entry, *save = NULL;
    if (!list || strlen(list) >= sizeof buf)
        return -1;
    strcpy(buf, list);
    for (entry = strtok_r(buf, ";", &save); entry; entry = strtok_r(NULL, ";", &save)) {
        char *eq = strchr(entry, '='), *colon;
        if (!eq)
            continue;
        *eq = 0;
        colon = strrchr(eq + 1, ':');
        if (strcmp(entry, serial) == 0 && colon) {
            *colon = 0;
            strcpy(host, eq + 1);
            *port = atoi(colon + 1);
            return 0;
        }
    }
    return -1;
}

int GetPrintersBySerial(char *printers, int size)
{
    const char *list = getenv("VELSATO_USB_PRINTERS");
    int n = 0, len = 0;
    const char *p = list;
    if (!list || size <= 0)
        return 0;
    printers[0] = 0;
    while (p && *p) {
        const char *end = strchr(p, ';'), *eq = strchr(p, '=');
        size_t l = eq && (!end || eq < end) ? (size_t)(eq - p) : (end ? (size_t)(end - p) : strlen(p));
        if (len + (int)l + 2 > size)
            break;
        if (n++)
            printers[len++] = ';';
        memcpy(printers + len, p, l);
        len += (int)l;
        printers[len] = 0;
        p = end ? end + 1 : NULL;
    }
    return n;
}

intptr_t Open(const char *serial)
{
    char host[256];
    int port, fd;
    struct sockaddr_in a;
    if (lookup(serial, host, &port) != 0)
        return -1;
    fd = socket(AF_INET, SOCK_STREAM, 0);
    memset(&a, 0, sizeof a);
    a.sin_family = AF_INET;
    a.sin_port = htons(port);
    if (fd < 0 || inet_pton(AF_INET, host, &a.sin_addr) != 1 || connect(fd, (struct sockaddr *)&a, sizeof a) != 0) {
        if (fd >= 0)
            close(fd);
        return -1;
    }
    return fd + 1; /* never 0 or -1 */
}

int Close(intptr_t h)
{
    return h > 0 ? close((int)h - 1) : -1;
}

int SendData(intptr_t h, const unsigned char *buf, int len)
{
    int done = 0;
    if (h <= 0)
        return -1;
    while (done < len) {
        ssize_t n = send((int)h - 1, buf + done, len - done, MSG_NOSIGNAL);
        if (n <= 0)
            return -1;
        done += (int)n;
    }
    return 0;
}

/* Reads what comes within timeout ms, until at least toread bytes (or the buffer) are there.
 * 0 = data read, -1003 = timeout without data, -1002 = link error. */
int ReadData(intptr_t h, unsigned char *buf, int buflen, int toread, int *got, int timeout)
{
    struct pollfd p;
    *got = 0;
    if (h <= 0)
        return -1002;
    p.fd = (int)h - 1;
    p.events = POLLIN;
    while (*got < toread && *got < buflen) {
        ssize_t n;
        if (poll(&p, 1, timeout) <= 0)
            break;
        n = recv(p.fd, buf + *got, buflen - *got, 0);
        if (n <= 0)
            return -1002;
        *got += (int)n;
    }
    return *got > 0 ? 0 : -1003;
}
