/* Stand-in for the Win32 GDI calls (gdi32.dll, user32.dll) that EasyPrinterComm.CopyToBpp and
 * SmartComm.CopyToBpp make to turn a card bitmap into a 1-bit palette bitmap; not Windows GDI,
 * only what these two callers use. VELSATO.dll.config maps gdi32.dll and user32.dll here under Mono.
 *
 * Under Mono an HBITMAP (Bitmap.GetHbitmap, Image.FromHbitmap) is a libgdiplus bitmap. CreateDIBSection
 * makes one of the format its BITMAPINFO asks for (1 or 8 bits, with its palette) over a buffer that it
 * hands back in bits (rows top-down, as libgdiplus keeps them); a DC remembers the bitmap selected into
 * it; BitBlt (SRCCOPY) copies the source DC's pixels into the destination's section, each to its
 * nearest palette colour. A transparent source pixel counts as the light grey (211,211,211) that
 * GetHbitmap lays under transparency on Windows.
 *
 * For WindriverInterface: CreateDC makes a printer DC that keeps the printer's name (the
 * dralefen-uapi.c stand-in reads it), and ExtEscape(QUERYESCSUPPORT) names escape 9001, the printer
 * driver's API, as supported. */
#include <dlfcn.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#pragma pack(push, 1)
typedef struct {
    uint32_t size;
    int32_t width, height;
    int16_t planes, bitCount;
    uint32_t compression, sizeImage;
    int32_t xPelsPerMeter, yPelsPerMeter;
    uint32_t clrUsed, clrImportant;
    uint32_t cols[256];     /* RGBQUAD: blue, green, red, reserved */
} BITMAPINFO;
#pragma pack(pop)

typedef struct Section {
    void *bitmap;           /* the libgdiplus bitmap, which is the HBITMAP */
    uint8_t *bits;
    int width, height, stride, bpp;
    uint32_t ncols, cols[256];
    struct Section *next;
} Section;

#include "gdi_dc.h"   /* dralefen-uapi.c reads device */

static Section *sections;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static DC screen;

static void *gdip(const char *name)
{
    static void *lib;
    if (!lib)
        lib = dlopen("libgdiplus.so.0", RTLD_NOW);
    if (!lib)
        lib = dlopen("libgdiplus.so", RTLD_NOW);
    return lib ? dlsym(lib, name) : NULL;
}

static Section *find(void *bitmap, int unlink)
{
    pthread_mutex_lock(&lock);
    Section **p = &sections;
    while (*p && (*p)->bitmap != bitmap)
        p = &(*p)->next;
    Section *s = *p;
    if (s && unlink)
        *p = s->next;
    pthread_mutex_unlock(&lock);
    return s;
}

void *CreateDIBSection(void *hdc, const BITMAPINFO *bmi, unsigned usage, void **bits, void *section, unsigned offset)
{
    int (*create)(int, int, int, int, void *, void **) = gdip("GdipCreateBitmapFromScan0");
    int (*setPalette)(void *, const void *) = gdip("GdipSetImagePalette");
    int bpp = bmi->bitCount;
    *bits = NULL;
    if (!create || !setPalette || (bpp != 1 && bpp != 8) || bmi->width <= 0 || bmi->height == 0)
        return NULL;
    Section *s = calloc(1, sizeof *s);
    s->width = bmi->width;
    s->height = abs(bmi->height);
    s->bpp = bpp;
    s->stride = (s->width * bpp + 31) / 32 * 4;
    s->bits = calloc(s->height, s->stride);
    s->ncols = bmi->clrUsed && bmi->clrUsed <= (1u << bpp) ? bmi->clrUsed : 1u << bpp;
    memcpy(s->cols, bmi->cols, s->ncols * 4);
    if (create(s->width, s->height, s->stride, bpp == 1 ? 0x30101 : 0x30803, s->bits, &s->bitmap) != 0) {
        free(s->bits);
        free(s);
        return NULL;
    }
    struct { uint32_t flags, count, entries[256]; } palette = { 0, s->ncols };
    for (uint32_t i = 0; i < s->ncols; i++)
        palette.entries[i] = 0xFF000000u | (s->cols[i] & 0xFFFFFFu);
    setPalette(s->bitmap, &palette);
    pthread_mutex_lock(&lock);
    s->next = sections;
    sections = s;
    pthread_mutex_unlock(&lock);
    *bits = s->bits;
    return s->bitmap;
}

void *GetDC(void *hwnd) { return &screen; }
int ReleaseDC(void *hwnd, void *hdc) { return 1; }

void *CreateCompatibleDC(void *hdc) { return calloc(1, sizeof(DC)); }

void *CreateDC(const char *driver, const char *device, const char *output, const void *initData)
{
    DC *dc = calloc(1, sizeof(DC));
    if (device)
        strncpy(dc->device, device, sizeof dc->device - 1);
    return dc;
}

int ExtEscape(void *hdc, int escape, int inSize, const int *in, int outSize, void *out)
{
    return hdc && escape == 8 && inSize >= 4 && *in == 9001;   /* QUERYESCSUPPORT, ESC_IS_API_CAPABLE */
}

int DeleteDC(void *hdc)
{
    if (hdc != &screen)
        free(hdc);
    return 1;
}

void *SelectObject(void *hdc, void *object)
{
    DC *dc = hdc;
    void *previous = dc->bitmap;
    dc->bitmap = object;
    return previous;
}

int DeleteObject(void *object)
{
    int (*dispose)(void *) = gdip("GdipDisposeImage");
    Section *s = find(object, 1);
    if (dispose)
        dispose(object);
    if (s) {
        free(s->bits);
        free(s);
    }
    return 1;
}

typedef struct { int x, y, width, height; } Rect;
typedef struct { unsigned width, height; int stride, format; uint8_t *scan0; uintptr_t reserved; } BitmapData;

int BitBlt(void *hdcDst, int xDst, int yDst, int w, int h, void *hdcSrc, int xSrc, int ySrc, int rop)
{
    int (*lockBits)(void *, const Rect *, unsigned, int, BitmapData *) = gdip("GdipBitmapLockBits");
    int (*unlockBits)(void *, BitmapData *) = gdip("GdipBitmapUnlockBits");
    int (*getWidth)(void *, unsigned *) = gdip("GdipGetImageWidth");
    int (*getHeight)(void *, unsigned *) = gdip("GdipGetImageHeight");
    DC *src = hdcSrc, *dst = hdcDst;
    Section *s = dst ? find(dst->bitmap, 0) : NULL;
    unsigned sw, sh;
    if (!s || !src || !src->bitmap || rop != 0x00CC0020 || !lockBits
        || getWidth(src->bitmap, &sw) != 0 || getHeight(src->bitmap, &sh) != 0)
        return 0;
    /* the part of the blit that lies inside both bitmaps */
    if (xSrc < 0) { xDst -= xSrc; w += xSrc; xSrc = 0; }
    if (ySrc < 0) { yDst -= ySrc; h += ySrc; ySrc = 0; }
    if (xDst < 0) { xSrc -= xDst; w += xDst; xDst = 0; }
    if (yDst < 0) { ySrc -= yDst; h += yDst; yDst = 0; }
    if (w > (int)sw - xSrc) w = sw - xSrc;
    if (h > (int)sh - ySrc) h = sh - ySrc;
    if (w > s->width - xDst) w = s->width - xDst;
    if (h > s->height - yDst) h = s->height - yDst;
    if (w <= 0 || h <= 0)
        return 1;
    /* 32bpp ARGB (bytes blue, green, red, alpha): GetPixel of a 24-bit bitmap hides its alpha */
    Rect r = { xSrc, ySrc, w, h };
    BitmapData data;
    if (lockBits(src->bitmap, &r, 1, 0x26200A, &data) != 0)
        return 0;
    for (int y = 0; y < h; y++) {
        uint8_t *row = s->bits + (size_t)(yDst + y) * s->stride;
        for (int x = 0; x < w; x++) {
            const uint8_t *px = data.scan0 + (size_t)y * data.stride + 4 * x;
            int a = px[3], rgb[3];
            for (int c = 0; c < 3; c++)     /* red, green, blue over the light grey background */
                rgb[c] = (px[2 - c] * a + 211 * (255 - a)) / 255;
            uint32_t best = 0;
            long bestDistance = -1;
            for (uint32_t i = 0; i < s->ncols; i++) {
                long d = 0;
                for (int c = 0; c < 3; c++) {
                    long e = (long)((s->cols[i] >> (16 - 8 * c)) & 0xFF) - rgb[c];
                    d += e * e;
                }
                if (bestDistance < 0 || d < bestDistance) {
                    bestDistance = d;
                    best = i;
                }
            }
            int dx = xDst + x;
            if (s->bpp == 8)
                row[dx] = (uint8_t)best;
            else if (best)
                row[dx / 8] |= 0x80 >> (dx % 8);
            else
                row[dx / 8] &= ~(0x80 >> (dx % 8));
        }
    }
    unlockBits(src->bitmap, &data);
    return 1;
}
