/* Stand-in for the MARS card printer driver RIC250R_API (not the product): a plain C library that
 * keeps the card state of one printer (no card, drawn in past the second sensor, inside at the
 * print and RF position, at the front sensor) and writes each print job it is given (texts, image
 * size, print areas) as lines to the file named by RIC250R_LOG (stderr without it). A card is
 * always waiting at the slot; a fed card covers the second sensor at the first status after the
 * feed and lies inside past the sensors from then on; a card left at the front is taken after the
 * host has seen it three times. The card is a Mifare 1K chip whose serial number (4 bytes) is the
 * hex string in RIC250R_CARD (no chip without it), with transport keys FFFFFFFFFFFF in every
 * sector; the rf_* calls read and write its data blocks (records: blocks without the sector
 * trailers) after an authentication with the key loaded for the sector. Results: 1 = success,
 * < 0 = error. */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define OK 1
#define DEV_ERROR (-1)
#define HANDLE ((void *)0x4D415253)

enum { NO_CARD, PASSING, INSIDE, FRONT };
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
    card = NO_CARD;     /* a device opened afresh holds no card */
    logline("OPEN type=%u", type);
    return HANDLE;
}

int CloseDevice(void *h) { CHECK(h); opened = 0; logline("CLOSE"); return OK; }
int prn_card_cancel(void *h) { CHECK(h); return OK; }
int prn_initialization(void *h) { CHECK(h); card = NO_CARD; logline("RESET"); return OK; }

int prn_exhaust(void *h)
{
    CHECK(h);
    if (card == INSIDE || card == PASSING) {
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
    card = PASSING;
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
    } else if (card == PASSING) {
        data[0] &= ~0x02;
        card = INSIDE;
    }
    data[1] = data[2] = 0;
    return OK;
}

int prn_transport(void *h, unsigned dir, unsigned steps)
{
    CHECK(h);
    if (card != INSIDE && card != PASSING)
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
    int n = 0;
    CHECK(h);
    /* len counts characters (the caller's string length); Mono hands the string over as UTF-8 */
    for (; len && text[n]; len--)
        for (n++; (text[n] & 0xC0) == 0x80; n++)
            ;
    logline("TEXT %u '%.*s'", idx, n, text);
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
    if (card != INSIDE && card != PASSING)
        return -4;
    logline("PRINT texts=%d image=%ld", ntexts, image_got);
    card = FRONT;
    seen_front = 0;
    return OK;
}

/* Mifare reader at the RF position */
#define RECORDS 48
static unsigned char chip[RECORDS][16];
static unsigned char chip_keys[16][2][6];
static unsigned char loaded_keys[16][2][6];
static int use_key = 0, rf_on = 0, chip_ready = 0;

static int chip_present(void)
{
    const char *nr = getenv("RIC250R_CARD");
    unsigned v;
    if ((card != INSIDE && card != PASSING) || !nr || sscanf(nr, "%8x", &v) != 1)
        return 0;
    unsigned char uid[4] = { v >> 24, v >> 16, v >> 8, v };
    if (!chip_ready || memcmp(chip[0], uid, 4) != 0) {     /* another card: a blank chip */
        memset(chip, 0, sizeof chip);
        memset(chip_keys, 0xFF, sizeof chip_keys);
        memcpy(chip[0], uid, 4);
        chip[0][4] = uid[0] ^ uid[1] ^ uid[2] ^ uid[3];
        chip_ready = 1;
    }
    return 1;
}

int rf_start(void *h)
{
    CHECK(h);
    rf_on = chip_present();
    return rf_on ? OK : -4;
}

int rf_reset(void *h) { CHECK(h); rf_on = 0; return OK; }
int rf_stop(void *h) { CHECK(h); rf_on = 0; return OK; }

int rf_card_no_get(void *h, unsigned char *serial)
{
    CHECK(h);
    if (!rf_on || !chip_present())
        return -4;
    memcpy(serial, chip[0], 4);
    logline("RF CARDNO %02X%02X%02X%02X", serial[0], serial[1], serial[2], serial[3]);
    return OK;
}

int rf_asic_key_load(void *h, unsigned sector, const unsigned char *key_a, const unsigned char *key_b)
{
    CHECK(h);
    if (sector > 15)
        return -101;
    memcpy(loaded_keys[sector][0], key_a, 6);
    memcpy(loaded_keys[sector][1], key_b, 6);
    return OK;
}

int rf_use_key_ab_set(void *h, unsigned which)
{
    CHECK(h);
    if (which != 0x00 && which != 0x62)
        return -101;
    use_key = which == 0x62;
    return OK;
}

/* authenticates the sector of a record with the loaded key of the chosen set */
static int rf_auth(unsigned record)
{
    if (record >= RECORDS)
        return -101;
    if (!chip_present())
        return -4;
    if (memcmp(loaded_keys[record / 3][use_key], chip_keys[record / 3][use_key], 6) != 0)
        return -2;
    return OK;
}

int rf_read(void *h, unsigned record, unsigned char *data)
{
    int r;
    CHECK(h);
    if ((r = rf_auth(record)) != OK)
        return r;
    memcpy(data, chip[record], 16);
    return OK;
}

int rf_sec_read(void *h, unsigned sector, unsigned char *data)
{
    int r;
    CHECK(h);
    for (unsigned i = 0; i < 3; i++) {
        if ((r = rf_auth(sector * 3 + i)) != OK)
            return r;
        memcpy(data + 16 * i, chip[sector * 3 + i], 16);
    }
    return OK;
}

int rf_write(void *h, unsigned record, const unsigned char *data)
{
    int r;
    CHECK(h);
    if (record == 0)
        return -2;
    if ((r = rf_auth(record)) != OK)
        return r;
    memcpy(chip[record], data, 16);
    logline("RF WRITE %u '%.16s'", record, (const char *)data);
    return OK;
}
