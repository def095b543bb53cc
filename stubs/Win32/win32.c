/* Stand-in for the few Windows functions (kernel32, gdi32, user32) that the program declares with DllImport
 * and that its jobs reach; Windows is not here. gcc builds it into libwin32.so beside main.exe
 * (src/main.csproj) and src/App.config maps the DLL names to it with Mono's dllmap.
 * - kernel32 QueryPerformanceFrequency/Counter: CLOCK_MONOTONIC in nanoseconds (frequency 1e9).
 * - gdi32 regions are libgdiplus regions, since Mono's Region.FromHrgn clones such a handle; a rounded
 *   region is a plain rectangle. DeleteObject takes such a region: the only objects a job hands it.
 * - user32 window calls do nothing and answer 0/false, as Windows does when there is nothing to do. */
#include <stdint.h>
#include <time.h>

typedef struct { float X, Y, Width, Height; } GpRectF;
typedef void GpRegion;
extern int GdipCreateRegionRect(const GpRectF *rect, GpRegion **region);
extern int GdipCombineRegionRegion(GpRegion *region, GpRegion *region2, int combineMode);
extern int GdipDeleteRegion(GpRegion *region);

/* kernel32 */
int QueryPerformanceFrequency(uint64_t *value)
{
	*value = 1000000000u;
	return 1;
}

int QueryPerformanceCounter(uint64_t *value)
{
	struct timespec now;
	clock_gettime(CLOCK_MONOTONIC, &now);
	*value = (uint64_t)now.tv_sec * 1000000000u + (uint64_t)now.tv_nsec;
	return 1;
}

/* gdi32 */
void *CreateRectRgn(int left, int top, int right, int bottom)
{
	GpRectF rect = { left, top, right - left, bottom - top };
	GpRegion *region = 0;
	if (GdipCreateRegionRect(&rect, &region) != 0)
		return 0;
	return region;
}

void *CreateRoundRectRgn(int left, int top, int right, int bottom, int widthEllipse, int heightEllipse)
{
	return CreateRectRgn(left, top, right, bottom);
}

/* Windows' RGN_AND 1, RGN_OR 2, RGN_XOR 3, RGN_DIFF 4 are GDI+'s Intersect, Union, Xor, Exclude; RGN_COPY 5 is
 * Replace (0). Answers COMPLEXREGION (3), or ERROR (0). */
int CombineRgn(void *destination, void *source1, void *source2, int mode)
{
	if (GdipCombineRegionRegion(destination, source1, 0) != 0)
		return 0;
	if (mode != 5 && GdipCombineRegionRegion(destination, source2, mode) != 0)
		return 0;
	return 3;
}

int DeleteObject(void *handle)
{
	return handle != 0 && GdipDeleteRegion(handle) == 0;
}

/* user32 */
intptr_t SendMessage(void *window, int message, intptr_t wParam, intptr_t lParam)
{
	return 0;
}

int ShowWindow(void *window, int command)
{
	return 0;
}

int ReleaseCapture(void)
{
	return 0;
}

int GetScrollInfo(void *window, int bar, void *info)
{
	return 0;
}

int SetScrollPos(void *window, int bar, int position, int redraw)
{
	return 0;
}
