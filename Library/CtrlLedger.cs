using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Library
{
	/// <summary>
	/// a grid of text cells addressed 1-based as [x, y] (x the column, y the row). a cell takes the
	/// font, colour and alignment set on the ledger when it is written. the first HeadingSize rows
	/// are headings that stay at the top when the body scrolls, the last FootnoteSize rows are
	/// footnotes; neither can be selected. SetSpan lets one cell cover a block of cells: the
	/// covered cells are not drawn and a click on them goes to the covering cell.
	/// </summary>
	public class CtrlLedger : System.Windows.Forms.ScrollableControl
	{
		private class Cell
		{
			public string text = string.Empty;
			public Font font;
			public Color color;
			public int align_x;
			public int align_y;
			public bool enabled = true;
			public bool link;
			public int span_x = 1;
			public int span_y = 1;
		}

		private const int PadX = 4;
		private const int PadY = 2;

		private Hashtable cells = new Hashtable();
		private ArrayList spans = new ArrayList();
		private int[] edge_x;
		private int[] edge_y;
		private Hashtable size_x = new Hashtable();
		private Hashtable size_y = new Hashtable();
		private int count_x;
		private int count_y;
		private int suspend;

		private int heading_size;
		private int footnote_size;
		private int selected_x = -1;
		private int selected_y = -1;
		private Point hot = Point.Empty;
		private bool can_scroll_h = true;
		private bool can_scroll_v = true;
		private ToolTip tip = new ToolTip();

		public string FontName;
		public int FontSize;
		public bool FontBold;
		public bool FontItalic;
		public Color ColorOfText;
		public int CellAlignX;
		public int CellAlignY;
		public bool Effects;
		public bool HotTracking;
		public bool TipActive;
		public bool UseVisualStyleBackColor;
		public LedgerAutoSelect AutoSelect = LedgerAutoSelect.None;
		public LedgerGridLines GridLines = LedgerGridLines.None;

		public event EventLedgerDoubleClick CellDoubleClick;
		public event EventLedgerLinkClick LinkClick;

		public CtrlLedger()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
			BackColor = SystemColors.Window;
			AutoScroll = true;
			ResetPen();
		}

		#region Contents

		/// <summary>
		/// clears every cell, size, span and the selection, and sets the pen back to the control's
		/// font and text colour.
		/// </summary>
		public void Reset()
		{
			cells.Clear();
			spans.Clear();
			size_x.Clear();
			size_y.Clear();
			count_x = 0;
			count_y = 0;
			heading_size = 0;
			footnote_size = 0;
			selected_x = -1;
			selected_y = -1;
			hot = Point.Empty;
			ResetPen();
			Changed();
		}

		private void ResetPen()
		{
			FontName = Font.Name;
			FontSize = (int) Font.Size;
			FontBold = Font.Bold;
			FontItalic = Font.Italic;
			ColorOfText = ForeColor;
			CellAlignX = 0;
			CellAlignY = 0;
		}

		/// <summary>
		/// stops drawing until the matching Resume, for many changes in a row.
		/// </summary>
		public void Suspend()
		{
			suspend++;
		}

		public void Resume()
		{
			if (suspend > 0)
			{
				suspend--;
			}
			Changed();
		}

		/// <summary>
		/// the text of a cell, empty where none was written; writing gives the cell the pen.
		/// </summary>
		public string this[int x, int y]
		{
			get
			{
				Cell c = Find(x, y);
				return (c == null) ? string.Empty : c.text;
			}
			set
			{
				Cell c = Make(x, y);
				c.text = (value == null) ? string.Empty : value;
				c.font = PenFont(false);
				c.color = ColorOfText;
				c.align_x = CellAlignX;
				c.align_y = CellAlignY;
				c.link = false;
				Changed();
			}
		}

		/// <summary>
		/// writes the text as a link: a click on it raises LinkClick.
		/// </summary>
		public void SetAsLink(int x, int y, string text)
		{
			this[x, y] = text;
			Cell c = Find(x, y);
			c.link = true;
			c.font = PenFont(true);
			Changed();
		}

		/// <summary>
		/// a disabled cell is drawn grey and takes no click, selection or double click.
		/// </summary>
		public void SetEnable(int x, int y, bool enable)
		{
			Make(x, y).enabled = enable;
			Changed();
		}

		/// <summary>
		/// the cell [x, y] covers w columns and h rows from itself.
		/// </summary>
		public void SetSpan(int x, int y, int w, int h)
		{
			if (w < 1 || h < 1)
			{
				throw new ArgumentOutOfRangeException("w, h", "Library.CtrlLedger - A span covers at least one cell");
			}
			Cell c = Make(x, y);
			c.span_x = w;
			c.span_y = h;
			Point a = new Point(x, y);
			if (!spans.Contains(a)) spans.Add(a);
			count_x = Math.Max(count_x, x + w - 1);
			count_y = Math.Max(count_y, y + h - 1);
			Changed();
		}

		private Font PenFont(bool link)
		{
			FontStyle s = FontStyle.Regular;
			if (FontBold) s |= FontStyle.Bold;
			if (FontItalic) s |= FontStyle.Italic;
			if (link) s |= FontStyle.Underline;
			return new Font(FontName, Math.Max(1, FontSize), s, GraphicsUnit.Point);
		}

		private static object Key(int x, int y)
		{
			return ((long) x << 32) | (uint) y;
		}

		private Cell Find(int x, int y)
		{
			return (Cell) cells[Key(x, y)];
		}

		private Cell Make(int x, int y)
		{
			if (x < 1 || y < 1)
			{
				throw new ArgumentOutOfRangeException("x, y", "Library.CtrlLedger - Cells are numbered from 1");
			}
			Cell c = Find(x, y);
			if (c == null)
			{
				c = new Cell();
				c.font = PenFont(false);
				c.color = ColorOfText;
				cells[Key(x, y)] = c;
				count_x = Math.Max(count_x, x);
				count_y = Math.Max(count_y, y);
			}
			return c;
		}

		/// <summary>
		/// the cell whose span covers [x, y] (itself where none does), or Point.Empty.
		/// </summary>
		private Point Anchor(int x, int y)
		{
			foreach (Point a in spans)
			{
				Cell c = Find(a.X, a.Y);
				if (x >= a.X && x < a.X + c.span_x && y >= a.Y && y < a.Y + c.span_y)
				{
					return a;
				}
			}
			return (x >= 1 && y >= 1 && x <= count_x && y <= count_y) ? new Point(x, y) : Point.Empty;
		}

		#endregion

		#region Sizes

		public int HeadingSize
		{
			get { return heading_size; }
			set { heading_size = Math.Max(0, value); Changed(); }
		}

		public int FootnoteSize
		{
			get { return footnote_size; }
			set { footnote_size = Math.Max(0, value); Changed(); }
		}

		public void XSize(int x, int size)
		{
			size_x[x] = size;
			count_x = Math.Max(count_x, x);
			Changed();
		}

		public void YSize(int y, int size)
		{
			size_y[y] = size;
			count_y = Math.Max(count_y, y);
			Changed();
		}

		/// <summary>
		/// the width the column's text needs; cells spanning several columns do not count.
		/// </summary>
		public int XAuto(int x)
		{
			int w = 0;
			for (int y = 1; y <= count_y; y++)
			{
				Cell c = Find(x, y);
				if (c != null && c.span_x == 1 && c.text.Length > 0)
				{
					w = Math.Max(w, TextRenderer.MeasureText(c.text, c.font).Width + 2 * PadX);
				}
			}
			return w;
		}

		/// <summary>
		/// the height the row's text needs (the pen's font height for an empty row); cells
		/// spanning several rows do not count.
		/// </summary>
		public int YAuto(int y)
		{
			int h = 0;
			for (int x = 1; x <= count_x; x++)
			{
				Cell c = Find(x, y);
				if (c != null && c.span_y == 1)
				{
					h = Math.Max(h, TextRenderer.MeasureText(c.text.Length > 0 ? c.text : " ", c.font).Height + 2 * PadY);
				}
			}
			if (h == 0)
			{
				using (Font f = PenFont(false))
				{
					h = f.Height + 2 * PadY;
				}
			}
			return h;
		}

		private int Width(int x)
		{
			object w = size_x[x];
			return (w != null) ? (int) w : XAuto(x);
		}

		private int Height(int y)
		{
			object h = size_y[y];
			return (h != null) ? (int) h : YAuto(y);
		}

		/// <summary>
		/// the column and row edges, worked out once for each drawing or click.
		/// </summary>
		private void Layout()
		{
			edge_x = new int[count_x + 1];
			for (int i = 1; i <= count_x; i++) edge_x[i] = edge_x[i - 1] + Width(i);
			edge_y = new int[count_y + 1];
			for (int i = 1; i <= count_y; i++) edge_y[i] = edge_y[i - 1] + Height(i);
		}

		private int Left(int x)
		{
			return edge_x[Math.Min(x, count_x + 1) - 1];
		}

		private int Top(int y)
		{
			return edge_y[Math.Min(y, count_y + 1) - 1];
		}

		private int HeadingHeight()
		{
			return Top(Math.Min(heading_size, count_y) + 1);
		}

		#endregion

		#region Selection

		public int SelectedX
		{
			get { return selected_x; }
			set { selected_x = value; Changed(); }
		}

		/// <summary>
		/// the selected body row counted from 0 below the headings (row HeadingSize + SelectedY +
		/// 1), -1 for none.
		/// </summary>
		public int SelectedY
		{
			get { return (selected_y < 0) ? -1 : selected_y - heading_size - 1; }
			set { selected_y = (value < 0) ? -1 : value + heading_size + 1; Changed(); }
		}

		public bool CanScrollH
		{
			get { return can_scroll_h; }
			set { can_scroll_h = value; Changed(); }
		}

		public bool CanScrollV
		{
			get { return can_scroll_v; }
			set { can_scroll_v = value; Changed(); }
		}

		private bool IsBody(int y)
		{
			return y > heading_size && y <= count_y - footnote_size;
		}

		/// <summary>
		/// whether [x, y] shows as selected: the selected cell, and with AutoSelect X its whole
		/// row, with Y its whole column.
		/// </summary>
		private bool IsSelected(int x, int y)
		{
			if (!IsBody(y)) return false;
			bool in_row = (y == selected_y);
			bool in_col = (x == selected_x);
			if ((AutoSelect & LedgerAutoSelect.X) != 0 && in_row) return true;
			if ((AutoSelect & LedgerAutoSelect.Y) != 0 && in_col) return true;
			return in_row && in_col;
		}

		/// <summary>
		/// the cell under a point of the control, after spans, or Point.Empty.
		/// </summary>
		private Point HitTest(Point p)
		{
			Layout();
			int heading = HeadingHeight();
			int py = (p.Y < heading) ? p.Y : p.Y - AutoScrollPosition.Y;
			int px = p.X - AutoScrollPosition.X;
			int x = 0, y = 0;
			for (int i = 1; i <= count_x && px >= 0; i++)
			{
				if (px < edge_x[i]) { x = i; break; }
			}
			for (int i = 1; i <= count_y && py >= 0; i++)
			{
				if (py < edge_y[i]) { y = i; break; }
			}
			if (x == 0 || y == 0 || (p.Y >= heading && y <= heading_size)) return Point.Empty;
			return Anchor(x, y);
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			Focus();
			Point h = HitTest(e.Location);
			Cell c = h.IsEmpty ? null : Find(h.X, h.Y);
			if (h.IsEmpty || (c != null && !c.enabled)) return;
			if (IsBody(h.Y))
			{
				selected_x = h.X;
				selected_y = h.Y;
				Changed();
			}
			if (c != null && c.link && LinkClick != null)
			{
				LinkClick(h.X, h.Y, e.Button);
			}
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			Point h = HitTest(e.Location);
			Cell c = h.IsEmpty ? null : Find(h.X, h.Y);
			if (h.IsEmpty || !IsBody(h.Y) || (c != null && !c.enabled)) return;
			if (CellDoubleClick != null)
			{
				CellDoubleClick(h.X, h.Y);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			Point h = HitTest(e.Location);
			Cell c = h.IsEmpty ? null : Find(h.X, h.Y);
			Cursor = (c != null && c.link && c.enabled) ? Cursors.Hand : Cursors.Default;
			if (h != hot)
			{
				hot = h;
				Layout();
				string text = string.Empty;
				if (TipActive && c != null && TextRenderer.MeasureText(c.text, c.font).Width + 2 * PadX > Area(h.X, h.Y, c).Width)
				{
					text = c.text;
				}
				tip.SetToolTip(this, text);
				if (HotTracking) Invalidate();
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			hot = Point.Empty;
			if (HotTracking) Invalidate();
		}

		#endregion

		#region Drawing

		private void Changed()
		{
			if (suspend > 0) return;
			Layout();
			int w = Left(count_x + 1), h = Top(count_y + 1);
			AutoScrollMinSize = new Size(can_scroll_h ? w : 0, can_scroll_v ? h : 0);
			HScroll = can_scroll_h && w > ClientSize.Width;
			VScroll = can_scroll_v && h > ClientSize.Height;
			Invalidate();
		}

		/// <summary>
		/// the cell's rectangle in the control, spans included; heading rows do not scroll.
		/// </summary>
		private Rectangle Area(int x, int y, Cell c)
		{
			int w = 0, h = 0;
			w = Left(x + c.span_x) - Left(x);
			h = Top(y + c.span_y) - Top(y);
			int dy = (y <= heading_size) ? 0 : AutoScrollPosition.Y;
			return new Rectangle(Left(x) + AutoScrollPosition.X, Top(y) + dy, w, h);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (suspend > 0) return;
			Layout();
			Graphics g = e.Graphics;
			g.Clear(UseVisualStyleBackColor ? SystemColors.Window : BackColor);
			int heading = HeadingHeight();
			int width = Left(count_x + 1);
			// body first, clipped below the headings, then the headings over it.
			for (int pass = 0; pass < 2; pass++)
			{
				g.ResetClip();
				if (pass == 0) g.SetClip(new Rectangle(0, heading, ClientSize.Width, Math.Max(0, ClientSize.Height - heading)));
				for (int y = 1; y <= count_y; y++)
				{
					if ((y <= heading_size) != (pass == 1)) continue;
					Rectangle row = new Rectangle(AutoScrollPosition.X, Area(1, y, new Cell()).Y, width, Top(y + 1) - Top(y));
					if ((GridLines & LedgerGridLines.Y) != 0 && IsBody(y) && (y - heading_size) % 2 == 0)
					{
						using (Brush b = new SolidBrush(Color.FromArgb(240, 240, 248))) g.FillRectangle(b, row);
					}
					for (int x = 1; x <= count_x; x++)
					{
						Point a = Anchor(x, y);
						if (a.X != x || a.Y != y) continue;
						Cell c = Find(x, y);
						Rectangle r = (c != null) ? Area(x, y, c) : Area(x, y, new Cell());
						if (IsSelected(x, y)) DrawSelection(g, r);
						else if (HotTracking && hot.X == x && hot.Y == y && IsBody(y))
						{
							using (Brush b = new SolidBrush(Color.FromArgb(48, SystemColors.Highlight))) g.FillRectangle(b, r);
						}
						if ((GridLines & LedgerGridLines.X) != 0)
						{
							g.DrawLine(SystemPens.ControlLight, r.Right - 1, r.Top, r.Right - 1, r.Bottom - 1);
						}
						if (c != null && c.text.Length > 0) DrawText(g, r, c, IsSelected(x, y));
					}
				}
			}
			g.ResetClip();
			base.OnPaint(e);
		}

		private void DrawSelection(Graphics g, Rectangle r)
		{
			if (r.Width <= 0 || r.Height <= 0) return;
			if (Effects)
			{
				using (Brush b = new LinearGradientBrush(r, ControlPaint.Light(SystemColors.Highlight), SystemColors.Highlight, LinearGradientMode.Vertical)) g.FillRectangle(b, r);
			}
			else
			{
				g.FillRectangle(SystemBrushes.Highlight, r);
			}
		}

		private void DrawText(Graphics g, Rectangle r, Cell c, bool selected)
		{
			TextFormatFlags f = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix;
			f |= (c.align_x == 1) ? TextFormatFlags.HorizontalCenter : (c.align_x == 2) ? TextFormatFlags.Right : TextFormatFlags.Left;
			f |= (c.align_y == 1) ? TextFormatFlags.VerticalCenter : (c.align_y == 2) ? TextFormatFlags.Bottom : TextFormatFlags.Top;
			Color color = c.color;
			if (c.link) color = Color.Blue;
			if (selected) color = SystemColors.HighlightText;
			if (!c.enabled) color = SystemColors.GrayText;
			Rectangle t = Rectangle.Inflate(r, -PadX, -PadY);
			TextRenderer.DrawText(g, c.text, c.font, t, color, f);
		}

		#endregion
	}

	/// <summary>
	/// the values of CtrlLedger.CellAlignX and CellAlignY.
	/// </summary>
	public class TextAlignX
	{
		public const int LEFT = 0;
		public const int CENTER = 1;
		public const int RIGHT = 2;
	}
}
