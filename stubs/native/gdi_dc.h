/* The DC of the GDI stand-in (Win32Gdi.c), which dralefen-uapi.c reads the printer name from. */
typedef struct { void *bitmap; char device[256]; } DC;
