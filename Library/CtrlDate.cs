/*
 * Edits one DateTime through a borderless inner text box plus a painted drop-down button that
 * opens a PopupCalendar on the enclosing form. Typed text is parsed only when focus leaves the box
 * after an edit. Every change, whether typed, picked or set in code, is clamped to
 * MinDate..MaxDate. Redraw then rewrites the box from the stored value using GetPattern.
 * ValueChanged fires only when the value or the empty state really changed. DisplayLayout computes
 * hot_text and hot_push, the two rectangles that painting and mouse handling share.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using Library;

namespace Library
{

/// <summary>
/// Chooses what GetPattern returns: the culture's short or long date pattern, or CustomPattern,
/// which falls back to the short pattern when it is blank. Wide is the short pattern with two-digit
/// days and months and a four-digit year, so every date takes the same width.
/// </summary>
public enum CtrlDateStyle { Short, Long, Custom, Wide };

public class CtrlDate : Control
{
  public CtrlDate () : base ()
  {
    // The outer control never takes a tab stop itself; the TabStop property below forwards to the
    // inner box, so the tab order lands in the text.
    base.TabStop = false;

    this.Paint += new PaintEventHandler (this.Ctrl_Paint);
    this.Resize += new EventHandler (this.Ctrl_Resize);
    this.FontChanged += new EventHandler (this.Ctrl_FontChanged);
    this.MouseMove += new MouseEventHandler (this.Ctrl_MouseMove);
    this.MouseDown += new MouseEventHandler (this.Ctrl_MouseDown);
    this.MouseUp += new MouseEventHandler (this.Ctrl_MouseUp);
    this.MouseLeave += new EventHandler (this.Ctrl_MouseLeave);
    this.GotFocus += new EventHandler (this.Ctrl_GotFocus);

    // The box starts with zero size; DisplayLayout places and shows it once the control has a
    // client size.
    TextDate = new CtrlDateText ();
    TextDate.Name = "TextDate";
    TextDate.TabIndex = 0;
    TextDate.TabStop = true;
    TextDate.Location = Point.Empty;
    TextDate.Size = Size.Empty;
    TextDate.Font = this.Font;
    TextDate.BorderStyle = BorderStyle.None;
    TextDate.Visible = true;
    TextDate.TextChanged += new EventHandler (this.Text_Changed);
    TextDate.Enter += new EventHandler (this.Text_Enter);
    TextDate.Leave += new EventHandler (this.Text_Leave);
    TextDate.KeyDown += new KeyEventHandler (this.Text_KeyDown);
    this.Controls.Add (TextDate);

    input_dirty = false;
    hot_text = Rectangle.Empty;
    hot_push = Rectangle.Empty;
    state_mouse = false;
    state_push = false;
    // A clone of the culture's format is writable, and edits to it leave the current culture
    // untouched.
    form_info = (DateTimeFormatInfo) CultureInfo.CurrentCulture.DateTimeFormat.Clone ();

    allow_null = false;
    null_value = false;
    my_min = DateTime.MinValue;
    my_max = DateTime.MaxValue;
    my_value = DateTime.Today;
    my_mute = false;
    my_style = CtrlDateStyle.Short;
    custom_pattern = String.Empty;

    // Fills the box with today's date in the short pattern before any layout has happened.
    this.Redraw ();
  }

  public new bool TabStop
  {
    get { return (TextDate.TabStop); }
    set { TextDate.TabStop = value; }
  }
  /// <summary>
  /// The setter stores no text: it parses the text, so unparseable input keeps the current value
  /// and the box is rewritten from that value.
  /// </summary>
  public new String Text
  {
    get { return (TextDate.Text); }
    set { ParseText (value); }
  }
  /// <summary>
  /// null_value can only be true while nulls were allowed, so this branch runs when nulls are
  /// switched off during the empty state; the stored date reappears and ValueChanged fires.
  /// </summary>
  public bool AllowNull
  {
    get { return (allow_null); }
    set
      {
	if (allow_null != value)
	  {
	    allow_null = value;
	    if (null_value)
	      {
		null_value = false;
		this.Redraw ();
		if (ValueChanged != null)
		  ValueChanged (this, new EventArgs ());
	      }
	  }
      }
  }
  /// <summary>
  /// When nulls are not allowed, setting true throws and setting false does nothing.
  /// </summary>
  public bool NullValue
  {
    get { return (null_value); }
    set
      {
	if (allow_null == false)
	  {
	    if (value)
	      throw (new Exception ("Library.CtrlDate - Null value is not allowed"));
	  }
	else
	  {
	    if (null_value != value)
	      {
		null_value = value;
		this.Redraw ();
		if (ValueChanged != null)
		  ValueChanged (this, new EventArgs ());
	      }
	  }
      }
  }
  /// <summary>
  /// Raising the minimum past the maximum drags the maximum along before the value is clamped.
  /// Example: with limits 1..5 and value 3, setting 8 makes both MaxDate and the value 8. While
  /// empty, the stored date changes silently with no event.
  /// </summary>
  public DateTime MinDate
  {
    get { return (my_min); }
    set
      {
	DateTime tmp = value;

	if (my_min != tmp)
	  {
	    my_min = tmp;
	    if (my_max < tmp)
	      my_max = tmp;
	    tmp = my_value;
	    if (tmp < my_min)
	      tmp = my_min;
	    if (tmp > my_max)
	      tmp = my_max;
	    if (my_value != tmp)
	      {
		my_value = tmp;
		if (null_value == false)
		  {
		    this.Redraw ();
		    if (ValueChanged != null)
		      ValueChanged (this, new EventArgs ());
		  }
	      }
	  }
      }
  }
  /// <summary>
  /// Mirror of MinDate: lowering the maximum below the minimum pulls the minimum down with it, then
  /// the value is clamped.
  /// </summary>
  public DateTime MaxDate
  {
    get { return (my_max); }
    set
      {
	DateTime tmp = value;

	if (my_max != tmp)
	  {
	    my_max = tmp;
	    if (my_min > tmp)
	      my_min = tmp;
	    tmp = my_value;
	    if (tmp < my_min)
	      tmp = my_min;
	    if (tmp > my_max)
	      tmp = my_max;
	    if (my_value != tmp)
	      {
		my_value = tmp;
		if (null_value == false)
		  {
		    this.Redraw ();
		    if (ValueChanged != null)
		      ValueChanged (this, new EventArgs ());
		  }
	      }
	  }
      }
  }
  /// <summary>
  /// Any assignment, even of the same date, ends the empty state, so setting Value is the way to
  /// leave null.
  /// </summary>
  public DateTime Value
  {
    get { return (my_value); }
    set
      {
	bool dirty = false;
	DateTime tmp = value;

	if (tmp < my_min)
	  tmp = my_min;
	if (tmp > my_max)
	  tmp = my_max;
	if (my_value != tmp)
	  {
	    my_value = tmp;
	    dirty = true;
	  }

	if (null_value)
	  {
	    null_value = false;
	    dirty = true;
	  }

	if (dirty)
	  {
	    this.Redraw ();
	    if (ValueChanged != null)
	      ValueChanged (this, new EventArgs ());
	  }
      }
  }
  /// <summary>
  /// While set, Redraw shows an empty box but keeps the value and the null state.
  /// </summary>
  public bool Mute
  {
    get { return (my_mute); }
    set
      {
	if (my_mute != value)
	  {
	    my_mute = value;
	    this.Redraw ();
	  }
      }
  }
  public CtrlDateStyle Style
  {
    get { return (my_style); }
    set
      {
	if (my_style != value)
	  {
	    my_style = value;
	    this.Redraw ();
	  }
      }
  }
  /// <summary>
  /// A redraw is needed only when the Custom style is in use.
  /// </summary>
  public string CustomPattern
  {
    get { return (custom_pattern); }
    set
      {
	if (custom_pattern != value)
	  {
	    custom_pattern = value;
	    if (my_style == CtrlDateStyle.Custom)
	      this.Redraw ();
	  }
      }
  }

  /// <summary>
  /// Returns the live object; changes to it show after the next Redraw.
  /// </summary>
  public DateTimeFormatInfo GetFormInfo ()
  {
    return (form_info);
  }
  /// <summary>
  /// Stores the given object itself, not a copy, and reformats the box with it.
  /// </summary>
  public void SetFormInfo (DateTimeFormatInfo i)
  {
    this.form_info = i;
    this.Redraw ();
  }

  public event EventHandler ValueChanged;

  /// <summary>
  /// Paints into an offscreen bitmap, then copies it in one step. With visual styles the text-box
  /// frame covers the whole client area. Without them, a sunken border is drawn and hot_text is
  /// filled with Window or Control colour. The button look follows state_push and Enabled.
  /// </summary>
  private void Ctrl_Paint (Object sender, PaintEventArgs e)
  {
    /* double buffer */
    Size s = this.ClientSize;
    int w = s.Width;
    int h = s.Height;
    Bitmap b = new Bitmap (w, h);
    Graphics g = Graphics.FromImage (b);
    if (Application.RenderWithVisualStyles)
      {
	if (this.Enabled)
	  TextBoxRenderer.DrawTextBox (g, this.ClientRectangle, System.Windows.Forms.VisualStyles.TextBoxState.Normal);
	else
	  ControlPaint.DrawBorder (g, this.ClientRectangle, Color.FromKnownColor (KnownColor.InactiveCaption),
	    ButtonBorderStyle.Solid);
      }
    else
      {
	ControlPaint.DrawBorder3D (g, 0, 0, w, h, Border3DStyle.Sunken, Border3DSide.All);
	Color color = Color.FromKnownColor (KnownColor.Control);
	if (this.Enabled)
	  color = Color.FromKnownColor (KnownColor.Window);
	SolidBrush brush = new SolidBrush (color);
	g.FillRectangle (brush, hot_text);
	brush.Dispose ();
      }
    if (Application.RenderWithVisualStyles)
      {
	System.Windows.Forms.VisualStyles.ComboBoxState state =
	  System.Windows.Forms.VisualStyles.ComboBoxState.Disabled;
	if (this.Enabled)
	  {
	    if (state_push)
	      state = System.Windows.Forms.VisualStyles.ComboBoxState.Pressed;
	    else
	      state = System.Windows.Forms.VisualStyles.ComboBoxState.Normal;

	  }
	ComboBoxRenderer.DrawDropDownButton (g, hot_push, state);
      }
    else
      {
	ButtonState state = ButtonState.Inactive;
	if (this.Enabled)
	  {
	    if (state_push)
	      state = ButtonState.Pushed;
	    else
	      state = ButtonState.Normal;
	  }
	ControlPaint.DrawComboButton (g, hot_push, state);
      }
    g.Dispose ();

    /* copy from back to front */
    e.Graphics.DrawImage (b, 0, 0);
    b.Dispose ();
  }

  /// <summary>
  /// Skips layout while the client area is empty, as happens when the form is minimized.
  /// </summary>
  private void Ctrl_Resize (Object sender, EventArgs e)
  {
    if (this.ClientSize.IsEmpty == false)
      this.DisplayLayout ();
  }

  private void Ctrl_FontChanged (Object sender, EventArgs e)
  {
    TextDate.Font = this.Font;
    this.DisplayLayout ();
  }

  /// <summary>
  /// Acts only while a press that began on the button is held, switching the pressed look as the
  /// pointer moves on or off the button.
  /// </summary>
  private void Ctrl_MouseMove (Object sender, MouseEventArgs e)
  {
    if (state_mouse)
      {
	if (hot_push.Contains (e.X, e.Y))
	  {
	    if (state_push == false)
	      {
		state_push = true;
		this.DisplayDraw ();
	      }
	  }
	else
	  {
	    if (state_push)
	      {
		state_push = false;
		this.DisplayDraw ();
	      }
	  }
      }
  }

  /// <summary>
  /// Any click on the control moves focus into the box; only a click on the button starts button
  /// tracking.
  /// </summary>
  private void Ctrl_MouseDown (Object sender, MouseEventArgs e)
  {
    if (hot_push.Contains (e.X, e.Y))
      {
	state_mouse = true;
	state_push = true;
	this.DisplayDraw ();
      }
    TextDate.Focus ();
  }

  /// <summary>
  /// The calendar opens only when the press began and ended on the button. Parents are searched for
  /// the first Form, and if none is found nothing opens. The calendar appears at the cursor's
  /// screen position.
  /// </summary>
  private void Ctrl_MouseUp (Object sender, MouseEventArgs e)
  {
    if (state_mouse)
      {
	state_mouse = false;
	if (state_push)
	  {
	    state_push = false;
	    this.DisplayDraw ();
	    if (hot_push.Contains (e.X, e.Y))
	      {
		Control ctrl = this.Parent;
		while (ctrl != null)
		  {
		    if (ctrl is Form)
		      {
			PopupCalendar cal = new PopupCalendar ((Form) ctrl, this.Font.Size);
			DateTime min, max, val;
			min = this.MinDate;
			max = this.MaxDate;
			val = this.Value;
			// An OK result goes through the Value setter, so it is clamped and raises
			// ValueChanged.
			if (cal.User (Cursor.Position.X, Cursor.Position.Y,
			    (DateTimeFormatInfo) form_info.Clone (), GetPattern (), min, max, ref val) == DialogResult.OK)
			  this.Value = val;
			TextDate.Focus ();
			break;
		      }
		    ctrl = ctrl.Parent;
		  }
	      }
	  }
      }
  }

  private void Ctrl_MouseLeave (Object sender, EventArgs e)
  {
    if (state_push)
      {
	state_push = false;
	this.DisplayDraw ();
      }
  }

  private void Ctrl_GotFocus (Object sender, EventArgs e)
  {
    TextDate.Focus ();
  }

  /// <summary>
  /// Clears the edit flag on entry, so only changes made while the box has focus cause a parse on
  /// Leave.
  /// </summary>
  private void Text_Enter (Object sender, EventArgs e)
  {
    this.input_dirty = false;
  }

  private void Text_Changed (Object sender, EventArgs e)
  {
    this.input_dirty = true;
  }

  /// <summary>
  /// Typing alone never updates Value; the new text is applied only when focus leaves the box.
  /// </summary>
  private void Text_Leave (Object sender, EventArgs e)
  {
    if (this.input_dirty)
      {
	this.input_dirty = false;
	this.ParseText (TextDate.Text);
      }
  }

  /// <summary>
  /// Forwards keys so KeyDown handlers attached to CtrlDate also see keys typed in the box.
  /// </summary>
  private void Text_KeyDown (Object sender, KeyEventArgs e)
  {
    this.OnKeyDown (e);
  }

  /// <summary>
  /// Update paints at once instead of waiting for the next paint message, so the button responds
  /// immediately.
  /// </summary>
  private void DisplayDraw ()
  {
    this.Invalidate (false);
    this.Update ();
  }

  /// <summary>
  /// Height is fixed at the font height plus 6 plus borders, and the button is as wide as a
  /// vertical scroll bar. Example: font height 13, border 1 and scroll bar 17 give a client height
  /// of 21 and a minimum width of 23. A width of 100 gives client_w 81, a box 77 wide at (3,4) and
  /// the button at x 82.
  /// </summary>
  private void DisplayLayout ()
  {
    int scroll = SystemInformation.VerticalScrollBarWidth;
    int height = this.Font.Height + 6;
    int border_w = System.Windows.Forms.SystemInformation.BorderSize.Width;
    int border_h = System.Windows.Forms.SystemInformation.BorderSize.Height;
    int w = border_w + scroll + border_w;
    int h = border_h + height + border_h;
    this.ClientSize = new Size (Math.Max (w + 4, this.ClientSize.Width), h);

    int client_w = this.ClientSize.Width - w;
    int client_h = height;

    if (client_w > 0)
      {
	/* position the textbox control */
	int text_w = client_w - 4;
	int text_h = this.Font.Height;
	TextDate.SetBounds (
	  border_w + (client_w - text_w) / 2,
	  border_h + (client_h - text_h) / 2,
	  text_w, text_h
	);
	TextDate.Show ();
      }
    else
      {
	TextDate.Hide ();
	TextDate.SetBounds (0, 0, 0, 0);
      }

    hot_text = new Rectangle (border_w, border_h, client_w, client_h);
    hot_push = new Rectangle (border_w + client_w, border_h, scroll, height);

    this.DisplayDraw ();
  }

  /// <summary>
  /// Blank text empties the control only when nulls are allowed; otherwise the value stays and
  /// Redraw restores the text.
  /// </summary>
  private void ParseText (string t)
  {
    bool dirty = false;

    if (t.Trim ().Length == 0)
      {
	if (allow_null && null_value == false)
	  {
	    null_value = true;
	    dirty = true;
	  }
      }
    else
      {
	// Starting from the current value means text that fails to parse leaves the value as it was.
	DateTime dt = my_value;
	try
	  {
	    dt = DateTime.Parse (t, (IFormatProvider) this.form_info, DateTimeStyles.AllowWhiteSpaces);
	  }
	catch
	  {
	  }

	if (dt < my_min)
	  dt = my_min;
	if (dt > my_max)
	  dt = my_max;
	if (my_value != dt)
	  {
	    my_value = dt;
	    dirty = true;
	  }

	if (null_value)
	  {
	    null_value = false;
	    dirty = true;
	  }
      }

    // Always rewrites the box in the current pattern, even when the value is unchanged, so
    // accepted input is shown normalized.
    this.Redraw ();
    if (dirty)
      if (ValueChanged != null)
	ValueChanged (this, new EventArgs ());
  }

  /// <summary>
  /// Replaces the text only when it differs, and selects all of it so the next keystroke overwrites
  /// the whole date.
  /// </summary>
  private void Redraw ()
  {
    String text = String.Empty;
    if (this.my_mute == false)
      if (!this.null_value)
	text = this.my_value.ToString (this.GetPattern (), (IFormatProvider) this.form_info);

    if (this.TextDate.Text != text)
      {
	this.TextDate.Text = text;
	this.input_dirty = false;
	this.TextDate.SelectAll ();
      }
  }

  private string GetPattern ()
  {
    string pat = string.Empty;
    switch (my_style)
      {
      case CtrlDateStyle.Short:
	pat = this.form_info.ShortDatePattern;
	break;
      case CtrlDateStyle.Long:
	pat = this.form_info.LongDatePattern;
	break;
      case CtrlDateStyle.Custom:
	if (this.custom_pattern.Trim ().Length > 0)
	  pat = this.custom_pattern;
	else
	  pat = this.form_info.ShortDatePattern;
	break;
      case CtrlDateStyle.Wide:
	pat = System.Text.RegularExpressions.Regex.Replace (this.form_info.ShortDatePattern, "d+|M+|y+",
	  delegate (System.Text.RegularExpressions.Match m) {
	    string p = m.Value;
	    if (p[0] == 'y')
	      return "yyyy";
	    return (p.Length < 2) ? p + p : p;
	  });
	break;
      }

    return (pat);
  }


  private CtrlDateText TextDate;
  private bool input_dirty;
  private Rectangle hot_text;
  private Rectangle hot_push;
  private bool state_mouse;
  private bool state_push;

  private DateTimeFormatInfo form_info;

  private bool allow_null;
  private bool null_value;
  private DateTime my_min;
  private DateTime my_max;
  private DateTime my_value;
  private bool my_mute;
  private CtrlDateStyle my_style;
  private string custom_pattern;

  /// <summary>
  /// With a Keep flag set, the matching key (Tab, Shift+Tab, Enter or Escape) counts as input for
  /// the box and is not used for dialog navigation; otherwise the base rules decide.
  /// </summary>
  private class CtrlDateText : TextBox
  {
    public bool KeepTab;
    public bool KeepEnter;
    public bool KeepEscape;

    public CtrlDateText () : base ()
    {
      this.KeepTab = false;
      this.KeepEnter = false;
      this.KeepEscape = false;
    }

    protected override bool IsInputKey (Keys keyData)
    {
      switch (keyData)
	{
	case Keys.Tab:
	case Keys.Tab | Keys.Shift:
	  if (this.KeepTab)
	    return (true);
	  break;
	case Keys.Enter:
	  if (this.KeepEnter)
	    return (true);
	  break;
	case Keys.Escape:
	  if (this.KeepEscape)
	    return (true);
	  break;
	}
      return (base.IsInputKey (keyData));
    }
  };


};	/* class CtrlDate */


}	/* namespace Library */
