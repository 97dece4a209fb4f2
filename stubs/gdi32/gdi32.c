/*
 * Stand-in for Windows' gdi32.dll under Mono, for ZedGraph only: the seven
 * functions ZedGraph.ReversibleFrame calls through [DllImport("gdi32.dll")]
 * to draw the rubber-band frame while a zoom box is dragged. Mono maps
 * gdi32.dll to libgdiplus, which has none of them. Built by
 * src/RalneLio.csproj with gcc as libgdi32.so; ZedGraph.dll.config in the
 * output sends ZedGraph's gdi32.dll to it.
 *
 * It stands in for a renderer and draws nothing: the frame is not shown
 * while dragging, and the zoom takes place when the button is released.
 * Handles are plain tokens; device contexts are never touched.
 */

static int stock_objects[20];	/* one token per GetStockObject index */
static int pen_token;		/* token for every CreatePen */
static int rop2 = 13;		/* R2_COPYPEN, the default draw mode */
static int bk_color = 0xFFFFFF;	/* white, the default background */

void *CreatePen(int style, int width, int color)
{
	(void)style; (void)width; (void)color;
	return &pen_token;
}

int DeleteObject(void *obj)
{
	return obj != 0;
}

void *GetStockObject(int index)
{
	if (index < 0 || index >= (int)(sizeof stock_objects / sizeof stock_objects[0]))
		return 0;
	return &stock_objects[index];
}

int Rectangle(void *dc, int left, int top, int right, int bottom)
{
	(void)left; (void)top; (void)right; (void)bottom;
	return dc != 0;
}

/* returns the object selected before, as Windows does */
void *SelectObject(void *dc, void *obj)
{
	static void *selected = &stock_objects[7];	/* BLACK_PEN */
	void *previous = selected;

	if (dc == 0 || obj == 0)
		return 0;
	selected = obj;
	return previous;
}

int SetBkColor(void *dc, int color)
{
	int previous = bk_color;

	(void)dc;
	bk_color = color;
	return previous;
}

int SetROP2(void *dc, int mode)
{
	int previous = rop2;

	(void)dc;
	rop2 = mode;
	return previous;
}
