/*
 * Stand-in for coredll.dll, the Windows CE core library, for the Express programs under Mono.
 * One function for each one the code P/Invokes (RalleNix.dll). Mono passes strings as UTF-8.
 *  - SystemParametersInfo: platform type "PocketPC" and an OEM name (this machine's uname).
 *  - GetDeviceUniqueID: a stable 20-byte id from /etc/machine-id (or the host name) and the
 *    application data.
 *  - CeRunAppAtTime: records the run asked for in runat.txt of the device folder (WM_DEVICE_DIR,
 *    else "device" next to this library, as the managed stand-ins use); a null time removes the
 *    application's runs.
 *  - GDI: Mono's Graphics.GetHdc gives libgdiplus' GpGraphics and Font.ToHfont its GpFont, so
 *    DrawText, RoundRect and GradientFill work through libgdiplus' flat API. A memory DC
 *    (CreateCompatibleDC) holds a 1x1 bitmap to measure on; DrawText with DT_CALCRECT returns
 *    the height of the wrapped text.
 *  - The rest answer as a device with nothing to report: no power notification queue, no
 *    capture, SendMessage 0.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <libgen.h>
#include <sys/stat.h>
#include <sys/sysinfo.h>
#include <sys/utsname.h>

typedef struct { int left, top, right, bottom; } RECT;
typedef struct { float x, y, w, h; } RectF;
typedef struct { int x, y; unsigned short r, g, b, a; } TRIVERTEX;
typedef struct { unsigned ul, lr; } GRADIENT_RECT;

/* pens and brushes (CreatePen, CreateSolidBrush) */
struct obj { struct obj *next; int pen; uint32_t argb; int width; };
/* what is selected into a DC; a memory DC also owns a bitmap and its graphics */
struct dc { struct dc *next; void *hdc, *font, *pen, *brush, *bmp, *g; struct obj p, b; };
static struct obj *objs;
static struct dc *dcs, screen; /* the memory DCs, and the device DC last used */

static void *gdip(const char *name)
{
	static void *lib;
	if (!lib && !(lib = dlopen("libgdiplus.so", RTLD_NOW)))
		lib = dlopen("libgdiplus.so.0", RTLD_NOW);
	return lib ? dlsym(lib, name) : NULL;
}
#define GDIP(name, ...) ((int (*)())gdip(#name))(__VA_ARGS__)
/* the calls with float arguments need their prototypes */
#define GDIP_ARC(...) ((int (*)(void *, int, int, int, int, float, float))gdip("GdipAddPathArcI"))(__VA_ARGS__)
#define GDIP_PEN(...) ((int (*)(uint32_t, float, int, void **))gdip("GdipCreatePen1"))(__VA_ARGS__)

static uint32_t argb(uint32_t colorref)
{
	return 0xff000000u | (colorref & 0xff) << 16 | (colorref & 0xff00) | (colorref >> 16 & 0xff);
}

static struct obj *find_obj(void *h)
{
	struct obj *o;
	for (o = objs; o && o != h; o = o->next);
	return o;
}

/* a DC as it is made: a black pen and a white brush */
static void init_dc(struct dc *d, void *hdc)
{
	memset(d, 0, sizeof *d);
	d->hdc = d->g = hdc;
	d->p.argb = 0xff000000u;
	d->p.width = 1;
	d->b.argb = 0xffffffffu;
}

/* A memory DC, else the device DC (a GpGraphics), which starts afresh when another is used. */
static struct dc *find_dc(void *hdc)
{
	struct dc *d;
	for (d = dcs; d && d->hdc != hdc; d = d->next);
	if (!d && screen.hdc != hdc)
		init_dc(&screen, hdc);
	return d ? d : &screen;
}

/* libgdiplus refuses to draw while GetHdc holds the graphics: release it around the drawing. */
static int unbusy(void *g) { return GDIP(GdipReleaseDC, g, g) == 0; }
static void rebusy(void *g, int was) { void *h; if (was) GDIP(GdipGetDC, g, &h); }

/* UTF-8 to UTF-16, at most n units (n < 0: to the end); returns the units written. */
static int utf16(const char *s, int n, unsigned short *out)
{
	int len = 0;
	const unsigned char *p = (const unsigned char *)s;
	while (*p && (n < 0 || len < n)) {
		uint32_t c = *p++;
		int more = c >= 0xf0 ? 3 : c >= 0xe0 ? 2 : c >= 0xc0 ? 1 : 0;
		c &= more ? 0x3f >> more : 0xff;
		while (more-- && (*p & 0xc0) == 0x80)
			c = c << 6 | (*p++ & 0x3f);
		if (c >= 0x10000) {
			out[len++] = 0xd800 + ((c - 0x10000) >> 10);
			c = 0xdc00 + (c & 0x3ff);
		}
		out[len++] = (unsigned short)c;
	}
	return len;
}

int SystemParametersInfo(unsigned action, unsigned param, char *buf, int winini)
{
	struct utsname u;
	if (action == 257) /* SPI_GETPLATFORMTYPE */
		return snprintf(buf, param / 2, "PocketPC") > 0;
	if (action == 258 && uname(&u) == 0) /* SPI_GETOEMINFO */
		return snprintf(buf, param / 2, "%s %s", u.sysname, u.machine) > 0;
	return 0;
}

int GetDeviceUniqueID(unsigned char *appdata, int cbappdata, int version, unsigned char *out, uint32_t *cbout)
{
	char id[256] = "", *p;
	uint64_t h = 14695981039346656037ull; /* FNV-1a over the machine id and the app data */
	int i;
	FILE *f = fopen("/etc/machine-id", "r");
	if (!f || !fgets(id, sizeof id, f))
		gethostname(id, sizeof id);
	if (f)
		fclose(f);
	for (p = id; *p; p++)
		h = (h ^ (unsigned char)*p) * 1099511628211ull;
	for (i = 0; i < cbappdata; i++)
		h = (h ^ appdata[i]) * 1099511628211ull;
	for (i = 0; i < 20; i++) {
		h = (h ^ (unsigned)i) * 1099511628211ull;
		out[i] = (unsigned char)(h >> 56);
	}
	*cbout = 20;
	return 0;
}

/* path of a file in the device folder, which is created when missing */
static void device_file(char *path, size_t size, const char *name)
{
	Dl_info info;
	char lib[4096] = "./", dir[4096];
	const char *env = getenv("WM_DEVICE_DIR");
	if (dladdr((void *)device_file, &info) && info.dli_fname)
		snprintf(lib, sizeof lib, "%s", info.dli_fname);
	if (env && *env)
		snprintf(dir, sizeof dir, "%s", env);
	else
		snprintf(dir, sizeof dir, "%s/device", dirname(lib));
	mkdir(dir, 0777);
	snprintf(path, size, "%s/%s", dir, name);
}

int CeRunAppAtTime(const char *app, const unsigned short *st)
{
	char path[4096], tmp[4200], line[8192];
	size_t n = strlen(app);
	FILE *in, *out;
	device_file(path, sizeof path, "runat.txt");
	snprintf(tmp, sizeof tmp, "%s.new", path);
	if (!(out = fopen(tmp, "w")))
		return 0;
	fprintf(out, "# Runs scheduled by CeRunAppAtTime: local time<TAB>application\n");
	if ((in = fopen(path, "r"))) {
		while (fgets(line, sizeof line, in)) { /* keep the runs; a null time drops app's */
			char *tab = strchr(line, '\t');
			int apps = tab && strncmp(tab + 1, app, n) == 0 && tab[1 + n] == '\n';
			if (line[0] != '#' && tab && (st || !apps))
				fputs(line, out);
		}
		fclose(in);
	}
	if (st)
		fprintf(out, "%04u-%02u-%02u %02u:%02u:%02u\t%s\n", st[0], st[1], st[3], st[4], st[5], st[6], app);
	fclose(out);
	return rename(tmp, path) == 0;
}

int GetSystemMetrics(int index)
{
	return index == 2 ? 13 : 0; /* SM_CXVSCROLL: a QVGA device's scroll bar width */
}

int PowerPolicyNotify(int policy, unsigned data) { return 1; }
void SystemIdleTimerReset(void) {}

typedef struct { uint32_t len, load, total, avail, totalpage, availpage, totalvirt, availvirt; } MEMORYSTATUS;
void GlobalMemoryStatus(MEMORYSTATUS *m)
{
	struct sysinfo si;
	uint64_t cap = 0x7fffffff;
	sysinfo(&si);
	m->len = sizeof *m;
	m->total = (uint32_t)((uint64_t)si.totalram * si.mem_unit < cap ? (uint64_t)si.totalram * si.mem_unit : cap);
	m->avail = (uint32_t)((uint64_t)si.freeram * si.mem_unit < cap ? (uint64_t)si.freeram * si.mem_unit : cap);
	m->load = si.totalram ? (uint32_t)(100 - si.freeram * 100 / si.totalram) : 0;
	m->totalpage = m->availpage = 0;
	m->totalvirt = m->availvirt = (uint32_t)cap;
}

/* no power notifications on this machine: the queue is never created */
void *CreateMsgQueue(const char *name, void *options) { return NULL; }
int ReadMsgQueue(void *q, void *buf, unsigned size, unsigned *read, int timeout, unsigned *flags) { return 0; }
int CloseMsgQueue(void *q) { return 0; }
void *RequestPowerNotifications(void *q, unsigned flags) { return NULL; }
int StopPowerNotifications(void *h) { return 0; }
unsigned WaitForSingleObject(void *h, unsigned ms) { return 0xffffffffu; /* WAIT_FAILED */ }
int EventModify(void *h, unsigned flag) { return 0; }

int ShowWindow(void *hwnd, int show) { return 1; }
int SendMessage(void *hwnd, unsigned msg, uintptr_t wparam, intptr_t lparam) { return 0; }
void *GetCapture(void) { return NULL; }
void *GetWindow(void *hwnd, int cmd) { return NULL; }
int ReleaseDC(void *hwnd, void *hdc) { return 1; }

void *CreateCompatibleDC(void *hdc)
{
	struct dc *d = malloc(sizeof *d);
	init_dc(d, d);
	d->g = NULL;
	d->next = dcs;
	dcs = d;
	if (GDIP(GdipCreateBitmapFromScan0, 1, 1, 0, 0x26200A /* 32bpp ARGB */, NULL, &d->bmp) == 0)
		GDIP(GdipGetImageGraphicsContext, d->bmp, &d->g);
	return d;
}

int DeleteDC(void *hdc)
{
	struct dc **p, *d;
	for (p = &dcs; *p && (*p)->hdc != hdc; p = &(*p)->next);
	if (!(d = *p))
		return 0;
	*p = d->next;
	if (d->g)
		GDIP(GdipDeleteGraphics, d->g);
	if (d->bmp)
		GDIP(GdipDisposeImage, d->bmp);
	free(d);
	return 1;
}

static void *new_obj(int pen, int width, uint32_t colorref)
{
	struct obj *o = calloc(1, sizeof *o);
	o->pen = pen;
	o->width = width < 1 ? 1 : width;
	o->argb = argb(colorref);
	o->next = objs;
	return objs = o;
}
void *CreatePen(int style, int width, uint32_t colorref) { return new_obj(1, width, colorref); }
void *CreateSolidBrush(uint32_t colorref) { return new_obj(0, 1, colorref); }

int DeleteObject(void *h)
{
	struct obj **p, *o;
	for (p = &objs; *p && *p != h; p = &(*p)->next);
	if (!(o = *p))
		return 0;
	*p = o->next;
	free(o);
	return 1;
}

/* Pens and brushes are copied into the DC; anything else is taken for a font (a GpFont). */
void *SelectObject(void *hdc, void *h)
{
	struct dc *d = find_dc(hdc);
	struct obj *o = find_obj(h);
	void *old;
	if (!h)
		return NULL;
	if (o && o->pen) { old = d->pen; d->pen = h; d->p = *o; }
	else if (o) { old = d->brush; d->brush = h; d->b = *o; }
	else { old = d->font; d->font = h; }
	return old;
}

int RoundRect(void *hdc, int l, int t, int r, int b, int w, int h)
{
	struct dc *d = find_dc(hdc);
	void *path = NULL, *brush = NULL, *pen = NULL;
	int ok, was = unbusy(d->g);
	GDIP(GdipCreatePath, 0, &path);
	GDIP_ARC(path, l, t, w, h, 180.0f, 90.0f);
	GDIP_ARC(path, r - w - 1, t, w, h, 270.0f, 90.0f);
	GDIP_ARC(path, r - w - 1, b - h - 1, w, h, 0.0f, 90.0f);
	GDIP_ARC(path, l, b - h - 1, w, h, 90.0f, 90.0f);
	GDIP(GdipClosePathFigure, path);
	GDIP(GdipCreateSolidFill, d->b.argb, &brush);
	GDIP_PEN(d->p.argb, (float)d->p.width, 2 /* UnitPixel */, &pen);
	ok = GDIP(GdipFillPath, d->g, brush, path) == 0 && GDIP(GdipDrawPath, d->g, pen, path) == 0;
	GDIP(GdipDeletePen, pen);
	GDIP(GdipDeleteBrush, brush);
	GDIP(GdipDeletePath, path);
	rebusy(d->g, was);
	return ok;
}

/* GRADIENT_FILL_RECT_H (0) or _V (1) over each rectangle of the mesh */
int GradientFill(void *hdc, TRIVERTEX *v, unsigned nv, GRADIENT_RECT *mesh, unsigned nmesh, unsigned mode)
{
	int ok = 1, was = unbusy(hdc);
	unsigned i;
	for (i = 0; i < nmesh; i++) {
		TRIVERTEX *a = &v[mesh[i].ul], *z = &v[mesh[i].lr];
		int p1[2] = { a->x, a->y }, p2[2] = { mode ? a->x : z->x, mode ? z->y : a->y };
		uint32_t c1 = 0xff000000u | (a->r >> 8) << 16 | (a->g >> 8) << 8 | a->b >> 8;
		uint32_t c2 = 0xff000000u | (z->r >> 8) << 16 | (z->g >> 8) << 8 | z->b >> 8;
		void *brush = NULL;
		ok &= GDIP(GdipCreateLineBrushI, p1, p2, c1, c2, 3 /* WrapModeTileFlipXY */, &brush) == 0
			&& GDIP(GdipFillRectangleI, hdc, brush, a->x, a->y, z->x - a->x, z->y - a->y) == 0;
		GDIP(GdipDeleteBrush, brush);
	}
	rebusy(hdc, was);
	return ok;
}

#define DT_CENTER 0x1
#define DT_RIGHT 0x2
#define DT_VCENTER 0x4
#define DT_BOTTOM 0x8
#define DT_WORDBREAK 0x10
#define DT_CALCRECT 0x400

int DrawText(void *hdc, const char *text, int count, RECT *rc, unsigned format)
{
	struct dc *d = find_dc(hdc);
	unsigned short *w = malloc((strlen(text) + 1) * sizeof *w);
	int len = utf16(text, count, w), was, height = 0;
	void *fmt = NULL, *brush = NULL;
	RectF layout = { (float)rc->left, (float)rc->top, (float)(rc->right - rc->left), (float)(rc->bottom - rc->top) }, box;
	GDIP(GdipCreateStringFormat, (format & DT_WORDBREAK) ? 0 : 0x1000 /* NoWrap */, 0, &fmt);
	GDIP(GdipSetStringFormatAlign, fmt, (format & DT_CENTER) ? 1 : (format & DT_RIGHT) ? 2 : 0);
	GDIP(GdipSetStringFormatLineAlign, fmt, (format & DT_VCENTER) ? 1 : (format & DT_BOTTOM) ? 2 : 0);
	was = unbusy(d->g);
	if (format & DT_CALCRECT) {
		layout.h = 0; /* no height limit: measure all the lines */
		if (!(format & DT_WORDBREAK))
			layout.w = 0;
		if (GDIP(GdipMeasureString, d->g, w, len, d->font, &layout, fmt, &box, NULL, NULL) == 0) {
			rc->right = rc->left + (int)(box.w + 0.999f);
			rc->bottom = rc->top + (height = (int)(box.h + 0.999f));
		}
	} else if (GDIP(GdipCreateSolidFill, 0xff000000u, &brush) == 0) {
		if (GDIP(GdipDrawString, d->g, w, len, d->font, &layout, fmt, brush) == 0)
			height = rc->bottom - rc->top;
		GDIP(GdipDeleteBrush, brush);
	}
	rebusy(d->g, was);
	GDIP(GdipDeleteStringFormat, fmt);
	free(w);
	return height;
}
