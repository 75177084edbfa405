/*
 * Stand-in for Coredll.dll, the Windows CE system library, which no machine here has.
 * It holds only the seven functions that src/Zwischenablage.cs imports: a clipboard kept in
 * the process, with memory from the C heap. Mono loads it as libCoredll.so from the folder of
 * KooFind.exe; src/KooFind.csproj builds it with cc.
 */
#include <stdlib.h>

/* BOOL of the Windows API: a 4-byte int, as the C# bool return is marshalled. */
typedef int BOOL;

#define LMEM_ZEROINIT 0x40
#define FORMATE 16

static int offen = 0;
static int anzahl = 0;
static unsigned int format[FORMATE];
static void *daten[FORMATE];

BOOL OpenClipboard(void *hWndNewOwner)
{
    (void)hWndNewOwner;
    if (offen)
        return 0;
    offen = 1;
    return 1;
}

BOOL CloseClipboard(void)
{
    if (!offen)
        return 0;
    offen = 0;
    return 1;
}

/* Frees and forgets every handle kept: the clipboard owned them. */
BOOL EmptyClipboard(void)
{
    if (!offen)
        return 0;
    while (anzahl > 0)
    {
        anzahl--;
        free(daten[anzahl]);
    }
    return 1;
}

static int suche(unsigned int uFormat)
{
    int i;
    for (i = 0; i < anzahl; i++)
        if (format[i] == uFormat)
            return i;
    return -1;
}

BOOL IsClipboardFormatAvailable(unsigned int uFormat)
{
    return suche(uFormat) >= 0;
}

void *GetClipboardData(unsigned int uFormat)
{
    int i = suche(uFormat);
    if (!offen || i < 0)
        return NULL;
    return daten[i];
}

/* Keeps hMem for the format, replacing (and freeing) one kept before; returns it, or NULL. */
void *SetClipboardData(unsigned int uFormat, void *hMem)
{
    int i = suche(uFormat);
    if (!offen || hMem == NULL)
        return NULL;
    if (i < 0)
    {
        if (anzahl == FORMATE)
            return NULL;
        i = anzahl++;
        format[i] = uFormat;
    }
    else if (daten[i] != hMem)
        free(daten[i]);
    daten[i] = hMem;
    return hMem;
}

void *LocalAlloc(int uFlags, int uBytes)
{
    if (uBytes < 0)
        return NULL;
    if (uFlags & LMEM_ZEROINIT)
        return calloc(1, uBytes);
    return malloc(uBytes);
}
