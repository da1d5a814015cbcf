/* Stand-in for the printer driver's API library dralefen-uapi.dll (not the driver), as
 * WindriverInterface calls it: the printer DC that Win32Gdi.c's CreateDC made names the
 * printer, which is looked up in VELSATO_DRIVER_PRINTERS ("name=host:port;name2=host:port"); the
 * session is a TCP link to that address (the printer emulator), so SendData/ReadData carry the
 * printer protocol as the driver would. 0 = success; -1 timeout, -5 printer not found, -6 link error. */
#include <arpa/inet.h>
#include <netinet/in.h>
#include <poll.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

#include "gdi_dc.h"

int EnableCommunications(DC *hdc, intptr_t *session)
{
    const char *list = getenv("VELSATO_DRIVER_PRINTERS");
    char buf[1024], *entry, *save = NULL, *eq, *colon;
    struct sockaddr_in a;
    int fd;
    if (!hdc || !list || strlen(list) >= sizeof buf)
        return -5;
    strcpy(buf, list);
    for (entry = strtok_r(buf, ";", &save); entry; entry = strtok_r(NULL, ";", &save)) {
        eq = strchr(entry, '=');
        if (eq && (*eq = 0, strcmp(entry, hdc->device) == 0))
            break;
    }
    if (!entry || !(colon = strrchr(eq + 1, ':')))
        return -5;
    *colon = 0;
    memset(&a, 0, sizeof a);
    a.sin_family = AF_INET;
    a.sin_port = htons(atoi(colon + 1));
    fd = socket(AF_INET, SOCK_STREAM, 0);
    if (fd < 0 || inet_pton(AF_INET, eq + 1, &a.sin_addr) != 1 || connect(fd, (struct sockaddr *)&a, sizeof a) != 0) {
        if (fd >= 0)
            close(fd);
        return -6;
    }
    *session = fd + 1; /* never 0 */
    return 0;
}

int DisableCommunications(intptr_t session)
{
    return session > 0 && close((int)session - 1) == 0 ? 0 : -6;
}

int SendData(intptr_t session, const unsigned char *data, int len)
{
    int done = 0;
    while (session > 0 && done < len) {
        ssize_t n = send((int)session - 1, data + done, len - done, MSG_NOSIGNAL);
        if (n <= 0)
            return -6;
        done += (int)n;
    }
    return session > 0 ? 0 : -6;
}

/* Waits for at least minLen bytes (up to len); what came within 3 s of silence is a success too. */
int ReadData(intptr_t session, unsigned char *data, int minLen, int len, int *got)
{
    struct pollfd p = { (int)session - 1, POLLIN, 0 };
    *got = 0;
    if (session <= 0)
        return -6;
    while (*got < minLen && *got < len && poll(&p, 1, 3000) > 0) {
        ssize_t n = recv(p.fd, data + *got, len - *got, 0);
        if (n <= 0)
            return -6;
        *got += (int)n;
    }
    return *got > 0 ? 0 : -1;
}
