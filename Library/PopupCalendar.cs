/*
 * The drop-down calendar of CtrlDate: a borderless window, opened at a screen point over its form,
 * that shows one month as a grid of days under the month's name and the names of the week days.
 * The arrows in the heading (or Page Up / Page Down) turn the month, the arrow keys move the
 * selection. Clicking a day, or Enter on the selection, closes it with OK and hands the day back;
 * Escape or a click elsewhere closes it with Cancel. Days outside min..max are grey and cannot be
 * picked. The bottom line shows the selection in the caller's pattern.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;

namespace Library
{

public class PopupCalendar : Form
{
  public PopupCalendar (Form owner, float font_size) : base ()
  {
    this.owner_form = owner;
    this.FormBorderStyle = FormBorderStyle.None;
    this.ShowInTaskbar = false;
    this.StartPosition = FormStartPosition.Manual;
    this.KeyPreview = true;
    this.Font = new Font (owner.Font.FontFamily, font_size);
    this.Name = "PopupCalendar";
    this.SetStyle (ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);

    this.KeyDown += new KeyEventHandler (this.Popup_KeyDown);
    this.MouseDown += new MouseEventHandler (this.Popup_MouseDown);
    this.Deactivate += new EventHandler (this.Popup_Deactivate);
    this.Paint += new PaintEventHandler (this.Popup_Paint);
    this.Shown += new EventHandler (this.Popup_Shown);
  }

  /// <summary>
  /// A pop-up tool window that stays on top, so no window manager frames it.
  /// </summary>
  protected override CreateParams CreateParams
  {
    get
      {
	CreateParams cp = base.CreateParams;
	cp.Style = unchecked ((int) 0x80000000);	/* WS_POPUP */
	cp.ExStyle |= 0x80 | 0x08;			/* WS_EX_TOOLWINDOW, WS_EX_TOPMOST */
	return (cp);
      }
  }

  /// <summary>
  /// Shows the calendar with its top left corner at (x, y), moved inside the screen, and returns
  /// OK with the picked day in value, or Cancel with value unchanged.
  /// </summary>
  public DialogResult User (int x, int y, DateTimeFormatInfo info, string pattern, DateTime min, DateTime max, ref DateTime value)
  {
    this.form_info = info;
    this.pattern = pattern;
    this.min_date = min.Date;
    this.max_date = max.Date;
    this.selected = Clamp (value.Date);
    this.month = new DateTime (selected.Year, selected.Month, 1);

    cell = new Size (this.Font.Height * 2 + 4, this.Font.Height + 6);
    this.ClientSize = new Size (cell.Width * 7 + 2, cell.Height * 9 + 2);

    Rectangle screen = Screen.GetWorkingArea (new Point (x, y));
    x = Math.Max (screen.Left, Math.Min (x, screen.Right - this.Width));
    y = Math.Max (screen.Top, Math.Min (y, screen.Bottom - this.Height));
    this.Location = new Point (x, y);

    DialogResult r = this.ShowDialog (owner_form);
    if (r == DialogResult.OK)
      {
	// Only the day is picked; the time of day of the old value is kept.
	value = selected + value.TimeOfDay;
      }
    return (r);
  }

  private DateTime Clamp (DateTime d)
  {
    if (d < min_date)
      d = min_date;
    if (d > max_date)
      d = max_date;
    return (d);
  }

  /// <summary>
  /// The first cell of the grid: the week day that starts a week, on or before the first of the
  /// month.
  /// </summary>
  private DateTime GridStart ()
  {
    int shift = ((int) month.DayOfWeek - (int) form_info.FirstDayOfWeek + 7) % 7;
    return (month.AddDays (-shift));
  }

  private Rectangle CellRect (int col, int row)
  {
    return (new Rectangle (1 + col * cell.Width, 1 + row * cell.Height, cell.Width, cell.Height));
  }

  private void Move (DateTime d)
  {
    // Turning past the calendar's range keeps the selection where it was.
    try
      {
	d = Clamp (d);
      }
    catch (ArgumentOutOfRangeException)
      {
	return;
      }
    selected = d;
    month = new DateTime (d.Year, d.Month, 1);
    this.Invalidate ();
  }

  private void Popup_Paint (Object sender, PaintEventArgs e)
  {
    Graphics g = e.Graphics;
    g.Clear (SystemColors.Window);
    StringFormat sf = new StringFormat ();
    sf.Alignment = StringAlignment.Center;
    sf.LineAlignment = StringAlignment.Center;

    /* heading: month, year and the two arrows */
    Rectangle head = new Rectangle (1, 1, cell.Width * 7, cell.Height);
    g.FillRectangle (SystemBrushes.ActiveCaption, head);
    Font bold = new Font (this.Font, FontStyle.Bold);
    g.DrawString (month.ToString ("MMMM yyyy", form_info), bold, SystemBrushes.ActiveCaptionText, head, sf);
    g.DrawString ("<", bold, SystemBrushes.ActiveCaptionText, CellRect (0, 0), sf);
    g.DrawString (">", bold, SystemBrushes.ActiveCaptionText, CellRect (6, 0), sf);

    /* week day names */
    for (int col = 0; col < 7; col++)
      {
	int day = ((int) form_info.FirstDayOfWeek + col) % 7;
	g.DrawString (form_info.AbbreviatedDayNames[day], this.Font, SystemBrushes.GrayText, CellRect (col, 1), sf);
      }
    g.DrawLine (SystemPens.GrayText, 1, 1 + cell.Height * 2, cell.Width * 7, 1 + cell.Height * 2);

    /* six weeks of days */
    DateTime d = GridStart ();
    for (int row = 2; row < 8; row++)
      for (int col = 0; col < 7; col++, d = d.AddDays (1))
	{
	  Rectangle r = CellRect (col, row);
	  Brush b = SystemBrushes.WindowText;
	  if (d == selected)
	    {
	      g.FillRectangle (SystemBrushes.Highlight, r);
	      b = SystemBrushes.HighlightText;
	    }
	  else if (d < min_date || d > max_date || d.Month != month.Month)
	    b = SystemBrushes.GrayText;
	  if (d == DateTime.Today)
	    g.DrawRectangle (Pens.Red, r.X + 1, r.Y + 1, r.Width - 3, r.Height - 3);
	  g.DrawString (d.Day.ToString (form_info), this.Font, b, r, sf);
	  if (d == DateTime.MaxValue.Date)
	    break;
	}

    /* the selection in the caller's pattern */
    Rectangle foot = new Rectangle (1, 1 + cell.Height * 8, cell.Width * 7, cell.Height);
    g.DrawString (selected.ToString (pattern, (IFormatProvider) form_info), this.Font, SystemBrushes.WindowText, foot, sf);

    ControlPaint.DrawBorder (g, this.ClientRectangle, SystemColors.WindowFrame, ButtonBorderStyle.Solid);
    bold.Dispose ();
    sf.Dispose ();
  }

  /// <summary>
  /// The calendar takes the mouse, so that a click outside it reaches it too.
  /// </summary>
  private void Popup_Shown (Object sender, EventArgs e)
  {
    this.Capture = true;
  }

  private void Popup_MouseDown (Object sender, MouseEventArgs e)
  {
    if (!this.ClientRectangle.Contains (e.Location))
      {
	this.Close (DialogResult.Cancel);
	return;
      }
    int col = (e.X - 1) / cell.Width;
    int row = (e.Y - 1) / cell.Height;
    if (col < 0 || col > 6)
      return;
    if (row == 0)
      {
	if (col == 0)
	  this.Move (selected.AddMonths (-1));
	else if (col == 6)
	  this.Move (selected.AddMonths (1));
      }
    else if (row >= 2 && row < 8)
      {
	DateTime d = GridStart ().AddDays ((row - 2) * 7 + col);
	if (d >= min_date && d <= max_date)
	  {
	    selected = d;
	    this.Invalidate ();
	    this.Close (DialogResult.OK);
	  }
      }
  }

  private void Popup_KeyDown (Object sender, KeyEventArgs e)
  {
    switch (e.KeyCode)
      {
      case Keys.Enter:
	this.Close (DialogResult.OK);
	break;
      case Keys.Escape:
	this.Close (DialogResult.Cancel);
	break;
      case Keys.Left:
	this.Move (selected.AddDays (-1));
	break;
      case Keys.Right:
	this.Move (selected.AddDays (1));
	break;
      case Keys.Up:
	this.Move (selected.AddDays (-7));
	break;
      case Keys.Down:
	this.Move (selected.AddDays (7));
	break;
      case Keys.PageUp:
	this.Move (selected.AddMonths (-1));
	break;
      case Keys.PageDown:
	this.Move (selected.AddMonths (1));
	break;
      }
  }

  /// <summary>
  /// A click outside the calendar, or another window taking the focus, closes it like Escape.
  /// </summary>
  private void Popup_Deactivate (Object sender, EventArgs e)
  {
    if (this.Visible)
      this.Close (DialogResult.Cancel);
  }

  private void Close (DialogResult r)
  {
    if (this.DialogResult == DialogResult.None)
      this.DialogResult = r;
  }

  private Form owner_form;
  private DateTimeFormatInfo form_info;
  private string pattern;
  private DateTime min_date;
  private DateTime max_date;
  private DateTime selected;
  private DateTime month;
  private Size cell;
};	/* class PopupCalendar */

}	/* namespace Library */
