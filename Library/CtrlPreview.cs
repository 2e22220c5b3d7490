/*
 * Pages are held as bitmaps in one list and hot spots in another. Every change to either list, or
 * to the title font, goes through Relayout, which sets AutoScrollMinSize to the widest page plus
 * margins by the summed page heights, then invalidates. OnPaint and OnMouseClick both place a page
 * with PageRect, which repeats that same vertical sum, so drawing and hit testing agree. Suspend
 * and Resume bracket a batch of changes: while the counter is above zero, nothing is laid out or
 * painted beyond the background.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Library
{
public delegate void EventPreviewHotSpot(object tag);

// Shows the page bitmaps of a Canvas one under the other (Canvas.ToPreview), each under a
// "Page n of m" title, and raises HotSpot with the tag of a clicked hot spot. PixelPerInch gives
// the resolution at which a page of the given width in inches fills the control's width.
public class CtrlPreview : ScrollableControl
	{
	/// <summary>
	/// Pixels of margin around and between pages.
	/// </summary>
	private const int gap = 12;
	/// <summary>
	/// Offset of the drop shadow below and to the right of each page.
	/// </summary>
	private const int shadow = 4;
	//
	private ArrayList pages;
	private ArrayList spots;
	/// <summary>
	/// Nesting count of open Suspend calls; Resume never takes it below zero.
	/// </summary>
	private int suspend;
	private Font title_font;
	//
	public bool DrawBorder;
	public bool DrawPaper;
	public bool DrawShadow;
	public bool UseVisualStyleBackColor;
	public event EventPreviewHotSpot HotSpot;

	private class Spot
		{
		public int page;
		public RectangleF zone;
		public object tag;
		public bool show;
		}

	public CtrlPreview()
		{
		pages = new ArrayList();
		spots = new ArrayList();
		suspend = 0;
		title_font = new Font("Tahoma", 8.25f);
		DrawBorder = true;
		DrawPaper = true;
		DrawShadow = true;
		UseVisualStyleBackColor = false;
		AutoScroll = true;
		BackColor = SystemColors.AppWorkspace;
		// Double buffering with all painting in WM_PAINT avoids flicker while scrolling.
		// ResizeRedraw repaints on width changes, since pages are centred on the client width.
		// Selectable lets the Focus call in the click handler take effect.
		SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
			ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
		}

	public Font TitleFont
		{
		get { return title_font; }
		set { title_font = value; Relayout(); }
		}

	public int Count
		{
		get { return pages.Count; }
		}

	public Bitmap this[int n]
		{
		get { return (Bitmap)pages[n]; }
		set { pages[n] = value; Relayout(); }
		}

	public void Reset()
		{
		pages.Clear();
		spots.Clear();
		Relayout();
		}

	public void Suspend()
		{
		suspend++;
		}

	public void Resume()
		{
		// Each Suspend needs its own Resume; the Relayout here returns at once while an outer
		// Suspend is still open.
		if (suspend > 0) suspend--;
		Relayout();
		}

	public int Add(Bitmap page)
		{
		pages.Add(page);
		Relayout();
		return pages.Count - 1;
		}

	// zone is a fraction of the page (0..1 on both axes); show outlines it.
	public void HotSpotAdd(int page, RectangleF zone, object tag, bool show)
		{
		Spot s = new Spot();
		s.page = page;
		s.zone = zone;
		s.tag = tag;
		s.show = show;
		spots.Add(s);
		Relayout();
		}

	public int PixelPerInch(decimal inches)
		{
		// Usable width once the margins, shadow and a vertical scroll bar are removed. For
		// example, with a 900-pixel client and a 17-pixel bar, room = 900 - 24 - 4 - 17 = 855; for
		// 8.5 inches, 855 / 8.5 = 100.58, truncated to 100.
		int room = ClientSize.Width - 2 * gap - shadow - SystemInformation.VerticalScrollBarWidth;
		if (inches <= 0 || room < 1) return 1;
		return Math.Max(1, (int)(room / inches));
		}

	private int TitleHeight
		{
		get { return title_font.Height + 4; }
		}

	// Page n's rectangle in scrolled-content coordinates
	private Rectangle PageRect(int n)
		{
		int y = gap;
		// Sums the title, bitmap and gap of every earlier page, the same sum Relayout makes. With
		// a title height of 17 and a first page 1100 high, page 1 starts at 12 + 17 + 1100 + 12 =
		// 1141, and its bitmap at 1158.
		for (int i = 0; i < n; i++) y += TitleHeight + ((Bitmap)pages[i]).Height + gap;
		Bitmap b = (Bitmap)pages[n];
		// Centred on the client width, but never closer to the left edge than gap when the page is
		// wider than the client.
		int x = Math.Max(gap, (ClientSize.Width - b.Width) / 2);
		return new Rectangle(x, y + TitleHeight, b.Width, b.Height);
		}

	private void Relayout()
		{
		if (suspend > 0) return;
		int w = 0, h = gap;
		for (int i = 0; i < pages.Count; i++)
			{
			Bitmap b = (Bitmap)pages[i];
			w = Math.Max(w, b.Width + 2 * gap + shadow);
			h += TitleHeight + b.Height + gap;
			}
		AutoScrollMinSize = new Size(w, h);
		Invalidate();
		}

	protected override void OnPaint(PaintEventArgs e)
		{
		base.OnPaint(e);
		if (suspend > 0) return;
		Graphics g = e.Graphics;
		// Shifts by the zero or negative scroll position, so everything below is drawn in content
		// coordinates.
		g.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
		for (int i = 0; i < pages.Count; i++)
			{
			Rectangle r = PageRect(i);
			string title = "Page " + (i + 1) + " of " + pages.Count;
			TextRenderer.DrawText(g, title, title_font,
				new Point(r.X, r.Y - TitleHeight + 2), ForeColor);
			if (DrawShadow)
				g.FillRectangle(Brushes.DimGray, r.X + shadow, r.Y + shadow, r.Width, r.Height);
			if (DrawPaper)
				g.FillRectangle(Brushes.White, r);
			g.DrawImage((Bitmap)pages[i], r.X, r.Y, r.Width, r.Height);
			if (DrawBorder)
				g.DrawRectangle(Pens.Black, r.X, r.Y, r.Width - 1, r.Height - 1);
			foreach (Spot s in spots)
				{
				// Spots are matched against each existing page index, so a spot on a page that
				// does not exist is never drawn.
				if (s.page != i || !s.show) continue;
				using (Pen p = new Pen(Color.Red, 1))
					{
					Rectangle z = SpotRect(r, s.zone);
					g.DrawRectangle(p, z.X, z.Y, z.Width, z.Height);
					}
				}
			}
		}

	private static Rectangle SpotRect(Rectangle r, RectangleF zone)
		{
		// Scales the fractional zone to the page and truncates. For zone (0.5, 0.25, 0.25, 0.1) on
		// an 800x1000 page at (12, 29), the result is (412, 279, 200, 100).
		return new Rectangle(
			r.X + (int)(zone.X * r.Width), r.Y + (int)(zone.Y * r.Height),
			(int)(zone.Width * r.Width), (int)(zone.Height * r.Height));
		}

	protected override void OnMouseClick(MouseEventArgs e)
		{
		base.OnMouseClick(e);
		// Subtracting the scroll position turns the click into content coordinates, the inverse of
		// the paint transform.
		Point p = new Point(e.X - AutoScrollPosition.X, e.Y - AutoScrollPosition.Y);
		foreach (Spot s in spots)
			{
			// Skipped because PageRect would index past the end of the page list.
			if (s.page >= pages.Count) continue;
			if (SpotRect(PageRect(s.page), s.zone).Contains(p))
				{
				// The first matching spot in insertion order wins, and a hit returns before Focus
				// is called.
				if (HotSpot != null) HotSpot(s.tag);
				return;
				}
			}
		// focused, the wheel pages through
		Focus();
		}
	}
}
