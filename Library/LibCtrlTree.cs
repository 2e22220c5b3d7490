/*
 * Keeps a tree of nodes for a custom tree control and lays them out and paints them. CtrlTreeBase
 * holds the child list and parent link, and pushes indent, tab and scale down to every descendant.
 * CtrlTreeRoot sits at the top: Layout computes every node's rectangle starting from the origin,
 * and Paint renders a view window into a new bitmap. Rebuild, Redraw, NewDoor and NewCheck pass up
 * the parent chain until the root hands them to delegates supplied by the owner. Paint relies on
 * the rectangles set by the last Layout, so layout has to run after any structural change and
 * before painting.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing.Imaging;
using System.Collections;
using System.Drawing.Drawing2D;
using Library;
namespace Library {
	// base abstract class for structural containment
	public abstract class CtrlTreeBase {
		/// <summary>
		/// Horizontal pixels added per nesting level. It starts at CtrlTreeRoot.IndentMin, and the
		/// root's Indent clamps later values to IndentMin..IndentMax.
		/// </summary>
		protected int size_indent;			// depth of indentation per level

		protected int size_door;			// door size
		protected int size_check;			// checkbox size
		/// <summary>
		/// Minimum width of the image column, multiplied by node_scale in NodeArea. Zero means the
		/// column is only as wide as the image.
		/// </summary>
		protected int size_tab;				// tab spacing global

		protected ArrayList the_nodes;		// array of subnodes
		protected CtrlTreeBase the_parent;	// parent node
		protected Rectangle my_area;		// my area for hit detection
		/// <summary>
		/// Covers this node plus every laid-out descendant. Rows hidden or under a collapsed node
		/// add nothing to it.
		/// </summary>
		protected Rectangle my_area_all;	// my area plus my descendants for scroll bar range

		protected float node_scale;			// current local zoom level

		/// <summary>
		/// Door and checkbox sizes are fixed here and are not multiplied by node_scale, unlike
		/// text, image and tab widths.
		/// </summary>
		public CtrlTreeBase(){
			size_indent = CtrlTreeRoot.IndentMin;
			size_door = 8;
			size_check = 10;
			size_tab = 0;

			the_nodes = new ArrayList();
			the_parent = null;
			my_area = Rectangle.Empty;
			my_area_all = Rectangle.Empty;
			node_scale = 1.0f;
		}

		public int SizeOfIndent {
			get {
				return size_indent;
			}
		}
		/// <summary>
		/// Recurses through the whole subtree. The base version triggers no Rebuild; the root
		/// override adds a single one after all descendants are updated.
		/// </summary>
		protected virtual void SetIndent(int i){
			size_indent = i;
			foreach(CtrlTreeNode n in the_nodes){
				n.SetIndent(i);
			}
		}

		public int SizeOfDoor {
			get {
				return size_door;
			}
		}
		public int SizeOfCheck {
			get {
				return size_check;
			}
		}
		public int SizeOfTab {
			get {
				return size_tab;
			}
		}
		protected virtual void SetTab(int i){
			size_tab = i;
			foreach(CtrlTreeNode n in the_nodes){
				n.SetTab(i);
			}
		}

		public CtrlTreeBase Parent {
			get {
				return the_parent;
			}
		}
		/// <summary>
		/// Climbs parents until CtrlTreeRoot returns its stored owner. A node that is not attached
		/// to a root yields null, so Track, Select and View do nothing on it.
		/// </summary>
		public virtual CtrlTree Owner {
			get {
				CtrlTree the_owner = null;
				if(the_parent != null) the_owner = the_parent.Owner;
				return the_owner;
			}
		}
		/// <summary>
		/// Compares by reference. A detached node counts as both first and last.
		/// </summary>
		public bool IsFirst {
			get {
				bool is_first = true;
				if(the_parent != null) is_first = object.ReferenceEquals(this, the_parent.the_nodes[0]);
				return is_first;
			}
		}
		public bool IsLast {
			get {
				bool is_last = true;
				if(the_parent != null) is_last = object.ReferenceEquals(this, the_parent.the_nodes[the_parent.the_nodes.Count - 1]);
				return is_last;
			}
		}
		public Rectangle Area {
			get {
				return my_area;
			}
		}
		public Rectangle AreaAll {
			get {
				return my_area_all;
			}
		}

		public float NodeScale {
			get {
				return node_scale;
			}
		}
		protected virtual void SetScale(float s){
			node_scale = s;
			foreach(CtrlTreeNode n in the_nodes){
				n.SetScale(s);
			}
		}

		public int NodeCount {
			get {
				return the_nodes.Count;
			}
		}
		/// <summary>
		/// Removes from the last index downward so the indices still to be removed stay valid.
		/// Rebuild runs once, after every child is detached.
		/// </summary>
		public void NodeClear(){
			int the_max = the_nodes.Count;
			for(int i = the_max; i > 0; i--){
				HookOff(i - 1);
			}
			Rebuild();
		}
		public void NodeAdd(CtrlTreeNode n){
			int idx = the_nodes.Count;
			HookOn(idx, n);
			Rebuild();
		}
		/// <summary>
		/// An index equal to NodeCount appends at the end.
		/// </summary>
		public void NodeInsertAt(int index, CtrlTreeNode n){
			if(index < 0 || index > the_nodes.Count){
				throw new Exception("CtrlTreeBase.NodeInsertAt - invalid index");
			}else{
				HookOn(index, n);
				Rebuild();
			}
		}
		public void NodeRemove(CtrlTreeNode n){
			int the_index = the_nodes.IndexOf(n);
			if(the_index == -1){
				throw new Exception("CtrlTreeBase.NodeRemove - Node \"" + n.MyText + "\" not found");
			}else{
				HookOff(the_index);
				Rebuild();
			}
		}
		public void NodeRemoveAt(int index){
			if(index < 0 || index > the_nodes.Count - 1){
				throw new Exception("CtrlTreeBase.NodeRemoveAt - invalid index");
			}else{
				HookOff(index);
				Rebuild();
			}
		}
		public int NodeIndex(CtrlTreeNode n){
			return the_nodes.IndexOf(n);
		}
		public int NodeIndex(string text){
			return NodeIndex(text, 0);
		}
		/// <summary>
		/// Compares case-insensitively after trimming both strings, so " Foo " matches "foo".
		/// Returns the first match at or after start, or -1. A start at or beyond NodeCount simply
		/// returns -1.
		/// </summary>
		public int NodeIndex(string text, int start){
			int the_index = -1;
			int the_max = the_nodes.Count;
			for(int i = start; i < the_max; i++){
				if(string.Compare(text.Trim(), ((CtrlTreeNode) the_nodes[i]).MyText.Trim(), true) == 0){
					the_index = i;
					break;
				}
			}
			return the_index;
		}
		public CtrlTreeNode this[int index]	{
			get{
				if(index < 0 || index > the_nodes.Count - 1){
					throw new Exception("CtrlTreeBase[] - invalid index");
				}else{
					return (CtrlTreeNode) the_nodes[index];
				}
			}
			// Replaces in place by detaching the old node and hooking the new one into the same
			// slot. Rebuild runs once, after both steps.
			set{
				if(index < 0 || index > the_nodes.Count - 1){
					throw new Exception("CtrlTreeBase[] - invalid index");
				}else{
					HookOff(index);
					HookOn(index, value);
					Rebuild();
				}
			}
		}
		/// <summary>
		/// True when n is this object itself or lies anywhere below it. The search is depth-first
		/// and stops at the first hit.
		/// </summary>
		public bool Contains(CtrlTreeNode n){
			bool result = object.ReferenceEquals(this, n);
			if(!result){
				int the_max = the_nodes.Count;
				for(int i = 0; i < the_max; i++){
					result = ((CtrlTreeNode) the_nodes[i]).Contains(n);
					if(result) break;
				}
			}
			return result;
		}
		/// <summary>
		/// A node that already has a parent is first removed from it, which also rebuilds the old
		/// parent's chain.
		/// </summary>
		protected void HookOn(int index, CtrlTreeNode n){
			if(n.the_parent != null){
				// When moving within the same parent, removing an earlier entry shifts later ones
				// down by one. Example: in [A,B,C], moving A to index 3 gives index 2, so after
				// removal [B,C] it is inserted to give [B,C,A].
				if(object.ReferenceEquals(n.the_parent, this) && the_nodes.IndexOf(n) < index) index--;
				n.the_parent.NodeRemove(n);
			}
			the_nodes.Insert(index, n);
			n.the_parent = this;
			// The new child inherits indent, tab and scale. A node's SetScale also re-measures its
			// text and image.
			n.SetIndent(size_indent);
			n.SetTab(size_tab);
			n.SetScale(node_scale);
		}
		/// <summary>
		/// Only detaches; it does not rebuild. Every public caller follows it with Rebuild.
		/// </summary>
		protected void HookOff(int index){
			((CtrlTreeNode) the_nodes[index]).the_parent = null;
			the_nodes.RemoveAt(index);
		}

		/// <summary>
		/// Stacks children vertically from my_pos. Each child's returned height moves the next
		/// child down, and the width is that of the widest child. Example: child heights 20, 0
		/// (hidden) and 18 place the children at y, y+20 and y+20, for a total of 38.
		/// </summary>
		protected virtual Size NodeArea(Point my_pos, bool hide){
			Size r_size = Size.Empty;
			Point n_pos = my_pos;
			int the_max = the_nodes.Count;
			for(int i = 0; i < the_max; i++){
				CtrlTreeNode n = (CtrlTreeNode) the_nodes[i];
				Size n_size = n.NodeArea(n_pos, hide);
				r_size.Width = Math.Max(r_size.Width, n_size.Width);
				r_size.Height += n_size.Height;
				n_pos.Offset(0, n_size.Height);
			}
			return r_size;
		}
		/// <summary>
		/// Children are painted in order. The loop stops at the first child whose top is at or
		/// below the view bottom, because later siblings lie further down.
		/// </summary>
		protected virtual void NodePaint(Graphics g, Rectangle my_view, int draw_style, bool show_lines, Pen p_lines, Color color_base, ArrayList the_fonts, object[] m, CtrlTreeNode n_tracked, CtrlTreeNode n_selected){
			int the_max = the_nodes.Count;
			for(int i = 0; i < the_max; i++){
				CtrlTreeNode n = (CtrlTreeNode) the_nodes[i];
				if(n.my_area.Top >= my_view.Bottom){
					break;
				}else{
					n.NodePaint(g, my_view, draw_style, show_lines, p_lines, color_base, the_fonts, m, n_tracked, n_selected);
				}
			}
		}
		/// <summary>
		/// These four notifications climb to the root. On a detached subtree they reach a null
		/// parent and are dropped.
		/// </summary>
		protected virtual void Rebuild(){
			if(the_parent != null) the_parent.Rebuild();
		}
		protected virtual void Redraw(){
			if(the_parent != null) the_parent.Redraw();
		}
		protected virtual void NewDoor(CtrlTreeNode n){
			if(the_parent != null) the_parent.NewDoor(n);
		}
		protected virtual void NewCheck(CtrlTreeNode n){
			if(the_parent != null) the_parent.NewCheck(n);
		}
	}
	// top level of structural containment
	public class CtrlTreeRoot : CtrlTreeBase {
		/// <summary>
		/// Public static bounds used by Indent. Changing them affects every tree.
		/// </summary>
		public static int IndentMin = 16;
		public static int IndentMax = 32;

		CtrlTree the_owner;					// owner
		CtrlTreeRootAction do_rebuild;		// callback for rebuild notifications
		CtrlTreeRootAction do_redraw;		// callback for redraw notifications
		CtrlTreeRootNotify new_door;		// callback for expand notifications
		CtrlTreeRootNotify new_check;		// callback for check notifications

		/// <summary>
		/// Any callback may be null. Each override checks for null before invoking it.
		/// </summary>
		public CtrlTreeRoot(CtrlTree the_owner, CtrlTreeRootAction do_rebuild, CtrlTreeRootAction do_redraw, CtrlTreeRootNotify new_door, CtrlTreeRootNotify new_check){
			this.the_owner = the_owner;
			this.do_rebuild = do_rebuild;
			this.do_redraw = do_redraw;
			this.new_door = new_door;
			this.new_check = new_check;
		}
		public override CtrlTree Owner {
			get {
				return the_owner;
			}
		}

		/// <summary>
		/// Example: 40 becomes 32 and 5 becomes 16 with the default bounds.
		/// </summary>
		public void Indent(int i){
			SetIndent(Math.Max(IndentMin, Math.Min(IndentMax, i)));
		}

		public void Tab(int i){
			SetTab(i);
		}

		public void Scale(float s){
			SetScale(s);
		}

		/// <summary>
		/// The root has no row of its own, so my_area stays empty. Its children are laid out from
		/// (0,0), and my_area_all spans the total size of the tree.
		/// </summary>
		public void Layout(){
			my_area = Rectangle.Empty;
			Point n_pos = Point.Empty;
			Size n_size = NodeArea(n_pos, false);
			Size r_size = n_size;
			my_area_all = new Rectangle(n_pos, r_size);
		}
		/// <summary>
		/// v_pos is the view's position in tree coordinates, and nodes subtract it to draw into the
		/// bitmap. The returned bitmap belongs to the caller. color_back reaches nodes as
		/// color_base, and any text background equal to it is left unfilled.
		/// </summary>
		public Bitmap Paint(Point v_pos, Size v_size, int draw_style, bool show_lines, Color color_back, Color color_line, object[] m, CtrlTreeNode n_tracked, CtrlTreeNode n_selected){
			Bitmap r_bmp = new Bitmap(v_size.Width, v_size.Height);
			using (Graphics g = Graphics.FromImage(r_bmp))
			{
				g.SmoothingMode = SmoothingMode.AntiAlias;
				g.InterpolationMode = InterpolationMode.HighQualityBilinear;
				g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
				using (Pen p_lines = new Pen(color_line))
				{
					// Nodes add the fonts they create to this list so that later nodes can reuse
					// them. All of them are disposed once painting ends.
					ArrayList the_fonts = new ArrayList();
					NodePaint(g, new Rectangle(v_pos, v_size), draw_style, show_lines, p_lines, color_back, the_fonts, m, n_tracked, n_selected);
					foreach (Font the_font in the_fonts)
					{
						the_font.Dispose();
					}
					the_fonts.Clear();
				}
			}
			return r_bmp;
		}
		/// <summary>
		/// Each root setter updates the whole subtree first and then asks the owner for one
		/// rebuild.
		/// </summary>
		protected override void SetIndent(int i){
			base.SetIndent(i);
			Rebuild();
		}
		protected override void SetTab(int i){
			base.SetTab(i);
			Rebuild();
		}
		protected override void SetScale(float s){
			base.SetScale(s);
			Rebuild();
		}
		/// <summary>
		/// Where every bubbled Rebuild ends up.
		/// </summary>
		protected override void Rebuild(){
			if(do_rebuild != null) do_rebuild();
		}
		protected override void Redraw(){
			if(do_redraw != null) do_redraw();
		}
		protected override void NewDoor(CtrlTreeNode n){
			if(new_door != null) new_door(n);
		}
		protected override void NewCheck(CtrlTreeNode n){
			if(new_check != null) new_check(n);
		}
	}
	// structural containment element
	public class CtrlTreeNode : CtrlTreeBase {
		/// <summary>
		/// Visibility, enablement and expansion all feed NodeArea and NodePaint. An invisible or
		/// collapsed node hides its whole subtree.
		/// </summary>
		private bool is_visible;								// visible flag (allows hit detection)
		private bool is_enabled;								// enabled flag (allows hit detection)
		private bool is_expanded;								// expanded flag (allows hit detection)

		private bool check_box;									// checkbox flag
		private bool is_checked;								// checked flag

		private Bitmap my_image;								// image assigned to this node
		private string my_text;									// text assigned to this node
		private string my_tip;									// tooltip assigned to this node
		private Size size_image;								// size of image assigned to this node
		private Size size_text;									// size of text assigned to this node
		private string font_name;								// font name used for text
		private int font_size;									// font size used for text
		private bool font_bold;									// font bold flag for text
		private bool font_italic;								// font italic flag for text
		private bool font_under;								// font underline flag for text
		private bool font_strike;								// font strikethru flag for text
		private Color color_back;								// text background color
		private Color color_text;								// text foreground color

		/// <summary>
		/// Never read by this code. Its value is left to the caller.
		/// </summary>
		public object Tag;										// tag available for the user code

		public CtrlTreeNode(){
			Reset();
		}
		public CtrlTreeNode(string text){
			Reset();
			MyText = text;
		}
		public CtrlTreeNode(string text, object tag){
			Reset();
			MyText = text;
			Tag = tag;
		}
		/// <summary>
		/// Copies display state but not children, parent or Tag. The image is cloned into a new
		/// Bitmap because this node disposes the image it holds. The node is still detached here,
		/// so the setters' notifications go nowhere.
		/// </summary>
		public CtrlTreeNode(CtrlTreeNode n){
			Reset();
			IsVisible = n.IsVisible;
			IsEnabled = n.IsEnabled;
			IsExpanded = n.IsExpanded;
			CheckBox = n.CheckBox;
			IsChecked = n.IsChecked;
			Bitmap n_image = n.MyImage;
			if(n_image != null){
				MyImage = new Bitmap(n_image);
			}
			MyText = n.MyText;
			MyTip = n.MyTip;
			FontName = n.FontName;
			FontSize = n.FontSize;
			FontBold = n.FontBold;
			FontItalic = n.FontItalic;
			FontUnder = n.FontUnder;
			FontStrike = n.FontStrike;
			ColorOfBack = n.ColorOfBack;
			ColorOfText = n.ColorOfText;
		}
		/// <summary>
		/// Disposes the image the node owns when the node is finalized.
		/// </summary>
		~CtrlTreeNode(){
			if(my_image != null){
				my_image.Dispose();
			}
		}
		public bool IsVisible {
			get {
				return is_visible;
			}
			set {
				if(is_visible != value){
					is_visible = value;
					Rebuild();
				}
			}
		}
		public bool IsEnabled {
			get {
				return is_enabled;
			}
			set {
				if(is_enabled != value){
					is_enabled = value;
					Rebuild();
				}
			}
		}
		/// <summary>
		/// A rebuild is needed only when there are children whose layout changes. NewDoor is
		/// reported for every change, even on a leaf.
		/// </summary>
		public bool IsExpanded {
			get {
				return is_expanded;
			}
			set {
				if(is_expanded != value){
					is_expanded = value;
					if(the_nodes.Count > 0) Rebuild();
					NewDoor(this);
				}
			}
		}
		/// <summary>
		/// Reflects the last layout: it is false before the first Layout, when the node is
		/// invisible, or under a collapsed ancestor.
		/// </summary>
		public bool IsExposed {
			get {
				return !my_area.IsEmpty;
			}
		}
		public bool IsTracked {
			get {
				bool is_tracked = false;
				CtrlTree the_owner = Owner;
				if(the_owner != null){
					is_tracked = object.ReferenceEquals(this, the_owner.NodeTracked);
				}
				return is_tracked;
			}
		}
		public bool IsSelected {
			get {
				bool is_selected = false;
				CtrlTree the_owner = Owner;
				if(the_owner != null){
					is_selected = object.ReferenceEquals(this, the_owner.NodeSelected);
				}
				return is_selected;
			}
		}
		public bool CheckBox {
			get {
				return check_box;
			}
			set {
				if(check_box != value){
					check_box = value;
					Redraw();
				}
			}
		}
		/// <summary>
		/// A redraw happens only when the box is shown, but NewCheck fires for every change.
		/// </summary>
		public bool IsChecked {
			get {
				return is_checked;
			}
			set {
				if(is_checked != value){
					is_checked = value;
					if(check_box) Redraw();
					NewCheck(this);
				}
			}
		}
		/// <summary>
		/// The node takes ownership: the previous image is disposed when replaced, so the caller
		/// must not keep using it. When the scaled size is unchanged (for example 16x16 replaced by
		/// another 16x16), only a redraw is requested. Any size change, including to or from null,
		/// rebuilds.
		/// </summary>
		public Bitmap MyImage {
			get {
				return my_image;
			}
			set {
				if(!object.ReferenceEquals(my_image, value)){
					int old_width = 0;
					int old_height = 0;
					int new_width = 0;
					int new_height = 0;
					if(my_image != null){
						old_width = size_image.Width;
						old_height = size_image.Height;
						my_image.Dispose();
					}
					my_image = value;
					Measure();
					if(my_image != null){
						new_width = size_image.Width;
						new_height = size_image.Height;
					}
					if(new_width == old_width && new_height == old_height){
						Redraw();
					}else{
						Rebuild();
					}
				}
			}
		}
		/// <summary>
		/// The remeasure and rebuild happen only when the text changes, but the tip is overwritten
		/// on every assignment. A custom tip therefore has to be set after MyText.
		/// </summary>
		public string MyText {
			get {
				return my_text;
			}
			set {
				if(my_text != value){
					my_text = value;
					Measure();
					Rebuild();
				}
				MyTip = value; // show any way
			}
		}
		public string MyTip {
			get {
				return my_tip;
			}
			set {
				my_tip = value;
			}
		}
		public Size SizeOfImage {
			get {
				return size_image;
			}
		}
		public Size SizeOfText {
			get {
				return size_text;
			}
		}
		public string FontName {
			get {
				return font_name;
			}
			set {
				if(font_name != value){
					font_name = value;
					Measure();
					Rebuild();
				}
			}
		}
		public int FontSize {
			get {
				return font_size;
			}
			// Clamped to 10..40 before comparison: 8 becomes 10 and 50 becomes 40.
			set {
				int fsize = value;
				if(fsize < 10) fsize = 10;
				if(fsize > 40) fsize = 40;
				if(font_size != fsize){
					font_size = fsize;
					Measure();
					Rebuild();
				}
			}
		}
		public bool FontBold {
			get {
				return font_bold;
			}
			set {
				if(font_bold != value){
					font_bold = value;
					Measure();
					Rebuild();
				}
			}
		}
		public bool FontItalic {
			get {
				return font_italic;
			}
			set {
				if(font_italic != value){
					font_italic = value;
					Measure();
					Rebuild();
				}
			}
		}
		public bool FontUnder {
			get {
				return font_under;
			}
			set {
				if(font_under != value){
					font_under = value;
					Measure();
					Rebuild();
				}
			}
		}
		public bool FontStrike {
			get {
				return font_strike;
			}
			set {
				if(font_strike != value){
					font_strike = value;
					Measure();
					Rebuild();
				}
			}
		}
		public Color ColorOfBack {
			get {
				return color_back;
			}
			set {
				if(color_back != value){
					color_back = value;
					Redraw();
				}
			}
		}
		public Color ColorOfText {
			get {
				return color_text;
			}
			set {
				if(color_text != value){
					color_text = value;
					Redraw();
				}
			}
		}
		protected override void SetScale(float s){
			base.SetScale(s);
			Measure();
		}
		/// <summary>
		/// Makes this node visible and expands each ancestor node, recursing upward. It stops at
		/// any node that is already exposed, judged by the last layout.
		/// </summary>
		public void Expose(){
			if(!IsExposed){
				IsVisible = true;
				if(Parent as CtrlTreeNode != null){
					CtrlTreeNode p_node = (CtrlTreeNode) Parent;
					p_node.IsExpanded = true;
					p_node.Expose();
				}
			}
		}
		public void Track(){
			CtrlTree the_owner = Owner;
			if(the_owner != null){
				the_owner.NodeTracked = this;
			}
		}
		public void Select(){
			CtrlTree the_owner = Owner;
			if(the_owner != null){
				the_owner.NodeSelected = this;
			}
		}
		public void View(){
			CtrlTree the_owner = Owner;
			if(the_owner != null){
				the_owner.BringIntoView(this);
			}
		}
		public void ViewAll(){
			CtrlTree the_owner = Owner;
			if(the_owner != null){
				the_owner.BringIntoViewAll(this);
			}
		}
		public void ViewY(){
			CtrlTree the_owner = Owner;
			if(the_owner != null){
				the_owner.BringIntoViewY(this);
			}
		}
		public void Click(int x, int y, MouseButtons b){
			CtrlTree the_owner = Owner;
			if(the_owner != null){
				the_owner.ClickNode(this, x, y, b);
			}
		}
		/// <summary>
		/// Restores the same font and colour values as Reset. It measures and rebuilds only when at
		/// least one of them differed.
		/// </summary>
		public void Defaults(){
			string f_name = "Microsoft Sans Serif";
			int f_size = 12;
			bool f_bold = false;
			bool f_italic = false;
			bool f_under = false;
			bool f_strike = false;
			Color c_back = Color.FromKnownColor(KnownColor.Window);
			Color c_text = Color.FromKnownColor(KnownColor.WindowText);
			if(font_name != f_name || font_size != f_size || font_bold != f_bold || font_italic != f_italic || font_under != f_under || font_strike != f_strike || color_back != c_back || color_text != c_text){
				font_name = f_name;
				font_size = f_size;
				font_bold = f_bold;
				font_italic = f_italic;
				font_under = f_under;
				font_strike = f_strike;
				color_back = c_back;
				color_text = c_text;
				Measure();
				Rebuild();
			}
		}
		/// <summary>
		/// Assigns fields directly, without Measure or notifications. Constructors call it before
		/// setting anything else.
		/// </summary>
		private void Reset(){
			is_visible = true;						// default to visible
			is_enabled = true;						// default to enabled
			is_expanded = true;						// default to expanded

			check_box = false;
			is_checked = false;

			my_image = null;						// default to no image
			my_text = string.Empty;					// default to no text
			my_tip = string.Empty;					// default to no tip
			size_image = Size.Empty;				// default to no image size
			size_text = Size.Empty;					// default to no text size
			font_name = "Microsoft Sans Serif";		// font name default
			font_size = 12;							// font size default
			font_bold = false;						// font bold default
			font_italic = false;					// font italic default
			font_under = false;						// font underline default
			font_strike = false;					// font strikethru default
			color_back = Color.FromKnownColor(KnownColor.Window);		// text background default
			color_text = Color.FromKnownColor(KnownColor.WindowText);	// text foreground default
			Tag = null;								// tag available for the user code
		}
		/// <summary>
		/// Height is 120% of the scaled pixel size, even for empty text. Example: size 12 at scale
		/// 1.5 gives 18 px and a height of 21. Width comes from MeasureString on a throwaway 1x1
		/// bitmap's Graphics and is 0 when the text is empty. The image size is scaled the same way
		/// and truncated.
		/// </summary>
		protected void Measure(){
			float s = node_scale;
			int tsize = (int) (font_size * s);
			int w_text = 0;
			int h_text = tsize;
			h_text = h_text * 120 / 100; // leading percent of full em
			if(my_text.Length > 0){
				using(Bitmap the_bmp = new Bitmap(1, 1))
				using(Graphics the_grp = Graphics.FromImage(the_bmp)){
					FontStyle the_style = FontStyle.Regular;
					if(font_bold) the_style |= FontStyle.Bold;
					if(font_italic) the_style |= FontStyle.Italic;
					if(font_under) the_style |= FontStyle.Underline;
					if(font_strike) the_style |= FontStyle.Strikeout;
					using(Font the_font = new Font(font_name, tsize, the_style, GraphicsUnit.Pixel)){
						w_text = the_grp.MeasureString(my_text, the_font).ToSize().Width;
					}
				}
			}
			size_text = new Size(w_text, h_text);
			if(my_image == null){
				size_image = Size.Empty;
			}else{
				size_image = new Size((int) (my_image.Width * s), (int) (my_image.Height * s));
			}
		}
		/// <summary>
		/// The fill is always opaque white. Alpha only fades the 2-pixel grey shadow on the bottom
		/// and right and the black outline.
		/// </summary>
		protected void DrawBox(Graphics g, Rectangle r, float alpha){
			using(Brush b = new SolidBrush(Color.FromArgb(255, 255, 255))){
				g.FillRectangle(b, r); // fill with white
			}
			using(Pen p = new Pen(Color.FromArgb((int) (255.0f * alpha), 180, 180, 180), 2.0f)){
				// draw off shadow lines
				g.DrawLine(p, r.Left + 1, r.Bottom - 1, r.Right - 1, r.Bottom - 1);
				g.DrawLine(p, r.Right - 1, r.Top + 1, r.Right - 1, r.Bottom - 1);
			}
			using(Pen p = new Pen(Color.FromArgb((int) (255.0f * alpha), 0, 0, 0))){
				g.DrawRectangle(p, r); // outline with black
			}
		}
		protected void DrawPoly(Graphics g, Point[] p, float alpha){
			using(Brush b = new SolidBrush(Color.FromArgb(255, 255, 255))){
				g.FillPolygon(b, p); // fill with white
			}
			using(Pen p_draw = new Pen(Color.FromArgb((int) (255.0f * alpha), 128, 128, 128))){
				g.DrawPolygon(p_draw, p); // outline with grey
			}
		}
		protected void FillPoly(Graphics g, Point[] p, float alpha){
			using(Brush b = new SolidBrush(Color.FromArgb((int) (255.0f * alpha), 0, 0, 0))){
				g.FillPolygon(b, p); // fill with black
			}
		}
		/// <summary>
		/// An invisible node forces hide for its whole subtree, so every descendant gets an empty
		/// area. Row width is indent + checkbox (size_check+2) + image column + text width.
		/// Example: indent 16, a checkbox, no image, tab 0 and text 50x14 give 16+12+0+50 = 78 wide
		/// and max(12,14) = 14 high.
		/// </summary>
		protected override Size NodeArea(Point my_pos, bool hide){
			Size r_size = Size.Empty;
			if(!is_visible) hide = true;
			if(hide){
				my_area = Rectangle.Empty;
			}else{
				// my area
				int a_width = 0;
				int a_height = 0;
				a_width += size_indent;
				if(check_box){
					a_width += 1 + size_check + 1;
					a_height = Math.Max(a_height, 1 + size_check + 1);
				}
				int w_tab = (int) (size_tab * node_scale);
				if(my_image != null){
					a_width += Math.Max(w_tab, 1 + size_image.Width + 1);
					a_height = Math.Max(a_height, 1 + size_image.Height + 1);
				}else{
					a_width += w_tab;
				}
				a_width += size_text.Width;
				a_height = Math.Max(a_height, size_text.Height);
				r_size = new Size(a_width, a_height);
				my_area = new Rectangle(my_pos, r_size);
			}
			// Collapsing keeps this row but hides every descendant.
			if(!is_expanded) hide = true;
			// child area
			Point n_pos = my_pos;
			// Children start one indent to the right, directly below this row.
			n_pos.Offset(size_indent, r_size.Height);
			Size n_size = base.NodeArea(n_pos, hide);
			// With no visible children, my_area_all equals my_area; that is empty when this node
			// itself is hidden.
			if(!n_size.IsEmpty){
				r_size.Width = Math.Max(r_size.Width, size_indent + n_size.Width);
				r_size.Height += n_size.Height;
				my_area_all = new Rectangle(my_pos, r_size);
			}else{
				my_area_all = my_area;
			}
			return r_size;
		}
		protected override void NodePaint(Graphics g, Rectangle my_view, int draw_style, bool show_lines, Pen p_lines, Color color_base, ArrayList the_fonts, object[] m, CtrlTreeNode n_tracked, CtrlTreeNode n_selected){
			// Rows entirely above the view are skipped, but the recursion at the end still runs
			// because children may be visible.
			if(my_area.Bottom > my_view.Top){
				float the_alpha = 1.0f;
				if(!is_enabled) the_alpha = 0.5f;
				bool is_tracked = object.ReferenceEquals(this, n_tracked);
				bool is_selected = object.ReferenceEquals(this, n_selected);
				// Converts from tree coordinates to bitmap coordinates.
				int x = my_area.Left - my_view.Left;
				int y = my_area.Top - my_view.Top;
				int w = my_area.Size.Width;
				int h = my_area.Size.Height;
				// lines
				if(show_lines){
					// Draws a horizontal stub from the door's centre to the indent edge. A
					// vertical line goes up unless this is the first top-level node, and down
					// unless it is the last sibling.
					int x1 = x + 2 + size_door/2;
					int y1 = y + h/2 + 1;
					int x2 = x + size_indent - 2;
					int y2 = y1;
					g.DrawLine(p_lines, x1, y1, x2, y2);
					if(the_parent != null){
						if(!IsFirst || !(the_parent as CtrlTreeRoot != null)){
							x2 = x1;
							y2 = y;
							g.DrawLine(p_lines, x1, y1, x2, y2);
						}
						if(!IsLast){
							x2 = x1;
							y2 = y + h;
							g.DrawLine(p_lines, x1, y1, x2, y2);
						}
						// For each ancestor below the root, x1 moves one indent to the left, and a
						// full-height line is drawn there when that ancestor has later siblings.
						CtrlTreeBase p_node = the_parent;
						while(p_node.Parent != null){
							x1 -= size_indent;
							if(!p_node.IsLast){
								g.DrawLine(p_lines, x1, y, x1, y + h);
							}
							p_node = p_node.Parent;
						}
					}
				}
				// door
				if(the_nodes.Count > 0){
					int x_door = x + 2;
					int y_door = y + h/2 + 1 - size_door/2;
					switch(draw_style){
						case 1 :
							{
								Point[] the_place = new Point[3];
								if(!is_expanded){
									// arrow right
									int t_width = size_door/2 + 1;
									int t_height = size_door;
									int x_rect = x_door + (size_door - t_width)/2;
									int y_rect = y_door + (size_door - t_height)/2;
									the_place[0].X = x_rect;
									the_place[0].Y = y_rect + t_height;
									the_place[1].X = x_rect;
									the_place[1].Y = y_rect;
									the_place[2].X = x_rect + t_width;
									the_place[2].Y = y_rect + t_height/2;
									DrawPoly(g, the_place, 1.0f);
								}else{
									// arrow down
									double hyp_part = Math.Sqrt((double) (size_door * size_door / 2));
									int t_width = (int) Math.Round(hyp_part, 0) + 1;
									int t_height = t_width;
									int x_rect = x_door + (size_door - t_width)/2;
									int y_rect = y_door + (size_door - t_height)/2;
									the_place[0].X = x_rect;
									the_place[0].Y = y_rect + t_height;
									the_place[1].X = x_rect + t_width;
									the_place[1].Y = y_rect;
									the_place[2].X = x_rect + t_width;
									the_place[2].Y = y_rect + t_height;
									FillPoly(g, the_place, 1.0f);
								}
							}
							break;
						default :
							{
								DrawBox(g, new Rectangle(x_door, y_door, size_door, size_door), 1.0f);
								g.DrawLine(Pens.Black, x_door + 2, y_door + size_door/2, x_door + size_door - 2, y_door + size_door/2);
								if(!is_expanded){
									g.DrawLine(Pens.Black, x_door + size_door/2, y_door + 2, x_door + size_door/2, y_door + size_door - 2);
								}
							}
							break;
					}
				}
				// check box
				if(check_box){
					// The box sits just past the indent. It is centred vertically using the
					// renderer's actual glyph height, since that can differ from size_check.
					int x_check = x + size_indent + 1;
					int y_check = y + h/2 + 1 - size_check/2;
					CheckBoxState the_state;
					if(is_enabled){
						if(is_checked){
							the_state = CheckBoxState.CheckedNormal;
						}else{
							the_state = CheckBoxState.UncheckedNormal;
						}
					}else{
						if(is_checked){
							the_state = CheckBoxState.CheckedDisabled;
						}else{
							the_state = CheckBoxState.UncheckedDisabled;
						}
					}
					Point the_point = Point.Empty;
					the_point.X = x_check;
					the_point.Y = y_check + (size_check - CheckBoxRenderer.GetGlyphSize(g, the_state).Height)/2;
					CheckBoxRenderer.DrawCheckBox(g, the_point, the_state);
				}
				// image if available
				if(my_image != null){
					// Image and text are right-aligned within my_area: the text ends at the right
					// edge, and the image sits 1 pixel to its left. The tab slack therefore falls
					// before the image.
					int x_image = x + w - size_text.Width - 1 - size_image.Width;
					int y_image = y + h/2 + 1 - size_image.Height/2;
					// Only the alpha channel is scaled, to 0.5 for a disabled node.
					ColorMatrix the_color_matrix = new ColorMatrix();
					the_color_matrix.Matrix00 = 1.0f;
					the_color_matrix.Matrix11 = 1.0f;
					the_color_matrix.Matrix22 = 1.0f;
					the_color_matrix.Matrix33 = the_alpha;
					the_color_matrix.Matrix44 = 1.0f;
					ImageAttributes the_image_attributes = new ImageAttributes();
					the_image_attributes.SetColorMatrix(the_color_matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
					g.DrawImage(my_image, new Rectangle(x_image, y_image, size_image.Width, size_image.Height), 0, 0, my_image.Width, my_image.Height, GraphicsUnit.Pixel, the_image_attributes);
					the_image_attributes.Dispose();
				}
				// text if available
				if(my_text.Length > 0){
					int x_text = x + w - size_text.Width;
					int y_text = y + h/2 + 1 - size_text.Height/2;
					Color active_color_back = color_back;
					Color active_color_text = color_text;
					// Selection overrides both colours. Tracking only changes the text colour, and
					// it also forces an underline below.
					if(is_selected){
						active_color_back = Color.FromKnownColor(KnownColor.Highlight);
						active_color_text = Color.FromKnownColor(KnownColor.HighlightText);
					}else if(is_tracked){
						active_color_text = Color.FromKnownColor(KnownColor.HotTrack);
					}
					// The background is filled only when it differs from the base colour the root
					// passed in.
					if(active_color_back != color_base){
						Brush the_brush = new SolidBrush(active_color_back);
						g.FillRectangle(the_brush, x_text, y_text, size_text.Width, size_text.Height);
						the_brush.Dispose();
					}
					int t_size = (int) (font_size * node_scale);
					FontStyle the_style = FontStyle.Regular;
					if(font_bold) the_style |= FontStyle.Bold;
					if(font_italic) the_style |= FontStyle.Italic;
					if(font_under || is_tracked) the_style |= FontStyle.Underline;
					if(font_strike) the_style |= FontStyle.Strikeout;
					Font the_font = null;
					// A font is reused from the shared list when its name (case-insensitive), size
					// and style match. Otherwise a new one is created and added, and the root's
					// Paint disposes it.
					foreach(Font some_font in the_fonts){
						if((string.Compare(some_font.Name, font_name, true) == 0) && some_font.Size == t_size && some_font.Style == the_style){
							the_font = some_font;
							break;
						}
					}
					if(the_font == null){
						the_font = new Font(font_name, t_size, the_style, GraphicsUnit.Pixel);
						the_fonts.Add(the_font);
					}
					// Text alpha is the colour's own alpha times the_alpha.
					Brush the_brush1 = new SolidBrush(Color.FromArgb((int) (active_color_text.A * the_alpha), active_color_text));
					g.DrawString(my_text, the_font, the_brush1, x_text, y_text);
					the_brush1.Dispose();
				}
				// spot
				for(int i = 0; i < h; i++){
					int my_y = y + i;
					if(my_y >= 0 && my_y <= m.Length - 1){
						m[my_y] = this;
					}
				}
			}
			// Children are painted after this row even when this row was skipped, since they may
			// still fall inside the view.
			base.NodePaint(g, my_view, draw_style, show_lines, p_lines, color_base, the_fonts, m, n_tracked, n_selected);
		}
	}
}
