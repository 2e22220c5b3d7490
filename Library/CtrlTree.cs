/*
 * Implements a scrollable, owner-drawn tree view whose node hierarchy lives in Root, which calls
 * back into Rebuild, Redraw, NewDoor and NewCheck. Changes only set the dirty_build and dirty_draw
 * flags; DisplayBuild then lays out again and refits the scroll bars, and DisplayDraw repaints,
 * both deferred while Suspend is in effect. Painting draws the tree bitmap from Root.Paint, offset
 * by VPos, into an off-screen frame and records a per-row node map. Mouse handlers use that map to
 * track, select, expand or collapse, toggle checks, raise click events and show tips. MouseLockOn
 * and MouseLockOff nest to pause mouse handling.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Library;

namespace Library {
  public class CtrlTree : Control {
    VScrollBar ScrollV;
    HScrollBar ScrollH;
    public CtrlTreeRoot Root;

    /// <summary>
    /// Scroll offset in tree coordinates; kept equal to the scroll bar values and subtracted from
    /// node areas to get client coordinates.
    /// </summary>
    Point VPos;
    /// <summary>
    /// Viewport size: the client area minus the strips reserved for both scroll bars, set by
    /// ScrollResize whether or not the bars are shown.
    /// </summary>
    Size VSize;
    /// <summary>
    /// One slot per visible pixel row, recreated on each unsuspended paint and handed to
    /// Root.Paint; TestMap reads slot y back as a node. Null until the first paint, so hit tests
    /// find nothing before then.
    /// </summary>
    object[] VMap;
    /// <summary>
    /// Font size captured at construction; font_scale is the current size divided by it, clamped to
    /// 0.1..10.
    /// </summary>
    float font_size;
    float font_scale;

    /// <summary>
    /// While set, rebuilds and redraws only raise the dirty flags, and painting skips the tree;
    /// Resume flushes both.
    /// </summary>
    bool suspended;
    bool dirty_build;
    bool dirty_draw;

    /// <summary>
    /// 0 on OS major versions below 6, otherwise 1; only passed through to Root.Paint.
    /// </summary>
    int draw_style;
    bool show_lines;
    Color color_back;
    Color color_line;
    Bitmap i_back_tile;
    Bitmap i_back_stretch;
    Bitmap i_fore_tile;
    Bitmap i_fore_stretch;

    /// <summary>
    /// Nesting counter; mouse move, down and leave events are ignored while it is above zero.
    /// </summary>
    int mouse_lock;
    /// <summary>
    /// Last pointer position, or -1 after MouseOff; MouseMove compares against it to skip events
    /// that repeat the same point.
    /// </summary>
    int x_mouse;
    int y_mouse;
    TipPopup t_popup;
    /// <summary>
    /// Tip popup placement offset in pixels from the cursor; t_on and t_off are passed unchanged to
    /// TipPopup.DisplayTimer.
    /// </summary>
    int t_offset;
    int t_on;
    int t_off;
    bool t_active;
    bool hot_tracking;
    bool hide_select;

    CtrlTreeNode n_tracked;
    CtrlTreeNode n_selected;

    /// <summary>
    /// When set and visual styles are active, the area outside the viewport is drawn as a tab body
    /// instead of BackColor.
    /// </summary>
    bool v_s_back;

    EventTreeNodeTrack on_track;
    EventTreeNodeSelect on_select;
    EventTreeNodeClick on_click;
    EventTreeNodeDoor on_door;
    EventTreeNodeCheck on_check;
    EventTreeScrolled on_scrolled;

    public CtrlTree() {
      TabStop = false;
      Paint += Tree_Paint;
      Resize += Tree_Resize;
      DoubleClick += Tree_DoubleClick;
      MouseMove += Tree_MouseMove;
      MouseDown += Tree_MouseDown;
      MouseLeave += Tree_MouseLeave;
      MouseWheel += Tree_MouseWheel;
      FontChanged += Tree_FontChanged;
      ScrollV = new VScrollBar();
      ScrollV.ValueChanged += ScrollV_ValueChanged;
      ScrollH = new HScrollBar();
      ScrollH.ValueChanged += ScrollH_ValueChanged;
      Controls.Add(ScrollH);
      Controls.Add(ScrollV);
      Root = new CtrlTreeRoot(this, Rebuild, Redraw, NewDoor, NewCheck);
      VPos = new Point(0,0);
      VSize = new Size(0,0);
      VMap = null;
      font_size = Font.Size;
      font_scale = 1.0F;
      suspended = false;
      dirty_build = false;
      dirty_draw = false;
      if (Environment.OSVersion.Version.Major < 6) {
        draw_style = 0;
      } else {
        draw_style = 1;
      }
      show_lines = false;
      color_back = Color.FromKnownColor(KnownColor.Window);
      color_line = Color.FromKnownColor(KnownColor.GrayText);
      i_back_tile = null;
      i_back_stretch = null;
      i_fore_tile = null;
      i_fore_stretch = null;
      mouse_lock = 0;
      x_mouse = -1;
      y_mouse = -1;
      t_popup = new TipPopup();
      t_offset = 24;
      t_on = 10;
      t_off = 200;
      t_active = false;
      hot_tracking = false;
      hide_select = false;
      n_tracked = null;
      n_selected = null;
      v_s_back = false;
    }

    public int DrawStyle {
      get {
        return(draw_style);
      }
    }

    public bool ShowLines {
      get {
        return(show_lines);
      }
      set {
        show_lines = value;
        Redraw();
      }
    }
    public Color ColorOfBack {
      get {
        return(color_back);
      }
      set {
        color_back = value;
        Redraw();
      }
    }
    public Color ColorOfLine {
      get {
        return(color_line);
      }
      set {
        color_line = value;
        Redraw();
      }
    }
    public Bitmap ImageBackTile {
      get {
        return(i_back_tile);
      }
      set {
        i_back_tile = value;
        Redraw();
      }
    }
    public Bitmap ImageBackStretch {
      get {
        return(i_back_stretch);
      }
      set {
        i_back_stretch = value;
        Redraw();
      }
    }
    public Bitmap ImageForeTile {
      get {
        return(i_fore_tile);
      }
      set {
        i_fore_tile = value;
        Redraw();
      }
    }
    public Bitmap ImageForeStretch {
      get {
        return(i_fore_stretch);
      }
      set {
        i_fore_stretch = value;
        Redraw();
      }
    }

    public bool TipActive {
      get {
        return(t_active);
      }
      // An open tip is closed before the flag changes, so turning tips off also removes the one
      // showing.
      set {
        if (t_active) {
          t_popup.DisplayOff();
        }
        t_active = value;
      }
    }

    public bool HotTracking {
      get {
        return(hot_tracking);
      }
      set {
        hot_tracking = value;
        Redraw();
      }
    }
    public bool HideSelect {
      get {
        return(hide_select);
      }
      set {
        hide_select = value;
        Redraw();
      }
    }

    public event EventTreeNodeTrack TreeNodeTrack {
      add {
        on_track += value;
      }
      remove {
        on_track -= value;
      }
    }
    public CtrlTreeNode NodeTracked {
      get {
        return(n_tracked);
      }
      // Null clears tracking without checks. Otherwise the node must belong to this control and be
      // enabled. DisplayBuild runs before Expose so layout is current, then again to apply any
      // rebuild marked during Expose.
      set {
        CtrlTreeNode a = value;
        if (!Object.ReferenceEquals(n_tracked, a)) {
          if (a != null) {
            if (!Object.ReferenceEquals(this, a.Owner)) {
              throw(new Exception("CtrlTree - Node \"" + a.MyText + "\" not owned by this control"));
            }
            if (!a.IsEnabled) {
              throw(new Exception("CtrlTree - Node \"" + a.MyText + "\" not enabled"));
            }
            DisplayBuild();
            a.Expose();
            DisplayBuild();
          }
          DoTrack(a);
        }
      }
    }

    public event EventTreeNodeSelect TreeNodeSelect {
      add {
        on_select += value;
      }
      remove {
        on_select -= value;
      }
    }
    public CtrlTreeNode NodeSelected {
      get {
        return(n_selected);
      }
      // Same contract as NodeTracked: null clears the selection, and a foreign or disabled node
      // throws before anything changes.
      set {
        CtrlTreeNode a = value;
        if (!Object.ReferenceEquals(n_selected, a)) {
          if (a != null) {
            if (!Object.ReferenceEquals(this, a.Owner)) {
              throw(new Exception("CtrlTree - Node \"" + a.MyText + "\" not owned by this control"));
            }
            if (!a.IsEnabled) {
              throw(new Exception("CtrlTree - Node \"" + a.MyText + "\" not enabled"));
            }
            DisplayBuild();
            a.Expose();
            DisplayBuild();
          }
          DoSelect(a);
        }
      }
    }

    public event EventTreeNodeClick TreeNodeClick {
      add {
        on_click += value;
      }
      remove {
        on_click -= value;
      }
    }

    public event EventTreeNodeDoor TreeNodeDoor {
      add {
        on_door += value;
      }
      remove {
        on_door -= value;
      }
    }

    public event EventTreeNodeCheck TreeNodeCheck {
      add {
        on_check += value;
      }
      remove {
        on_check -= value;
      }
    }

    public event EventTreeScrolled TreeScrolled {
      add {
        on_scrolled += value;
      }
      remove {
        on_scrolled -= value;
      }
    }

    public bool UseVisualStyleBackColor {
      get {
        return(v_s_back);
      }
      set {
        v_s_back = value;
        Redraw();
      }
    }

    /// <summary>
    /// Not nested: a single Resume ends any number of Suspend calls.
    /// </summary>
    public void Suspend() {
      suspended = true;
    }
    /// <summary>
    /// Flushes pending layout first and then the repaint, since drawing relies on the laid-out
    /// areas and scroll range.
    /// </summary>
    public void Resume() {
      suspended = false;
      DisplayBuild();
      DisplayDraw();
    }

    /// <summary>
    /// Only the outermost lock clears tracking and the tip; inner locks just count.
    /// </summary>
    public void MouseLockOn() {
      if (mouse_lock == 0) {
        MouseOff();
      }
      mouse_lock++;
    }
    /// <summary>
    /// When the last lock is released, the pointer is re-read so tracking matches where the mouse
    /// now is.
    /// </summary>
    public void MouseLockOff() {
      mouse_lock--;
      if (mouse_lock == 0) {
        MouseRefresh();
      }
    }
    /// <summary>
    /// The pointer counts as inside only when it is in the client area and not over a child control
    /// such as a scroll bar.
    /// </summary>
    public void MouseRefresh() {
      bool a = false;
      Point p = PointToClient(Cursor.Position);
      if (ClientRectangle.Contains(p) && GetChildAtPoint(p) == null) {
        a = true;
      }
      if (a) {
        MouseOn(p.X, p.Y);
      } else {
        MouseOff();
      }
    }

    /// <summary>
    /// Takes client coordinates and returns the node drawn under them, or null. The same variables
    /// are rewritten to tree coordinates; with VPos (0,40), y=10 becomes 50.
    /// </summary>
    public CtrlTreeNode HitTest(ref int x, ref int y) {
      CtrlTreeNode n = TestMap(x, y);
      x = x + VPos.X;
      y = y + VPos.Y;
      return(n);
    }

    /// <summary>
    /// Scrolls just enough to show the node's own area; BringIntoViewAll uses AreaAll instead, and
    /// BringIntoViewY adjusts only the vertical offset.
    /// </summary>
    public void BringIntoView(CtrlTreeNode n) {
      if (n != null) {
        if (!Object.ReferenceEquals(this, n.Owner)) {
          throw(new Exception("CtrlTree - Node \"" + n.MyText + "\" not owned by this control"));
        }
        DisplayBuild();
        n.Expose();
        DisplayBuild();
        ViewArea(n.Area);
      }
    }
    public void BringIntoViewAll(CtrlTreeNode n) {
      if (n != null) {
        if (!Object.ReferenceEquals(this, n.Owner)) {
          throw(new Exception("CtrlTree - Node \"" + n.MyText + "\" not owned by this control"));
        }
        DisplayBuild();
        n.Expose();
        DisplayBuild();
        ViewArea(n.AreaAll);
      }
    }
    public void BringIntoViewY(CtrlTreeNode n) {
      if (n != null) {
        if (!Object.ReferenceEquals(this, n.Owner)) {
          throw(new Exception("CtrlTree - Node \"" + n.MyText + "\" not owned by this control"));
        }
        DisplayBuild();
        n.Expose();
        DisplayBuild();
        ViewY(n.Area);
      }
    }
    /// <summary>
    /// Simulates a click at offset (x,y) inside the node's area. The view is scrolled to that
    /// point, the node is tracked and selected, and a draw is forced. TreeNodeClick then gets the
    /// node rectangle in client coordinates and the offset as passed, without the door or check
    /// handling that MouseHit does.
    /// </summary>
    public void ClickNode(CtrlTreeNode n, int x, int y, MouseButtons b) {
      if (n != null) {
        if (!Object.ReferenceEquals(this, n.Owner)) {
          throw(new Exception("CtrlTree - Node \"" + n.MyText + "\" not owned by this control"));
        }
        if (!n.IsEnabled) {
          throw(new Exception("CtrlTree - Node \"" + n.MyText + "\" not enabled"));
        }
        DisplayBuild();
        n.Expose();
        DisplayBuild();
        ViewArea((new Rectangle(n.Area.X + x, n.Area.Y + y, 1, 1)));
        if (!Object.ReferenceEquals(n_tracked, n)) {
          DoTrack(n);
        }
        if (!Object.ReferenceEquals(n_selected, n)) {
          DoSelect(n);
        }
        DisplayDraw();
        if (on_click != null) {
          Rectangle r = n.Area;
          r.Offset(-VPos.X, -VPos.Y);
          Point p = new Point(x, y);
          on_click(n, r, p, b);
        }
      }
    }

    /// <summary>
    /// Left empty because Tree_Paint covers the whole client area itself.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs pevent) {
    }

    /// <summary>
    /// Composes everything off-screen and copies it to the screen in one DrawImage call. The order
    /// is the control background, color_back over the viewport, then (unless suspended) back tile,
    /// back stretch, the tree, fore tile and fore stretch. The result is blended with half alpha
    /// when the control is disabled.
    /// </summary>
    void Tree_Paint(object sender, PaintEventArgs e) {
      int w;
      int h;
      w = ClientSize.Width;
      h = ClientSize.Height;
      Bitmap img_frame = new Bitmap(w, h);
      Graphics g_frame = Graphics.FromImage(img_frame);

      if (Application.RenderWithVisualStyles && v_s_back) {
        VisualStyleRenderer v_render;
        v_render = new VisualStyleRenderer(VisualStyleElement.Tab.Body.Normal);
        v_render.DrawBackground(g_frame, new Rectangle(0, 0, w, h));
      } else {
        Brush b_back_control = new SolidBrush(BackColor);
        g_frame.FillRectangle(b_back_control, 0, 0, w, h);
        b_back_control.Dispose();
      }
      Brush b_back_client = new SolidBrush(color_back);
      g_frame.FillRectangle(b_back_client, 0, 0, VSize.Width, VSize.Height);
      b_back_client.Dispose();
      if (!suspended) {
        Bitmap img_tree = new Bitmap(VSize.Width, VSize.Height);
        Graphics g_tree = Graphics.FromImage(img_tree);

        if (i_back_tile != null) {
          DrawTile(g_tree, VSize, i_back_tile);
        }
        if (i_back_stretch != null) {
          DrawStretch(g_tree, VSize, i_back_stretch);
        }
        CtrlTreeNode n_identify = null;
        CtrlTreeNode n_highlight = null;
        if (hot_tracking) {
          n_identify = n_tracked;
        }
        if (!hide_select) {
          n_highlight = n_selected;
        }
        VMap = new object[VSize.Height];
        Bitmap tree_temp = Root.Paint(VPos, VSize, draw_style, show_lines, color_back, color_line, VMap, n_identify, n_highlight);
        g_tree.DrawImage(tree_temp, 0, 0);
        tree_temp.Dispose();

        if (i_fore_tile != null) {
          DrawTile(g_tree, VSize, i_fore_tile);
        }
        if (i_fore_stretch != null) {
          DrawStretch(g_tree, VSize, i_fore_stretch);
        }
        g_tree.Dispose();
        // Identity matrix except Matrix33, the alpha scale, which fades the tree layer when
        // Enabled is false.
        ColorMatrix cM = new ColorMatrix();
        cM.Matrix00 = 1.0F;
        cM.Matrix11 = 1.0F;
        cM.Matrix22 = 1.0F;
        if (Enabled) {
          cM.Matrix33 = 1.0F;
        } else {
          cM.Matrix33 = 0.5F;
        }
        cM.Matrix44 = 1.0F;
        ImageAttributes iA = new ImageAttributes();
        iA.SetColorMatrix(cM, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
        g_frame.DrawImage(img_tree, new Rectangle(0, 0, VSize.Width, VSize.Height), 0, 0, VSize.Width, VSize.Height, GraphicsUnit.Pixel, iA);
        iA.Dispose();
        img_tree.Dispose();
      }
      g_frame.Dispose();
      e.Graphics.DrawImage(img_frame, 0, 0);
      img_frame.Dispose();
    }

    void Tree_Resize(object sender, EventArgs e) {
      Size s = ClientSize;
      // Zero-size client areas are skipped, so scroll bar bounds are never computed from an empty
      // size.
      if (s.Width != 0 && ClientSize.Height != 0) {
        ScrollResize();
        Redraw();
        if (on_scrolled != null) {
          on_scrolled();
        }
      }
    }
    void Tree_DoubleClick(object sender, EventArgs e) {
      t_popup.DisplayOff();
    }
    void Tree_MouseMove(object sender, MouseEventArgs e) {
      if (mouse_lock == 0) {
        if (e.X != x_mouse || e.Y != y_mouse) {
          MouseOn(e.X, e.Y);
        }
      }
    }
    void Tree_MouseDown(object sender, MouseEventArgs e) {
      if (mouse_lock == 0) {
        MouseHit(e.X, e.Y, e.Button);
        if (!Focused) {
          Focus();
        }
      }
    }
    void Tree_MouseLeave(object sender, EventArgs e) {
      if (mouse_lock == 0) {
        MouseOff();
      }
    }
    void Tree_MouseWheel(object sender, MouseEventArgs e) {
      if (Focused && ScrollV.Visible) {
        int o;
        // Delta is 120 per notch; with three lines per notch, one notch gives o=3 and i=24 pixels.
        // The new value is clamped to 0..content height minus viewport height.
        o = e.Delta * SystemInformation.MouseWheelScrollLines / 120;
        if (o != 0) {
          int i;
          int v;
          Size s;
          i = o * 8;
          v = ScrollV.Value - i;
          s = Root.AreaAll.Size;
          if (v < 0) {
            v = 0;
          }
          if (v > s.Height - ScrollV.Size.Height) {
            v = s.Height - ScrollV.Size.Height;
          }
          if (ScrollV.Value != v) {
            ScrollV.Value = v;
          }
        }
      }
    }
    void Tree_FontChanged(object sender, EventArgs e) {
      // For example, an initial size of 8.25 and a new size of 16.5 give a scale of 2.0, which is
      // passed to Root.Scale.
      font_scale = Math.Max(Math.Min(Font.Size / font_size, 10.0F), 0.1F);
      Root.Scale(font_scale);
    }

    /// <summary>
    /// Both bars mirror their value into VPos, repaint and raise TreeScrolled; ViewX, ViewY and
    /// ScrollResolve reach this path by assigning Value.
    /// </summary>
    void ScrollV_ValueChanged(object sender, EventArgs e) {
      VPos.Y = ScrollV.Value;
      Redraw();
      if (on_scrolled != null) {
        on_scrolled();
      }
    }
    void ScrollH_ValueChanged(object sender, EventArgs e) {
      VPos.X = ScrollH.Value;
      Redraw();
      if (on_scrolled != null) {
        on_scrolled();
      }
    }

    /// <summary>
    /// Handed to Root as its rebuild callback; both flags are set so a suspended control catches up
    /// fully on Resume.
    /// </summary>
    void Rebuild() {
      dirty_build = true;
      dirty_draw = true;
      if (!suspended) {
        DisplayBuild();
        DisplayDraw();
      }
    }
    void Redraw() {
      dirty_draw = true;
      if (!suspended) {
        DisplayDraw();
      }
    }
    /// <summary>
    /// NewDoor and NewCheck are Root's per-node callbacks, forwarded unchanged to TreeNodeDoor and
    /// TreeNodeCheck subscribers.
    /// </summary>
    void NewDoor(CtrlTreeNode n) {
      if (on_door != null) {
        on_door(n);
      }
    }
    void NewCheck(CtrlTreeNode n) {
      if (on_check != null) {
        on_check(n);
      }
    }

    /// <summary>
    /// Lays copies left to right from the origin and starts a new row once X passes the width,
    /// ending once Y passes the height. With a 100-pixel-wide bitmap and a width of 250, copies
    /// land at 0, 100 and 200.
    /// </summary>
    void DrawTile(Graphics the_graphics, Size the_size, Bitmap the_bitmap) {
      int X;
      int Y;
      bool done;
      X = 0;
      Y = 0;
      done = false;
      do {
        the_graphics.DrawImage(the_bitmap, X, Y);
        X = X + the_bitmap.Width;
        if (X > the_size.Width) {
          X = 0;
          Y = Y + the_bitmap.Height;
          if (Y > the_size.Height) {
            done = true;
          }
        }
      } while (!done);
    }
    /// <summary>
    /// Fits the bitmap inside the viewport keeping its aspect ratio, then centres it. For a 400x200
    /// viewport and a 100x100 bitmap, AB=1 is not above AX=2, giving 200x200 at (100,0).
    /// </summary>
    void DrawStretch(Graphics the_graphics, Size the_size, Bitmap the_bitmap) {
      float AX;
      float AB;
      int IW;
      int IH;
      int IX;
      int IY;

      AX = (float)the_size.Width / (float)the_size.Height;
      AB = (float)the_bitmap.Width / (float)the_bitmap.Height;
      if (AB > AX) {
        IW = the_size.Width;
        IH = (int)((float)the_size.Width / AB);
      } else {
        IW = (int)((float)the_size.Height * AB);
        IH = the_size.Height;
      }
      IX = (the_size.Width - IW) / 2;
      IY = (the_size.Height - IH) / 2;
      the_graphics.DrawImage(the_bitmap, new Rectangle(IX, IY, IW, IH));
    }

    /// <summary>
    /// Vertical first, then horizontal; each side moves the scroll offset only as much as needed.
    /// </summary>
    void ViewArea(Rectangle a) {
      ViewY(a);
      ViewX(a);
    }
    /// <summary>
    /// When the rectangle is wider than the viewport, the second test wins and the left edge stays
    /// visible. Width 300, Left 50, Right 500, VPos.X 0: first 200, then 50.
    /// </summary>
    void ViewX(Rectangle a) {
      if (VPos.X < a.Right - VSize.Width) {
        VPos.X = a.Right - VSize.Width;
      }
      if (VPos.X > a.Left) {
        VPos.X = a.Left;
      }
      if (ScrollH.Value != VPos.X) {
        ScrollH.Value = VPos.X;
      }
    }
    /// <summary>
    /// Same rule vertically: the top edge wins when the rectangle is taller than the viewport.
    /// </summary>
    void ViewY(Rectangle a) {
      if (VPos.Y < a.Bottom - VSize.Height) {
        VPos.Y = a.Bottom - VSize.Height;
      }
      if (VPos.Y > a.Top) {
        VPos.Y = a.Top;
      }
      if (ScrollV.Value != VPos.Y) {
        ScrollV.Value = VPos.Y;
      }
    }

    /// <summary>
    /// Hover handling. A node counts only when it is enabled and the pointer is at least
    /// SizeOfIndent pixels to the right of its area's left edge.
    /// </summary>
    void MouseOn(int x, int y) {
      CtrlTreeNode n;
      x_mouse = x;
      y_mouse = y;
      t_popup.DisplayOff();
      if (!suspended) {
        n = TestMap(x, y);
        if (n != null) {
          int i;
          int dx;
          i = Root.SizeOfIndent;
          dx = x + VPos.X - n.Area.X;
          if (!n.IsEnabled) {
            n = null;
          } else if (dx < i) {
            n = null;
          }
        }
        if (!Object.ReferenceEquals(n_tracked, n)) {
          DoTrack(n);
        }
        ResolveTip();
      }
    }
    void MouseOff() {
      x_mouse = -1;
      y_mouse = -1;
      t_popup.DisplayOff();
      if (!suspended) {
        if (n_tracked != null) {
          DoTrack(null);
        }
      }
    }
    /// <summary>
    /// Button-down handling. A press inside the door box of a node with children toggles expansion
    /// even if the node is disabled or in the indent strip; expanding scrolls the whole subtree
    /// into view. Only then are disabled nodes and indent hits dropped. The surviving node is
    /// scrolled into view, tracked and selected, and its check box may be toggled.
    /// </summary>
    void MouseHit(int x, int y, MouseButtons b) {
      CtrlTreeNode n;
      x_mouse = x;
      y_mouse = y;
      t_popup.DisplayOff();
      if (!suspended) {
        n = TestMap(x, y);
        if (n != null) {
          int i;
          int j;
          int dx;
          int dy;

          i = Root.SizeOfIndent;
          j = Root.SizeOfDoor;
          dx = x + VPos.X - n.Area.X;
          dy = y + VPos.Y - n.Area.Y;
          if (n.NodeCount > 0) {
            int xl;
            int xt;

            xl = 2;
            // The door box is SizeOfDoor square at dx 2, centred vertically: height 20 and door 9
            // give xt=7, so it spans dy 7..16 and dx 2..11.
            xt = n.Area.Height / 2 + 1 - j / 2;
            if (dx >= xl && dx <= xl + j && dy >= xt && dy <= xt + j) {
              n.IsExpanded = !n.IsExpanded;
              if (n.IsExpanded) {
                ViewArea(n.AreaAll);
              }
            }
          }
          if (!n.IsEnabled) {
            n = null;
          } else if (dx < i) {
            n = null;
          }
        }
        if (!Object.ReferenceEquals(n_tracked, n)) {
          DoTrack(n);
        }
        if (n != null) {
          int a;
          int j;
          int dx;
          int dy;

          a = Root.SizeOfIndent;
          j = Root.SizeOfCheck;
          dx = x + VPos.X - n.Area.X;
          dy = y + VPos.Y - n.Area.Y;
          ViewArea(n.Area);
          if (!Object.ReferenceEquals(n_selected, n)) {
            DoSelect(n);
          }
          // The check box sits just past the indent (dx from SizeOfIndent+1) with the same
          // vertical centring, and only the left button toggles it.
          if (b == MouseButtons.Left && n.CheckBox) {
            int xl;
            int xt;

            xl = a + 1;
            xt = n.Area.Height / 2 + 1 - j / 2;
            if (dx >= xl && dx <= xl + j && dy >= xt && dy <= xt + j) {
              n.IsChecked = !n.IsChecked;
            }
          }
          // The rectangle is in client coordinates after any scrolling above, and the point is the
          // press offset inside the node.
          if (on_click != null) {
            Rectangle r = n.Area;
            r.Offset(-VPos.X, -VPos.Y);
            Point p = new Point(dx, dy);
            on_click(n, r, p, b);
          }
        }
        ResolveTip();
      }
    }

    /// <summary>
    /// Looks up the node painted on row y, then confirms the point also lies inside that node's
    /// area in tree coordinates, so points beside a node's text return null.
    /// </summary>
    CtrlTreeNode TestMap(int x, int y) {
      CtrlTreeNode n = null;
      if (VMap != null && y >= 0 && y <= VMap.Length - 1) {
        CtrlTreeNode c;
        c = (CtrlTreeNode)VMap[y];
        if (c != null) {
          if (c.Area.Contains(x + VPos.X, y + VPos.Y)) {
            n = c;
          }
        }
      }
      return(n);
    }

    /// <summary>
    /// Shows a tip only when tips are on, a node is tracked and its tip text is not empty. Scale
    /// and font directives are prefixed to the text, and the popup opens at the screen cursor plus
    /// t_offset.
    /// </summary>
    void ResolveTip() {
      if (t_active && n_tracked != null) {
        string t;
        t = n_tracked.MyTip;
        if (t.Length > 0) {
          t = "~Scale," + MyConvert.ToString(font_scale) + "~~Font," + n_tracked.FontName + "," + n_tracked.FontSize.ToString() + ",false,false,false~" + t;
          t_popup.DisplayTimer(true, (Form)TopLevelControl, t, Cursor.Position.X + t_offset, Cursor.Position.Y + t_offset, t_on, t_off);
        }
      }
    }
    /// <summary>
    /// Redraws only when hot tracking makes the change visible, but the event is raised every time,
    /// including with null.
    /// </summary>
    void DoTrack(CtrlTreeNode n) {
      n_tracked = n;
      if (hot_tracking) {
        Redraw();
      }
      if (on_track != null) {
        on_track(n);
      }
    }
    /// <summary>
    /// Likewise redraws only when selection is shown, and always raises TreeNodeSelect.
    /// </summary>
    void DoSelect(CtrlTreeNode n) {
      n_selected = n;
      if (!hide_select) {
        Redraw();
      }
      if (on_select != null) {
        on_select(n);
      }
    }

    /// <summary>
    /// After layout and scroll refit, a tracked or selected node that is no longer owned, exposed
    /// or enabled is cleared, raising its event with null.
    /// </summary>
    void DisplayBuild() {
      if (dirty_build) {
        dirty_build = false;
        Root.Layout();
        ScrollResolve();
        if (n_tracked != null) {
          if (!Object.ReferenceEquals(this, n_tracked.Owner) || !n_tracked.IsExposed || !n_tracked.IsEnabled) {
            DoTrack(null);
          }
        }
        if (n_selected != null) {
          if (!Object.ReferenceEquals(this, n_selected.Owner) || !n_selected.IsExposed || !n_selected.IsEnabled) {
            DoSelect(null);
          }
        }
      }
    }
    /// <summary>
    /// Invalidate(false) leaves child controls alone, and Update paints at once instead of waiting
    /// for the message loop.
    /// </summary>
    void DisplayDraw() {
      if (dirty_draw) {
        dirty_draw = false;
        t_popup.DisplayOff();
        Invalidate(false);
        Update();
      }
    }

    /// <summary>
    /// Bars sit along the right and bottom edges, leaving the corner free. A 300x200 client with
    /// 17-pixel bars gives a 283x183 viewport.
    /// </summary>
    void ScrollResize() {
      int w;
      int h;
      w = SystemInformation.VerticalScrollBarWidth;
      h = SystemInformation.HorizontalScrollBarHeight;
      ScrollV.SetBounds(ClientSize.Width - w, 0, w, ClientSize.Height - h);
      ScrollH.SetBounds(0, ClientSize.Height - h, ClientSize.Width - w, h);
      VSize.Width = ScrollH.Size.Width;
      VSize.Height = ScrollV.Size.Height;
      ScrollResolve();
    }
    /// <summary>
    /// For each axis, when content exceeds the bar length, the offset is clamped to the largest
    /// scroll. With Maximum at content minus one and LargeChange at the viewport, the top reachable
    /// value equals that clamp: content 500 and bar 183 give 317. Otherwise the offset resets to 0
    /// and the bar is hidden, or only disabled in design mode.
    /// </summary>
    void ScrollResolve() {
      Size n;
      n = Root.AreaAll.Size;
      if (n.Height > ScrollV.Size.Height) {
        int i;

        i = n.Height - ScrollV.Size.Height;
        if (VPos.Y > i) {
          VPos.Y = i;
        }
        // Value is always assigned while the wider of the old and new ranges is in effect, because
        // ScrollBar.Value throws outside Minimum..Maximum.
        if (ScrollV.Maximum < n.Height - 1) {
          ScrollV.Minimum = 0;
          ScrollV.Maximum = n.Height - 1;
          ScrollV.Value = VPos.Y;
        } else {
          ScrollV.Value = VPos.Y;
          ScrollV.Minimum = 0;
          ScrollV.Maximum = n.Height - 1;
        }
        ScrollV.SmallChange = 16;
        ScrollV.LargeChange = ScrollV.Size.Height;
        if (DesignMode) {
          ScrollV.Enabled = true;
        } else {
          ScrollV.Visible = true;
        }
      } else {
        if (VPos.Y > 0) {
          VPos.Y = 0;
        }
        if (DesignMode) {
          ScrollV.Enabled = false;
        } else {
          ScrollV.Visible = false;
        }
        ScrollV.Value = 0;
        ScrollV.Minimum = 0;
        ScrollV.Maximum = 0;
      }
      if (n.Width > ScrollH.Size.Width) {
        int i;

        i = n.Width - ScrollH.Size.Width;
        if (VPos.X > i) {
          VPos.X = i;
        }
        if (ScrollH.Maximum < n.Width - 1) {
          ScrollH.Minimum = 0;
          ScrollH.Maximum = n.Width - 1;
          ScrollH.Value = VPos.X;
        } else {
          ScrollH.Value = VPos.X;
          ScrollH.Minimum = 0;
          ScrollH.Maximum = n.Width - 1;
        }
        ScrollH.SmallChange = 16;
        ScrollH.LargeChange = ScrollH.Size.Width;
        if (DesignMode) {
          ScrollH.Enabled = true;
        } else {
          ScrollH.Visible = true;
        }
       } else {
        if (VPos.X > 0) {
          VPos.X = 0;
        }
        if (DesignMode) {
          ScrollH.Enabled = false;
        } else {
          ScrollH.Visible = false;
        }
        ScrollH.Value = 0;
        ScrollH.Minimum = 0;
        ScrollH.Maximum = 0;
      }
    }
  }
}
