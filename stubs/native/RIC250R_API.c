/* Stand-in for the MARS card printer driver RIC250R_API (not the product): a plain C library that
 * keeps the card state of one printer (no card, inside at the second sensor, at the front sensor)
 * and writes each print job it is given (texts, image size, print areas) as lines to the file named
 * by RIC250R_LOG (stderr without it). A card is always waiting at the slot; a card left at the
 * front is taken after the host has seen it three times. Results: 1 = success, < 0 = error. */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define OK 1
#define DEV_ERROR (-1)
#define HANDLE ((void *)0x4D415253)

enum { NO_CARD, INSIDE, FRONT };
static int card = NO_CARD, seen_front = 0, opened = 0;
static long image_size = 0, image_got = 0;
static int ntexts = 0;

static void logline(const char *fmt, ...)
{
    const char *path = getenv("RIC250R_LOG");
    FILE *f = path ? fopen(path, "a") : stderr;
    va_list ap;
    if (!f)
        return;
    va_start(ap, fmt);
    vfprintf(f, fmt, ap);
    va_end(ap);
    fputc('\n', f);
    if (path)
        fclose(f);
    else
        fflush(f);
}

#define CHECK(h) if ((h) != HANDLE || !opened) return DEV_ERROR

void *OpenDevice(unsigned type, const char *name, unsigned bps, unsigned parity)
{
    opened = 1;
    logline("OPEN type=%u", type);
    return HANDLE;
}

int CloseDevice(void *h) { CHECK(h); opened = 0; logline("CLOSE"); return OK; }
int prn_card_cancel(void *h) { CHECK(h); return OK; }
int prn_initialization(void *h) { CHECK(h); card = NO_CARD; logline("RESET"); return OK; }

int prn_exhaust(void *h)
{
    CHECK(h);
    if (card == INSIDE) {
        card = FRONT;
        seen_front = 0;
        logline("EJECT");
    }
    return OK;
}

int prn_insert_rf(void *h, unsigned mode)
{
    CHECK(h);
    if (card != NO_CARD)
        return -4;
    card = INSIDE;
    logline("CARD inside");
    return OK;
}

int unit_sensor(void *h, unsigned char *data)
{
    CHECK(h);
    /* bit clear = sensor covered: bit 0 front sensor, bit 1 second sensor */
    data[0] = 0x03;
    if (card == FRONT) {
        data[0] &= ~0x01;
        if (++seen_front >= 3) {
            card = NO_CARD;
            logline("CARD taken");
        }
    } else if (card == INSIDE)
        data[0] &= ~0x02;
    data[1] = data[2] = 0;
    return OK;
}

int prn_transport(void *h, unsigned dir, unsigned steps)
{
    CHECK(h);
    if (card != INSIDE)
        return -4;
    logline("MOVE %s %u", dir ? "backward" : "forward", steps);
    return OK;
}

int prn_position_rf(void *h, unsigned adjust) { CHECK(h); return OK; }
int prn_imgbuf_clr(void *h) { CHECK(h); image_size = image_got = 0; ntexts = 0; return OK; }
int prn_imgbuf_180deg(void *h) { CHECK(h); logline("ROTATE 180"); return OK; }
int prn_print_area_init(void *h) { CHECK(h); return OK; }

int prn_graphic_format(void *h, unsigned idx, unsigned size, unsigned x, unsigned y)
{
    CHECK(h);
    image_size = size;
    image_got = 0;
    return OK;
}

int prn_graphic_data(void *h, unsigned idx, unsigned count, const unsigned char *data, unsigned size)
{
    CHECK(h);
    if (image_got + size > image_size)
        return -3;
    image_got += size;
    return OK;
}

int prn_character_format(void *h, unsigned idx, unsigned dir, unsigned x, unsigned y,
                         unsigned xzoom, unsigned yzoom, unsigned pitch)
{
    CHECK(h);
    logline("FORMAT %u dir=%u x=%u y=%u zoom=%ux%u pitch=%u", idx, dir, x, y, xzoom, yzoom, pitch);
    return OK;
}

int prn_character_data(void *h, unsigned idx, const char *text, unsigned len)
{
    CHECK(h);
    logline("TEXT %u '%.*s'", idx, (int)len, text);
    ntexts++;
    return OK;
}

int prn_print_area_format(void *h, unsigned idx, unsigned x1, unsigned x2, unsigned y1, unsigned y2)
{
    CHECK(h);
    logline("AREA %u x=%u-%u y=%u-%u", idx, x1, x2, y1, y2);
    return OK;
}

int unit_tph_resist_set(void *h, unsigned resist, unsigned adjust) { CHECK(h); return OK; }
int unit_e_mode(void *h, unsigned type, unsigned mode) { CHECK(h); return OK; }

int prn_density(void *h, unsigned density)
{
    CHECK(h);
    logline("DENSITY %u", density);
    return OK;
}

int prn_print1(void *h, unsigned mode)
{
    CHECK(h);
    if (card != INSIDE)
        return -4;
    logline("PRINT texts=%d image=%ld", ntexts, image_got);
    card = FRONT;
    seen_front = 0;
    return OK;
}
