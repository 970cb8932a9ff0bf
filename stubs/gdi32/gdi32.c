/*
 * Stand-in for Windows GDI (gdi32.dll) in the nine calls 001_FUtilities' FontUtilities makes:
 * SelectObject, DeleteObject, GetTextMetrics, GetOutlineTextMetrics, GetGlyphOutlineW,
 * GetTextExtentPoint32, GetCharWidthFloat, GetCharWidth32 and GetCharABCWidthsFloat.
 * Under Mono, Graphics.GetHdc hands out libgdiplus' GpGraphics and Font.ToHfont its GpFont.
 * SelectObject keeps that font for the calling thread; the answers are computed from it through
 * libgdiplus: metrics from its size and its family's design units, widths by measuring, and
 * outlines (GGO_NATIVE) from the character's path, in pixels at 96 dpi with y up from the
 * baseline as GDI gives them. Structures are filled in the ANSI layouts FontUtilities reads.
 */
#include <math.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t WCHAR;
typedef struct { float x, y, w, h; } RectF;
typedef struct { int32_t tmHeight, tmAscent, tmDescent, tmInternalLeading, tmExternalLeading,
	tmAveCharWidth, tmMaxCharWidth, tmWeight, tmOverhang, tmDigitizedAspectX, tmDigitizedAspectY;
	char tmFirstChar, tmLastChar, tmDefaultChar, tmBreakChar;
	uint8_t tmItalic, tmUnderlined, tmStruckOut, tmPitchAndFamily, tmCharSet; } TEXTMETRICA;
/* OUTLINETEXTMETRICA up to otmDescent, the last field GetFontDetail reads. */
typedef struct { uint32_t otmSize; TEXTMETRICA otmTextMetrics; uint8_t otmFiller, otmPanoseNumber[10];
	uint32_t otmfsSelection, otmfsType; int32_t otmsCharSlopeRise, otmsCharSlopeRun, otmItalicAngle;
	uint32_t otmEMSquare; int32_t otmAscent, otmDescent; } OUTLINETEXTMETRICA;
typedef struct { uint32_t gmBlackBoxX, gmBlackBoxY; int32_t x, y; int16_t gmCellIncX, gmCellIncY; } GLYPHMETRICS;
typedef struct { int32_t eM11, eM12, eM21, eM22; } MAT2;
typedef struct { float abcfA, abcfB, abcfC; } ABCFLOAT;

int GdipGetFamily(void *font, void **family);
int GdipDeleteFontFamily(void *family);
int GdipGetFontStyle(void *font, int *style);
int GdipGetFontHeightGivenDPI(void *font, float dpi, float *height);
int GdipGetEmHeight(void *family, int style, uint16_t *v);
int GdipGetCellAscent(void *family, int style, uint16_t *v);
int GdipGetCellDescent(void *family, int style, uint16_t *v);
int GdipGetLineSpacing(void *family, int style, uint16_t *v);
int GdipMeasureString(void *graphics, const WCHAR *s, int n, void *font, const RectF *layout,
	void *format, RectF *box, int *fitted, int *lines);
int GdipCreatePath(int fillMode, void **path);
int GdipDeletePath(void *path);
int GdipAddPathString(void *path, const WCHAR *s, int n, void *family, int style, float emSize,
	const RectF *layout, void *format);
int GdipGetPointCount(void *path, int *n);
int GdipGetPathPoints(void *path, float *points, int n);
int GdipGetPathTypes(void *path, uint8_t *types, int n);
int GdipGetPathWorldBounds(void *path, RectF *bounds, void *matrix, void *pen);

#define GDI_ERROR 0xFFFFFFFFu

static __thread void *selected;

/* The selected font's family and style, em size, ascent and descent in pixels. */
typedef struct { void *family; int style; uint16_t units; float em, ascent, descent; } Face;

static int face(Face *f)
{
	uint16_t asc, desc, line;
	float height;
	if (!selected) return 0;
	GdipGetFamily(selected, &f->family);
	GdipGetFontStyle(selected, &f->style);
	GdipGetEmHeight(f->family, f->style, &f->units);
	GdipGetCellAscent(f->family, f->style, &asc);
	GdipGetCellDescent(f->family, f->style, &desc);
	GdipGetLineSpacing(f->family, f->style, &line);
	GdipGetFontHeightGivenDPI(selected, 96, &height);
	f->em = height * f->units / line;
	f->ascent = f->em * asc / f->units;
	f->descent = f->em * desc / f->units;
	return 1;
}

static float advance(void *hdc, const WCHAR *s, int n)
{
	RectF layout = { 0, 0, 0, 0 }, box;
	GdipMeasureString(hdc, s, n, selected, &layout, NULL, &box, NULL, NULL);
	return box.w;
}

/* The character's outline path laid with its origin at (0, 0) and the baseline at y = ascent. */
static void *glyph(Face *f, WCHAR c)
{
	void *path;
	RectF layout = { 0, 0, 0, 0 };
	GdipCreatePath(0, &path);
	GdipAddPathString(path, &c, 1, f->family, f->style, f->em, &layout, NULL);
	return path;
}

void *SelectObject(void *hdc, void *obj)
{
	void *old = selected;
	selected = obj;
	return old;
}

/* The GpFont belongs to its System.Drawing.Font, which frees it. */
int DeleteObject(void *obj)
{
	return 1;
}

int GetTextMetrics(void *hdc, TEXTMETRICA *tm)
{
	Face f;
	WCHAR x = 'x';
	memset(tm, 0, sizeof *tm);
	if (!face(&f)) return 0;
	tm->tmAscent = lroundf(f.ascent);
	tm->tmDescent = lroundf(f.descent);
	tm->tmHeight = tm->tmAscent + tm->tmDescent;
	tm->tmAveCharWidth = lroundf(advance(hdc, &x, 1));
	GdipDeleteFontFamily(f.family);
	return 1;
}

uint32_t GetOutlineTextMetrics(void *hdc, uint32_t cb, OUTLINETEXTMETRICA *otm)
{
	Face f;
	if (!selected) return 0;
	if (!otm) return sizeof *otm;
	memset(otm, 0, sizeof *otm);
	otm->otmSize = sizeof *otm;
	GetTextMetrics(hdc, &otm->otmTextMetrics);
	face(&f);
	otm->otmEMSquare = f.units;
	otm->otmAscent = lroundf(f.ascent);
	otm->otmDescent = -lroundf(f.descent);
	GdipDeleteFontFamily(f.family);
	return sizeof *otm;
}

int GetTextExtentPoint32(void *hdc, const char *s, int n, int32_t size[2])
{
	WCHAR w[n > 0 ? n : 1];
	int k = 0;
	TEXTMETRICA tm;
	/* Mono hands the string over in UTF-8. */
	for (const uint8_t *p = (const uint8_t *)s; k < n && *p; k++) {
		uint32_t c = *p++;
		if (c >= 0xE0) { c = (c & 15) << 12 | (p[0] & 63) << 6 | (p[1] & 63); p += 2; }
		else if (c >= 0xC0) c = (c & 31) << 6 | (*p++ & 63);
		w[k] = c;
	}
	if (!GetTextMetrics(hdc, &tm)) return 0;
	size[0] = lroundf(advance(hdc, w, k));
	size[1] = tm.tmHeight;
	return 1;
}

int GetCharWidthFloat(void *hdc, uint32_t first, uint32_t last, float *widths)
{
	if (!selected) return 0;
	for (uint32_t c = first; c <= last; c++) {
		WCHAR w = c;
		widths[c - first] = advance(hdc, &w, 1);
	}
	return 1;
}

int GetCharWidth32(void *hdc, uint32_t first, uint32_t last, int32_t *widths)
{
	if (!selected) return 0;
	for (uint32_t c = first; c <= last; c++) {
		WCHAR w = c;
		widths[c - first] = lroundf(advance(hdc, &w, 1));
	}
	return 1;
}

/* A is the left side bearing, B the outline's width, C the rest of the advance. */
int GetCharABCWidthsFloat(void *hdc, uint32_t first, uint32_t last, ABCFLOAT *abc)
{
	Face f;
	if (!face(&f)) return 0;
	for (uint32_t c = first; c <= last; c++) {
		void *path = glyph(&f, c);
		RectF r;
		float a = advance(hdc, &(WCHAR){ c }, 1);
		GdipGetPathWorldBounds(path, &r, NULL, NULL);
		abc[c - first] = (ABCFLOAT){ r.x, r.w, a - r.x - r.w };
		GdipDeletePath(path);
	}
	GdipDeleteFontFamily(f.family);
	return 1;
}

static uint8_t *put(uint8_t *o, int32_t v)
{
	memcpy(o, &v, 4);
	return o + 4;
}

/* A point of the path, y turned up from the baseline, through the matrix into 16.16 FIXED. */
static uint8_t *point(uint8_t *o, const MAT2 *m, double x, double y, float ascent)
{
	y = ascent - y;
	o = put(o, lround((m->eM11 * x + m->eM21 * y)));
	return put(o, lround((m->eM12 * x + m->eM22 * y)));
}

/*
 * GGO_NATIVE: per contour a TTPOLYGONHEADER (cb, TT_POLYGON_TYPE, pfxStart), then TTPOLYCURVE
 * records (wType, cpfx, points): TT_PRIM_LINE for lines, TT_PRIM_QSPLINE for the path's cubic
 * Beziers, each turned back into the quadratic it was raised from. A spline that starts at the
 * midpoint of its control and the previous one joins the previous record, as TrueType's
 * implied on-curve points do.
 */
uint32_t GetGlyphOutlineW(void *hdc, uint32_t c, uint32_t format, GLYPHMETRICS *gm,
	uint32_t cb, uint8_t *buffer, const MAT2 *m)
{
	Face f;
	void *path;
	int n;
	uint8_t *out, *o, *header = NULL, *curve = NULL;
	double qx = 0, qy = 0;
	uint32_t size;
	memset(gm, 0, sizeof *gm);
	if (!face(&f)) return GDI_ERROR;
	gm->gmCellIncX = lroundf(advance(hdc, &(WCHAR){ c }, 1));
	path = glyph(&f, c);
	GdipGetPointCount(path, &n);
	float p[2 * n + 2];
	uint8_t t[n + 1];
	GdipGetPathPoints(path, p, n);
	GdipGetPathTypes(path, t, n);
	o = out = malloc(16 * n + 16);
	for (int i = 0; i < n; i++) {
		int type = t[i] & 7;
		if (type == 0) {
			if (header) put(header, o - header);
			header = o;
			o = point(put(put(o, 0), 24), m, p[2 * i], p[2 * i + 1], f.ascent);
			curve = NULL;
		} else if (type == 1) {
			o = point(put(o, 1 | 1 << 16), m, p[2 * i], p[2 * i + 1], f.ascent);
			curve = NULL;
		} else {
			double x0 = p[2 * i - 2], y0 = p[2 * i - 1], x3 = p[2 * i + 4], y3 = p[2 * i + 5];
			double x = (3 * (p[2 * i] + p[2 * i + 2]) - x0 - x3) / 4;
			double y = (3 * (p[2 * i + 1] + p[2 * i + 3]) - y0 - y3) / 4;
			if (curve && fabs(x0 - (qx + x) / 2) < 0.01 && fabs(y0 - (qy + y) / 2) < 0.01) {
				o -= 8;
				((uint16_t *)curve)[1]++;
			} else {
				curve = o;
				o = put(o, 2 | 2 << 16);
			}
			o = point(point(o, m, x, y, f.ascent), m, x3, y3, f.ascent);
			qx = x;
			qy = y;
			i += 2;
		}
	}
	if (header) put(header, o - header);
	size = o - out;
	if (cb) memcpy(buffer, out, cb < size ? cb : size);
	free(out);
	GdipDeletePath(path);
	GdipDeleteFontFamily(f.family);
	return size;
}
