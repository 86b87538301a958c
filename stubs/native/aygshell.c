/*
 * Stand-in for aygshell.dll, the Windows Mobile shell library, for the Express programs under
 * Mono: one function for each one the code P/Invokes (RalleNix.dll). The input panel flags and
 * the IME mode are kept and given back; there are no other applications to close and no Today
 * screen plug-ins to tell.
 */
#include <stdint.h>

typedef struct { int left, top, right, bottom; } RECT;
typedef struct { uint32_t cbSize, fdwFlags; RECT rcVisibleDesktop, rcSipRect; uint32_t dwImDataSize; void *pvImData; } SIPINFO;

static uint32_t sip_flags;
static int ime_mode;

int SHSipInfo(unsigned action, unsigned param, SIPINFO *si, unsigned winini)
{
	if (action == 225) /* SPI_GETSIPINFO */
		si->fdwFlags = sip_flags;
	else if (action == 224) /* SPI_SETSIPINFO */
		sip_flags = si->fdwFlags;
	else
		return 0;
	return 1;
}

int SHCloseApps(int memsought) { return 0; }
unsigned SHOnPluginDataChange(void *clsid) { return 0; }
int SHGetImeMode(void *hwnd, int *mode) { *mode = ime_mode; return 0; }
int SHSetImeMode(void *hwnd, int mode) { ime_mode = mode; return 0; }
