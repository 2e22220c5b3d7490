/*
 * Lays out a multi-page document in twips (1440 per inch) and renders it to bitmaps, a printer, a
 * tagged binary file or a PDF. The document holds text with word wrap and justification, images,
 * lines, polygons, signature capture boxes and signature dates. Public Put* calls and the
 * {command} tokens inside PutText read the shared layout state (cursor, margins, font, colors,
 * current page) and append items to one list per kind, each item tagged with a 1-based page
 * number. ThePage grows its page table lazily as pages are marked dirty. Drawing, printing,
 * FileOut, ExportToPDF and the hash properties all walk these lists, so order within a list is
 * drawing and writing order. TransStart and TransStop snapshot list lengths and state so a trial
 * layout can be rolled back, and the constructor runs Reset before anything is placed.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Xml;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Collections;
using System.Globalization;
using System.Drawing.Imaging;

namespace Library
{
/// <summary>
/// Hook run before and after a page is drawn; x and y are the horizontal and vertical pixels per
/// inch of that surface, so a handler converts twips as value * x / 1440.
/// </summary>
public delegate void CallbackCanvasDraw(int pnum, Graphics g, int x, int y, Canvas f);
/// <summary>
/// Polled once after each printed page; returning true cancels the rest of the print job.
/// </summary>
public delegate bool CallbackCanvasCancel();

/// <summary>
/// Setters write into the shared state, so a value applies only to items placed afterwards; each
/// item keeps its own copy of the color and font index that were current when it was placed.
/// </summary>
public class Canvas
	{
	/// <summary>
	/// Installed printer names, captured once in the constructor; null when none were found or
	/// enumeration threw.
	/// </summary>
	private string[]		print;
	private string			def;
	//
	private TheDevice		device;
	//
	private ArrayList		images;
	/// <summary>
	/// Like images, these lists hold items in placement order, and every item carries a 1-based
	/// page number and twip coordinates.
	/// </summary>
	private ArrayList		polys;
	private ArrayList		lines;
	private ArrayList		words;
	private ArrayList		sigcaps;
	private ArrayList		sigdates;
	/// <summary>
	/// Values for &lt;key,default&gt; tokens, keyed by the upper-cased name so that lookups ignore
	/// case.
	/// </summary>
	private Hashtable		dictionary;
	/// <summary>
	/// MyRef entries for tokens whose key had no value when they were placed; DictSet patches the
	/// word text later and removes each entry it resolves.
	/// </summary>
	private ArrayList		unresolved;
	/// <summary>
	/// Distinct font specs. Words and signature dates store an index into this list, so entries
	/// leave it only together with an index remap (DoDelete) or a rollback that drops every user.
	/// </summary>
	private ArrayList		fonts;
	/// <summary>
	/// Everything TransStart snapshots: page table, margins, cursor, font, colors and the open line
	/// chain.
	/// </summary>
	private TheState		state;
	/// <summary>
	/// MyTrans snapshots, one per open TransStart; nested transactions stack.
	/// </summary>
	private Stack			stack;
	//
	public CallbackCanvasDraw	PagePre;
	public CallbackCanvasDraw	PagePost;
	/// <summary>
	/// Asked after every printed page; a true answer cancels the job.
	/// </summary>
	public CallbackCanvasCancel	Cancel;
	public object			Tag;
	//
	private CanvasPrintPos	print_pos;
	/// <summary>
	/// Subtracted from the current page number by the PAGEMARK command.
	/// </summary>
	private int				page_mark_base;
	/// <summary>
	/// Folder for encoded image bytes that FileOut and ExportToPDF reuse; empty turns caching off.
	/// </summary>
	private string			c_dir;
	/// <summary>
	/// When true, Print shows a progress form during the job; Reset turns it on.
	/// </summary>
	private bool			p_win;
	/// <summary>
	/// Encoding FileOut uses for embedded image bytes; one of the names ImageType accepts.
	/// </summary>
	private string			i_type;
	/// <summary>
	/// When true, ToPreview adds no clickable signature zones.
	/// </summary>
	public bool				SigLock;
	//
	//
	//
	public Canvas()
		{
		Tag						= null;
		//
		print = null;
		def   = String.Empty;
		// Enumerating printers can throw where no print service is reachable; the empty catch then
		// leaves Printers null and DefaultPrinter empty.
		try
			{
			string names = String.Empty;
			// Names are joined with tabs and split once, so the array is built from a single
			// string.
			foreach (string n in PrinterSettings.InstalledPrinters)
				{
				if (names.Length > 0) names += '\t';
				names += n;
				}
			if (names.Length > 0)
				{
				print = names.Split('\t');
				// A new PrinterSettings starts on the system default printer, so its name is the
				// default.
				def   = new PrinterSettings().PrinterName;
				}
			}
		catch { }
		//
		device					= new TheDevice();
		//
		images					= new ArrayList();
		polys					= new ArrayList();
		lines					= new ArrayList();
		words					= new ArrayList();
		sigcaps					= new ArrayList();
		sigdates				= new ArrayList();
		dictionary				= new Hashtable();
		unresolved				= new ArrayList();
		fonts					= new ArrayList();
		state					= new TheState();
		stack					= new Stack();
		//
		Reset();
		}

	/// <summary>
	/// Releases the bitmaps and GDI fonts held by items when the canvas is collected without a
	/// later Reset.
	/// </summary>
	~Canvas()
		{
		Free();
		}

	public string[] Printers 
		{ 
		get { return print; }
		}

	public string DefaultPrinter 
		{ 
		get { return def; }
		}

	/// <summary>
	/// Empty when Reset was given no printer name; Print and PrintPage refuse to run in that case.
	/// </summary>
	public string PrinterName 
		{
		get { return device.name; }
		}

	/// <summary>
	/// Read by PagePrint for every page, so a change takes effect on the next print.
	/// </summary>
	public CanvasPrintPos PrintPos 
		{
		get 
			{ 
			return print_pos;
			}
		set 
			{ 
			print_pos = value;
			}
		}

	/// <summary>
	/// Paper size of the chosen printer in twips, or the page size given to Reset when no printer
	/// is set.
	/// </summary>
	public int PaperSizeWidth 
		{
		get { return device.paper.area.Width; }
		}

	public int PaperSizeHeight 
		{
		get { return device.paper.area.Height; }
		}

	/// <summary>
	/// Default page size, used for pages that have no entry in the page table.
	/// </summary>
	public int PageSizeWidth 
		{
		get { return state.page.psize.Width; }
		}

	public int PageSizeHeight 
		{
		get { return state.page.psize.Height; }
		}

	/// <summary>
	/// Largest page width over all pages; with an empty page table it is the default width.
	/// Example: pages 12240 and 15840 twips wide give 15840.
	/// </summary>
	public int PageMaxWidth 
		{
		get 
			{
			int width = 0;
			int total = state.page.total;
			//
			if (total == 0)
				{
				width = width = state.page.psize.Width;
				}
			else
				{
				for (int j = 0; j < total; j++)
					{
					Size area = state.page.GetArea(j + 1);
					width = Math.Max(width, area.Width);
					}
				}
			return width;
			}
		}

	/// <summary>
	/// Same as PageMaxWidth for heights.
	/// </summary>
	public int PageMaxHeight 
		{
		get 
			{
			int height = 0;
			int total  = state.page.total;
			//
			if (total == 0)
				{
				height = state.page.psize.Height;
				}
			else
				{
				for (int j = 0; j < total; j++)
					{
					Size area = state.page.GetArea(j + 1);
					height = Math.Max(height, area.Height);
					}
				}
			return height;
			}
		}

	/// <summary>
	/// Pages come into the table when something is drawn on them, through Append or Insert, or
	/// through SetPageSize on a page past the end.
	/// </summary>
	public int PageTotal 
		{
		get { return state.page.total; }
		}

	/// <summary>
	/// Setting it closes the open line with end-of-paragraph justification and homes the cursor.
	/// There is no upper bound: a page past PageTotal comes into being when something is drawn on
	/// it.
	/// </summary>
	public int PageNumber 
		{
		get { return state.page.number; }
		set
			{
			int pnum = value;
			if (pnum < 1)
				{
				throw new Exception("Library.Canvas - Invalid \"PageNumber\"");
				}
			TextJustify(true);
			CursorHome();
			//
			state.page.number	= pnum;
			}
		}

	/// <summary>
	/// Example: with base 2, a PAGEMARK on page 5 stores "3".
	/// </summary>
	public int PageMarkBase
		{
		get { return page_mark_base; }
		set { page_mark_base = value; }
		}

	/// <summary>
	/// Setting X flushes pending justification and clears both home bits, so later margin changes
	/// no longer move the cursor.
	/// </summary>
	public int CursorX 
		{
		get { return state.cursor.pdraw.X; }
		set
			{
			TextJustify(true);
			state.cursor.pdraw.X = value;
			state.cursor.home    = 0;
			}
		}

	/// <summary>
	/// Setting Y keeps only the X-home bit (1), so MarginTop changes stop moving the cursor while
	/// MarginLeft and MarginIndent may still move X.
	/// </summary>
	public int CursorY 
		{
		get { return state.cursor.pdraw.Y; }
		set
			{
			TextJustify(true);
			state.cursor.pdraw.Y = value;
			state.cursor.home    = (state.cursor.home & 1);
			}
		}

	/// <summary>
	/// While the cursor still sits at the top (home bit 2), moving the margin moves the cursor with
	/// it.
	/// </summary>
	public int MarginTop 
		{
		get { return state.margin.top; }
		set 
			{ 
			state.margin.top = value;
			if ((state.cursor.home & 2) != 0) state.cursor.pdraw.Y = state.margin.top;
			}
		}

	public int MarginBottom 
		{
		get { return state.margin.bottom; }
		set { state.margin.bottom = value; }
		}

	/// <summary>
	/// The text start is left plus indent, and it follows the margin while home bit 1 is set.
	/// Example: left 1440 and indent 360 put X at 1800.
	/// </summary>
	public int MarginLeft 
		{
		get { return state.margin.left; }
		set 
			{
			state.margin.left = value;
			if ((state.cursor.home & 1) != 0) state.cursor.pdraw.X = state.margin.left + state.margin.indent;
			}
		}

	public int MarginRight 
		{
		get { return state.margin.right; }
		set { state.margin.right = value; }
		}

	/// <summary>
	/// Same cursor rule as MarginLeft: with home bit 1 set, X becomes left plus the new indent.
	/// </summary>
	public int MarginIndent 
		{
		get { return state.margin.indent; }
		set 
			{ 
			state.margin.indent = value;
			if ((state.cursor.home & 1) != 0) state.cursor.pdraw.X = state.margin.left + state.margin.indent;
			}
		}

	/// <summary>
	/// 0 leaves text as placed, 1 centers each line, 2 right-aligns it and 3 spreads words across
	/// wrapped lines (see TextJustify); any other value throws.
	/// </summary>
	public int Justify 
		{
		get { return state.margin.justify; }
		set
			{
			int n = value;
			switch (n)
				{
			case 0:
			case 1:
			case 2:
			case 3:
				state.margin.justify = n;
				break;
			default:
				throw new Exception("Library.Canvas - Invalid \"Justify\"");
				}
			}
		}

	/// <summary>
	/// Name only; the font index is resolved by LoadFont when the next word is placed.
	/// </summary>
	public string FontName 
		{
		get { return state.font.name; }
		set { state.font.name = value; }
		}

	/// <summary>
	/// Points, clamped to 4..72; for example 100 becomes 72 and 2 becomes 4.
	/// </summary>
	public int FontSize 
		{
		get { return state.font.size; }
		set 
			{
			int size = value;
			//
			if (size <  4) size =  4;
			if (size > 72) size = 72;
			//
			state.font.size = size;
			}
		}

	public bool FontBold 
		{
		get { return state.font.bold; }
		set { state.font.bold = value; }
		}

	public bool FontUnder 
		{
		get { return state.font.under; }
		set { state.font.under = value; }
		}

	public bool FontItalic 
		{
		get { return state.font.italic; }
		set { state.font.italic = value; }
		}

	/// <summary>
	/// Superscript and subscript exclude each other: setting one to true clears the other.
	/// </summary>
	public bool FontSuper 
		{
		get { return state.font.super; }
		set 
			{ 
			state.font.super = value;
			//
			if (value)
				state.font.sub = false;
			}
		}


	/// <summary>
	/// Clears superscript when set to true; setting false leaves superscript alone.
	/// </summary>
	public bool FontSub 
		{
		get { return state.font.sub; }
		set 
			{ 
			state.font.sub = value;
			//
			if (value)
				state.font.super = false;
			}
		}

	/// <summary>
	/// Pixels per inch for Draw and ToPreview bitmaps, clamped to 48..192; Reset sets 96.
	/// </summary>
	public int DrawResolution 
		{
		get { return device.ppi; }
		set
			{ 
			int r = value;
			//
			if (r < 48)  r = 48;
			if (r > 192) r = 192;
			//
			device.ppi = r;
			}
		}

	/// <summary>
	/// Also used as the ink color of signature capture boxes placed afterwards.
	/// </summary>
	public Color ColorOfText 
		{
		get { return state.color.c_text; }
		set { state.color.c_text = value; }
		}

	public Color ColorOfLine 
		{
		get { return state.color.c_line; }
		set { state.color.c_line = value; }
		}

	public Color ColorOfFill 
		{
		get { return state.color.c_fill; }
		set { state.color.c_fill = value; }
		}

	/// <summary>
	/// Surrounding spaces are trimmed; the value cannot be null because Trim is called on it.
	/// </summary>
	public string CacheDirectory 
		{
		get { return c_dir; }
		set { c_dir = value.Trim(); }
		}

	/// <summary>
	/// Read at the start of Print and again in its finally block.
	/// </summary>
	public bool PrintWindow 
		{
		get { return p_win; }
		set { p_win = value; }
		}

	/// <summary>
	/// Case and surrounding spaces are ignored, so " png " is stored as PNG; anything outside the
	/// five listed names throws.
	/// </summary>
	public string ImageType 
		{
		get { return i_type; }
		set 
			{ 
			string type = value.Trim().ToUpper();
			//
			switch (type)
				{
			case "BMP":
			case "TIFF":
			case "PNG":
			case "GIF":
			case "JPEG":
				i_type = type;
				break;
			default:
				throw new Exception("Library.Canvas - Invalid \"ImageType\"");
				}
			}
		}

	/// <summary>
	/// Packs each item's own 64-bit CRC in a fixed order (images, polygons, lines, words, signature
	/// boxes, signature dates) and runs CRC32 over the buffer. Changing, adding or reordering items
	/// changes the result. Fonts enter only through the indexes that words store.
	/// </summary>
	public long MyCRC 
		{
		get 
			{
			// Eight bytes per item; for example 2 images and 10 words need 96 bytes.
			int size = (images.Count + polys.Count + lines.Count + words.Count + sigcaps.Count + sigdates.Count) * 8;
			byte[] pool = new byte[size];
			int len = 0;
			//
			for (int j = 0; j < images.Count; j++)
				{
				ByteStream.PutInt64(pool, ref len, ((MyImage)images[j]).MyCRC);
				}
			for (int j = 0; j < polys.Count; j++)
				{
				ByteStream.PutInt64(pool, ref len, ((MyPoly)polys[j]).MyCRC);
				}
			for (int j = 0; j < lines.Count; j++)
				{
				ByteStream.PutInt64(pool, ref len, ((MyLine)lines[j]).MyCRC);
				}
			for (int j = 0; j < words.Count; j++)
				{
				ByteStream.PutInt64(pool, ref len, ((MyWord)words[j]).MyCRC);
				}
			for (int j = 0; j < sigcaps.Count; j++)
				{
				ByteStream.PutInt64(pool, ref len, ((MySigCap)sigcaps[j]).MyCRC);
				}
			for (int j = 0; j < sigdates.Count; j++)
				{
				ByteStream.PutInt64(pool, ref len, ((MySigDate)sigdates[j]).MyCRC);
				}
			//
			CRC32 crc = new CRC32();
			crc.Start();
			crc.DoData(pool, size);
			crc.Stop();
			//
			return crc.CRC;
			}
		}

	/// <summary>
	/// Same layout as MyCRC, but with each item's 16-byte MD5 in place of its CRC and MD5 over the
	/// whole buffer.
	/// </summary>
	public byte[] MyMD5Hash 
		{
		get 
			{
			// Sixteen bytes per item; 12 items give a 192-byte buffer.
			int size = (images.Count + polys.Count + lines.Count + words.Count + sigcaps.Count + sigdates.Count) * 16;
			byte[] pool = new byte[size];
			int len = 0;
			//
			for (int j = 0; j < images.Count; j++)
				{
				ByteStream.PutFile(pool, ref len, 16, ((MyImage)images[j]).MyMD5Hash);
				}
			for (int j = 0; j < polys.Count; j++)
				{
				ByteStream.PutFile(pool, ref len, 16, ((MyPoly)polys[j]).MyMD5Hash);
				}
			for (int j = 0; j < lines.Count; j++)
				{
				ByteStream.PutFile(pool, ref len, 16, ((MyLine)lines[j]).MyMD5Hash);
				}
			for (int j = 0; j < words.Count; j++)
				{
				ByteStream.PutFile(pool, ref len, 16, ((MyWord)words[j]).MyMD5Hash);
				}
			for (int j = 0; j < sigcaps.Count; j++)
				{
				ByteStream.PutFile(pool, ref len, 16, ((MySigCap)sigcaps[j]).MyMD5Hash);
				}
			for (int j = 0; j < sigdates.Count; j++)
				{
				ByteStream.PutFile(pool, ref len, 16, ((MySigDate)sigdates[j]).MyMD5Hash);
				}
			//
			return new MD5CryptoServiceProvider().ComputeHash(pool);
			}
		}

	/// <summary>
	/// Asks about the printer chosen in Reset.
	/// </summary>
	public bool Status()
		{
		return Status(device.name);
		}

	/// <summary>
	/// An empty name returns true without asking anything; otherwise the result is whatever
	/// Printer.StatusError reports for that name.
	/// </summary>
	public bool Status(string name)
		{
		bool okay = true;
		//
		if (name.Length > 0)
			{
			okay = Printer.StatusError(name);
			}
		//
		return okay;
		}

	/// <summary>
	/// Starts over with no printer and an 8.5 x 11 inch page.
	/// </summary>
	public void Reset()
		{
		string name = String.Empty;
		Reset(name);
		}

	public void Reset(string name)
		{
		// 8.5 inches is 12240 twips and 11 inches is 15840 twips.
		int ssx = (int)(8.5 * 1440);
		int ssy = (int)(11  * 1440);
		//
		Reset(name, ssx, ssy);
		}

	public void Reset(string name, Size psize)
		{
		Reset(name, psize.Width, psize.Height);
		}

	/// <summary>
	/// Chooses the output device, frees and clears every item, then starts again on page 1 with the
	/// given default page size in twips.
	/// </summary>
	public void Reset(string name, int x, int y)
		{
		// Accepts 1440..34560 twips per side, which is 1 to 24 inches; for example 720 throws.
		if (x < 1440 || x > (24 * 1440) ||
			y < 1440 || y > (24 * 1440))
			{
			throw new Exception("Library.Canvas - Page size dimensions must be from 1 to 24 inches");
			}
		//
		// Set Device
		//
		if (name.Length == 0)
			{
			// Without a printer the paper is the page itself at 96 dpi, the same scale as screen
			// bitmaps.
			device.name					= String.Empty;
		
			device.paper.area.Width		= x;
			device.paper.area.Height	= y;
			device.paper.ppi.Width		= 96;
			device.paper.ppi.Height		= 96;
			}
		else
			{
			// IsValid is false for a name no installed printer has, which leads to the throw
			// below.
			PrinterSettings p = new PrinterSettings();
			p.PrinterName = name;
			if (p.IsValid)
				{
				device.name					= p.PrinterName;

				// PaperSize is in hundredths of an inch; 850 x 1100 becomes 12240 x 15840 twips.
				device.paper.area.Width		= (p.DefaultPageSettings.PaperSize.Width  * 1440) / 100;
				device.paper.area.Height	= (p.DefaultPageSettings.PaperSize.Height * 1440) / 100;
			
				//
				// Printer Resolution
				//
				try
					{
					// Measurement graphics report the printer's real dots per inch; these values
					// later scale PagePrint output and every TextSize call.
					Graphics gpixel				= p.CreateMeasurementGraphics();
					gpixel.PageUnit				= GraphicsUnit.Pixel;
					device.paper.ppi.Width		= (int)gpixel.DpiX;
					device.paper.ppi.Height		= (int)gpixel.DpiY;
					gpixel.Dispose();
					}
				catch (NotImplementedException)
					{
					// Mono has no measurement graphics; its print pages are drawn in points
					device.paper.ppi.Width		= 72;
					device.paper.ppi.Height		= 72;
					}
				}
			else
				{
				throw new Exception("Library.Canvas - Invalid printer name");
				}
			}
		// Preview resolution returns to 96 on every reset.
		device.ppi = 96;
		//
		// Free Objects
		//
		Free();
		// Free has already disposed the bitmaps and fonts, so clearing the lists here leaves no
		// GDI objects to the finalizers.
		images.Clear();
		polys.Clear();
		lines.Clear();
		words.Clear();
		sigcaps.Clear();
		sigdates.Clear();
		dictionary.Clear();
		unresolved.Clear();
		fonts.Clear();
		// state.Reset leaves page number 0 and an empty page table; the increment below makes the
		// current page 1.
		state.Reset();
		//
		//
		// Reset Values
		//
		state.page.psize.Width 	= x;
		state.page.psize.Height	= y;
		//
		state.page.number++;
		page_mark_base			= 0;
		//
		print_pos			= CanvasPrintPos.UpperLeft;
		//
		CursorHome();
		// Any open transactions are discarded with the content they covered.
		stack.Clear();
		c_dir  = String.Empty;
		p_win  = true;
		// BMP is the default encoding for embedded images.
		i_type = "BMP";
		SigLock = false;
		}

	/// <summary>
	/// Forgets all values and pending references. Words already patched keep their text, and
	/// placeholders still pending keep their default text for good.
	/// </summary>
	public void DictClear()
		{
		dictionary.Clear();
		unresolved.Clear();
		}

	/// <summary>
	/// Stores the value under the upper-cased key, then patches every pending reference to that key
	/// (compared ignoring case). Walking unresolved from the end lets RemoveAt drop the current
	/// entry without skipping the next one.
	/// </summary>
	public void DictSet(string k, string t)
		{
		dictionary[k.ToUpper()] = t;
		//
		for (int j = unresolved.Count; j > 0; j--)
			{
			int n = j - 1;
			MyRef r = (MyRef)unresolved[n];
			//
			if (String.Compare(k, r.key, true) == 0)
				{
				// Resolve replaces length characters at index with the value. Example: word "Page
				// 1 of 9" with a reference at index 10, length 1, and the value "12" becomes "Page
				// 1 of 12".
				r.Resolve(t);
				// Later references into the same word shift by the change in length; replacing a
				// 1-character default with "12" moves them right by 1.
				foreach (MyRef o in unresolved)
					{
					if (o.word == r.word && o.index > r.index)
						{
						o.index += t.Length - r.length;
						}
					}
				unresolved.RemoveAt(n);
				// A word dropped by a rollback or page deletion is no longer in words and is not
				// re-measured. Otherwise its stored size is refreshed at the printer resolution,
				// using a throwaway 1x1 bitmap's Graphics.
				if (words.Contains(r.word))
					{
					Bitmap   test  = new Bitmap(1, 1);
					Graphics gtest = Graphics.FromImage(test);
					r.word.sdraw   = TextSize(r.word.text, (MyFont)fonts[r.word.fnum], device.paper.ppi.Height, gtest);
					gtest.Dispose();
					test.Dispose();
					}
				}
			}
		}

	/// <summary>
	/// Breaks the page only when no line is open, because an open line must first get its
	/// justification pass inside DoParagraph. It then moves down one line height and back to the
	/// indented left margin.
	/// </summary>
	public void NewParagraph()
		{
		Size psize = state.page.GetArea(state.page.number);
		//
		// Start New Page, If Needed
		//
		if (state.chain.length == 0)
			{
			// Past the bottom margin means the next line would start below the printable area.
			if (state.cursor.pdraw.Y > psize.Height - state.margin.bottom)
				{
				DoPage();
				}
			}
		//
		// Start Paragraph
		//
		DoParagraph();
		}

	public void NewPage()
		{
		DoPage();
		}


	/// <summary>
	/// Returns the twip size the text would take in the current font as one run, without placing
	/// anything. {commands} are skipped, &lt;key,default&gt; tokens take the dictionary value or
	/// the default, and tokens are joined by one space, or two after "." or ":". Underscores become
	/// spaces before measuring.
	/// </summary>
	public Size Measure(string text)
		{
		Bitmap   test = new Bitmap(1, 1);
		Graphics gtest = Graphics.FromImage(test);
		string   words = String.Empty;
		//
    	string[] part = text.Split(null as char[]);
		int pNum      = part.Length;
		//
		if (pNum > 0)
			{
			for (int i = 0; i < pNum; i++)
				{
				string item = part[i];
				int j       = item.Length;
				//
				if (j > 0)
					{
					j--;
					//
					if (!((item[0] == '{') && (item[j] == '}')))
						{
						//
						// Get The Key
						//
						if ((item[0] == '<') && (item[j] == '>'))
							{
							j--;
							// Example: "<page,1>" has length 8, so j ends at 6 and the inner text
							// is "page,1".
							string inner = item.Substring(1, j);
							string[] keyn = inner.Split(',');
							item = String.Empty;
							// Without exactly one comma the token contributes nothing.
							if (keyn.Length == 2)
								{
								object list = dictionary[keyn[0].ToUpper()];
								//
								if (list is string)
									{
									item = (string)list;
									}
								else {
									item = keyn[1];
									}
								}
							}
						//
						// Text
						//
						if (item.Length > 0)
							{
							//
							if (words.Length > 0)
								{
								// Two spaces follow a word ending in "." or ":" and one follows
								// any other word.
								char last = words[words.Length - 1];
								if (last == '.' || last == ':')
									words += "  ";
								else
									words += " ";
								}
							words += item;
							}
						}
					}
				}
			}
		// fix up '_' usage
		//
		words = words.Replace('_', ' ');
		//
		int fnum		= LoadFont(state.font.name, state.font.size, state.font.bold, state.font.under, state.font.italic, state.font.super, state.font.sub);
		MyFont font 	= (MyFont)fonts[fnum];
		Size  sreal		= TextSize(words, font, device.paper.ppi.Height, gtest);
		//
		gtest.Dispose();
		test.Dispose();
		//
		return sreal;
		}

	public void PutImage(Point pdraw, Size sdraw, string fname, bool cache)
		{
		PutImage(pdraw.X, pdraw.Y, sdraw.Width, sdraw.Height, fname, cache);
		}

	public void PutImage(Point pdraw, Size sdraw, Bitmap bshow, bool cache)
		{
		PutImage(pdraw.X, pdraw.Y, sdraw.Width, sdraw.Height, bshow, cache);
		}

	/// <summary>
	/// Loads the file and places it. When the new item turns out to reference an earlier identical
	/// image, it keeps no bitmap, so the freshly loaded one is disposed here.
	/// </summary>
	public void PutImage(int px, int py, int sx, int sy, string fname, bool cache)
		{
		if (File.Exists(fname))
			{
			Bitmap image = Picture.SafeLoad(fname);
			PutImage(px, py, sx, sy, image, cache);
			// images[images.Count - 1] is the item the call above just added.
			if (((MyImage)images[images.Count - 1]).refer != -1)
				{
				image.Dispose();
				}
			}
		else
			{
			// A missing file is replaced by a grey box showing the file name, sized from the
			// requested twips at 96 dpi. A zero size, the natural size of a file that is not
			// there, fits the box to the name.
			int    x    = (sx * 96) / 1440;
			// Example: a requested 2880 x 1440 twips gives a 192 x 96 pixel box.
			int    y    = (sy * 96) / 1440;
			Font font   = new Font("Microsoft Sans Serif", (float)12, FontStyle.Regular, GraphicsUnit.Pixel);
			// A zero side takes the measured name plus 8 pixels of padding.
			if (x == 0 || y == 0)
				{
				Size fit = TextRenderer.MeasureText(fname, font);
				if (x == 0) x = fit.Width + 8;
				if (y == 0) y = fit.Height + 8;
				}
			Bitmap test = new Bitmap(x, y);
			Graphics g  = Graphics.FromImage(test);
			g.FillRectangle(Brushes.LightGray, 0, 0, x, y);
			g.DrawRectangle(Pens.DarkGray, 0, 0, x, y);
			Size size   = g.MeasureString(fname, font).ToSize();
			// Centers the name; a name wider than the box gets a negative offset and is clipped at
			// the edges.
			int dx      = (x - size.Width) / 2;
			int dy      = (y - size.Height) / 2;
			g.DrawString(fname, font, Brushes.Black, dx, dy);
			font.Dispose();
			g.Dispose();
			// Zero sizes are passed on, so PutImage sizes the item from the placeholder bitmap at
			// 96 dpi.
			PutImage(px, py, sx, sy, test, cache);
			if (((MyImage)images[images.Count - 1]).refer != -1)
				{
				test.Dispose();
				}
			}
		}

	/// <summary>
	/// A position given as 0 takes the cursor and a size given as 0 takes the bitmap's natural
	/// size, so an item cannot be placed at exactly twip 0 this way.
	/// </summary>
	public void PutImage(int px, int py, int sx, int sy, Bitmap bshow, bool cache)
		{
		MyImage image				= new MyImage();
		//
		image.page					= state.page.number;
		//
		if (px == 0)
			image.pdraw.X			= state.cursor.pdraw.X;
		else
			image.pdraw.X			= px;
		//
		if (py == 0)
			image.pdraw.Y			= state.cursor.pdraw.Y;
		else
			image.pdraw.Y			= py;
		//
		if (sx == 0)
			image.sdraw.Width		= (bshow.Width * 1440) / 96;
		else
			image.sdraw.Width		= sx;
		//
		if (sy == 0)
			image.sdraw.Height		= (bshow.Height * 1440) / 96;
		else
			image.sdraw.Height		= sy;
		//
		// Search for Identical Image
		//
		int test = Imaging.CRC16(bshow);
		// A zero CRC skips the duplicate search and also disables caching later, since CacheValid
		// requires a nonzero crc.
		if (test != 0)
			{
			int pick	= images.Count;
			//
			for (int j = 0; j < pick; j++)
				{
				// Only items that own a bitmap can match, because references hold none and
				// SameImage rejects null. The CRC screens candidates before the MD5 comparison,
				// and the loop keeps the last match.
				if (((MyImage)images[j]).crc == test && SameImage(((MyImage)images[j]).bshow, bshow))
					{
					image.refer     = j;
					}
				}
			}
		//
		// Start Fresh
		//
		if (image.refer == -1)
			{
			// An owning item takes the bitmap, and the canvas then disposes it on Reset, rollback,
			// page deletion or finalization. A referencing item does not store the bitmap, so a
			// caller passing its own bitmap keeps ownership of it.
			image.crc   = test;
			image.cache = cache;
			image.bshow = bshow;
			}
		//
		images.Add(image);
		// Images always mark their page with bit 2, whatever colors they contain.
		state.page.Dirty(image.page, 2);
		}

	/// <summary>
	/// Needs at least three points, and adds nothing when neither an outline nor a fill is
	/// requested. Width is clamped to 1..360 twips (a quarter inch), and the colors come from the
	/// current line and fill colors.
	/// </summary>
	public void PutPolygon(Point[] points, int wide, bool d_line, bool d_fill)
		{
		if (points.Length < 3)
			{
			throw new Exception("Library.Canvas - Invalid number of points");
			}
		//
		if (d_line || d_fill)
			{
			if (wide < 1)
				{
				wide = 1;
				}
			if (wide > 360)
				{
				wide = 360;
				}

			MyPoly poly		= new MyPoly();
			poly.page		= state.page.number;
			//
			poly.points		= points;
			poly.wide		= wide;
			poly.d_line		= d_line;
			poly.d_fill		= d_fill;
			//
			poly.c_line		= state.color.c_line;
			poly.c_fill		= state.color.c_fill;
			//
			polys.Add(poly);
			//
			if (poly.d_line)
				state.page.Dirty(poly.page, ColorTest(poly.c_line));
			if (poly.d_fill)
				state.page.Dirty(poly.page, ColorTest(poly.c_fill));
			}
		}

	public void PutLine(Point a, Point b, int wide)
		{
		PutLine(a.X, a.Y, b.X, b.Y, wide);
		}

	/// <summary>
	/// Endpoints are absolute twips; unlike images, 0 is not replaced by the cursor position. Width
	/// is clamped as for polygons.
	/// </summary>
	public void PutLine(int ax, int ay, int bx, int by, int wide)
		{
		if (wide < 1)
			{
			wide = 1;
			}
		if (wide > 360)
			{
			wide = 360;
			}

		MyLine line		= new MyLine();
		line.page		= state.page.number;
		//
		line.a.X		= ax;
		line.a.Y		= ay;
		line.b.X		= bx;
		line.b.Y		= by;
		line.wide		= wide;
	
		line.c_line		= state.color.c_line;
		//
		lines.Add(line);
		state.page.Dirty(line.page, ColorTest(line.c_line));
		}

	/// <summary>
	/// Splits the text on whitespace and handles each token. A {command,args} token runs
	/// TextCommand. A &lt;key,default&gt; token takes the dictionary value, or the default with the
	/// key recorded for a later DictSet. Anything else is laid out by WordAppend. One scratch
	/// Graphics serves every measurement in the call.
	/// </summary>
	public void PutText(string text)
		{
		Bitmap   test = new Bitmap(1, 1);
		Graphics gtest = Graphics.FromImage(test);
		int fnum      = -1;
		//
    	string[] part = text.Split(null as char[]);
		int pNum      = part.Length;
		//
		if (pNum > 0)
			{
			for (int i = 0; i < pNum; i++)
				{
				string item = part[i];
				int j       = item.Length;
				//
				if (j > 0)
					{
					j--;
					//
					// Take Care of { Commands First }
					//
					if ((item[0] == '{') && (item[j] == '}'))
						{
						// Example: "{NEWPAGE}" has length 9, so j ends at 7 and the command text
						// is "NEWPAGE"; "{}" leaves j at 0 and is skipped.
						j--;
						if (j > 0 && TextCommand(item.Substring(1, j)))
							{
							// A font change inside the command invalidates the cached index, so
							// the next word reloads it from state.
							fnum = -1;
							}
						continue;
						}
					//
					// Create Font from State
					//
					if (fnum == -1)
						{
						// Loaded lazily, so a run made only of commands registers no font.
						fnum = LoadFont(state.font.name, state.font.size, state.font.bold, state.font.under, state.font.italic, state.font.super, state.font.sub);
						}
					//
					// Get The Key
					//
					string r = String.Empty;
					if ((item[0] == '<') && (item[j] == '>'))
						{
						j--;
						string inner = item.Substring(1, j);
						string[] keyn = inner.Split(',');
						item = String.Empty;
						if (keyn.Length == 2)
							{
							object list = dictionary[keyn[0].ToUpper()];
							//
							if (list is string)
								{
								item = (string)list;
								}
							else {
								item = keyn[1];
								// Only an unresolved token carries its key on to WordAppend; a
								// known key inserts its value with no later updates.
								r    = keyn[0];
								}
							}
						}
					//
					// Text
					//
					if (item.Length > 0)
						{
						// Underscores inside the item become spaces in WordAppend, so one token
						// can show several words.
						WordAppend(item, fnum, gtest, r);
						}
					}
				}
			}
		//
		gtest.Dispose();
		test.Dispose();
		}

	public void PutSigCap(Point pdraw, Size sdraw, string name, bool system, bool certify)
		{
		PutSigCap(pdraw.X, pdraw.Y, sdraw.Width, sdraw.Height, name, system, certify);
		}

	/// <summary>
	/// Names must be unique ignoring case. The box goes to the cursor when px or py is 0, and its
	/// size is used exactly as given, with no default for 0.
	/// </summary>
	public void PutSigCap(int px, int py, int sx, int sy, string name, bool system, bool certify)
		{
		if (FindSigCap(name) != null)
			{
			throw new Exception("Library.Canvas.PutSigCap - Duplicate name \"" + name + "\"");
			}
		//
		MySigCap item  = new MySigCap();
		//
		item.page		= state.page.number;
		//
		if (px == 0)
			item.pdraw.X = state.cursor.pdraw.X;
		else
			item.pdraw.X = px;
		//
		if (py == 0)
			item.pdraw.Y = state.cursor.pdraw.Y;
		else
			item.pdraw.Y = py;
		//
		item.sdraw.Width= sx;
		item.sdraw.Height= sy;
		//
		item.name		= name;
		item.system		= system;
		item.certify	= certify;
		//
		item.c_ink		= state.color.c_text;
		//
		sigcaps.Add(item);
		state.page.Dirty(item.page, ColorTest(item.c_ink));
		}

	/// <summary>
	/// Names in placement order, or an empty array when there are none; they are joined with tabs
	/// and split again.
	/// </summary>
	public string[] SigCapList()
		{
		string[] list   = new string[0];
		string   compact = String.Empty;
		//
		foreach (MySigCap scap in sigcaps)
			{
			if (compact.Length > 0) compact += '\t';
			compact         += scap.name;
			}
		if (compact.Length > 0)
			{
			list = compact.Split('\t');
			}
		return list;
		}

	public bool HasSigCap(string name)
		{
		MySigCap item  = FindSigCap(name);
		if (item == null)
			{
			return false;
			}
		return true;
		}

	public CanvasSigCap GetSigCap(string name)
		{
		MySigCap item  = FindSigCap(name);
		if (item == null)
			{
			throw new Exception("Library.Canvas.GetSigCap - Name \"" + name + "\" not found.");
			}
		//
		return new CanvasSigCap(item.signed, item.bshow);
		}

	/// <summary>
	/// Stores the signed flag and the capture bitmap. It then stamps every signature date linked to
	/// this name (ignoring case): the current time when signed, tick 0 when not.
	/// </summary>
	public void SetSigCap(string name, CanvasSigCap data)
		{
		MySigCap item   = FindSigCap(name);
		if (item == null)
			{
			throw new Exception("Library.Canvas.SetSigCap - Name \"" + name + "\" not found.");
			}
		//
		item.signed = data.signed;
		// The bshow setter disposes the bitmap held before.
		item.bshow  = data.bitmap;
		//
		// Update SigDates
		//
		DateTime dnow  = DateTime.Now;
		// Tick 0 makes the MySigDate.dshow setter store empty text, and the drawing loops skip
		// dates with empty text.
		DateTime dnul  = new DateTime(0);
		//
		foreach (MySigDate date in sigdates)
			{
			if (String.Compare(name, date.link, true) == 0)
				{
				if (item.signed)
					date.dshow = dnow;
				else
					date.dshow = dnul;
				//
				// Need to Recalc Width/Height of Text
				// using a Graphics object just for testing.
				//
				Bitmap   test  = new Bitmap(1, 1);
				Graphics gtest = Graphics.FromImage(test);
				// Re-measured at the printer resolution because the text changed with the date.
				date.sdraw      = TextSize(date.text, (MyFont)fonts[date.fnum], device.paper.ppi.Height, gtest);
				gtest.Dispose();
				test.Dispose();
				}
			}
		}

	public CanvasSigTag GetSigTag(string name)
		{
		MySigCap item  = FindSigCap(name);
		if (item == null)
			{
			throw new Exception("Library.Canvas.GetSigTag - Name \"" + name + "\" not found.");
			}
		//
		return item.Tag();
		}

	/// <summary>
	/// "d" is the .NET short date format.
	/// </summary>
	public void PutSigDate(string link, string name)
		{
		PutSigDate(link, name, "d");
		}

	/// <summary>
	/// Places a date at the cursor in the current font and text color, linked by name to a
	/// signature capture. Its text stays empty, and its size zero, until SetSigCap signs that
	/// capture.
	/// </summary>
	public void PutSigDate(string link, string name, string format)
		{
		if (FindSigDate(name) != null)
			{
			throw new Exception("Library.Canvas.PutSigDate - Duplicate name \"" + name + "\"");
			}
		//
		// Width/Height of Text will be Calculated Later
		//
		MySigDate item  = new MySigDate();
		//
		item.page		= state.page.number;
		//
		item.pdraw.X	= state.cursor.pdraw.X;
		item.pdraw.Y	= state.cursor.pdraw.Y;
		//
		item.link		= link;
		item.name		= name;
		item.format		= format;
		//
		item.fnum		= LoadFont(state.font.name, state.font.size, state.font.bold, state.font.under, state.font.italic, state.font.super, state.font.sub);
		item.c_text		= state.color.c_text;
		//
		sigdates.Add(item);
		state.page.Dirty(item.page, ColorTest(item.c_text));
		}

	public bool HasSigDate(string name)
		{
		MySigDate item  = FindSigDate(name);
		if (item == null)
			{
			return false;
			}
		return true;
		}

	public DateTime GetSigDate(string name)
		{
		MySigDate item  = FindSigDate(name);
		if (item == null)
			{
			throw new Exception("Library.Canvas.GetSigDate - Name \"" + name + "\" not found.");
			}
		//
		return item.dshow;
		}

	/// <summary>
	/// Adds one page of the given or default size at the end of the table without moving the cursor
	/// or the current page.
	/// </summary>
	public void Append()
		{
		Append(state.page.psize);
		}

	public void Append(Size psize)
		{
		DoAppend(psize);
		}

	public void Insert(int pnum)
		{
		Insert(pnum, state.page.psize);
		}

	/// <summary>
	/// pnum must name an existing page; items on it and after it move down one page, and the new
	/// page takes its place.
	/// </summary>
	public void Insert(int pnum, Size psize)
		{
		int p = pnum;
		//
		if (p < 1 || p > state.page.total)
			{
			throw new Exception("Library.Canvas.Insert - Invalid page");
			}
		//
		DoInsert(pnum, psize);
		}

	/// <summary>
	/// A positive pnum deletes that page; a negative one keeps only page -pnum, which becomes page
	/// 1. Refused inside a transaction, since TransStop would restore list counts and state that no
	/// longer match.
	/// </summary>
	public void Delete(int pnum)
		{
		if (stack.Count > 0)
			{
			throw new Exception("Library.Canvas.Delete - Cannot delete inside a transaction");
			}
		int p = Math.Abs(pnum);
		//
		if (p < 1 || p > state.page.total)
			{
			throw new Exception("Library.Canvas.Delete - Invalid page");
			}
		//
		// Optimize, if current page is deleted, CursorHome.
		//
		if (pnum > 0)
			{
			// Deleting the current page, or keeping any other page, leaves the open line and the
			// cursor meaningless, so both are reset.
			if (state.page.number == p)
				{
				state.chain.Reset();
				CursorHome();
				}
			}
		else
			{
			if (state.page.number != p)
				{
				state.chain.Reset();
				CursorHome();
				}
			}
		//
		DoDelete(pnum);
		}

	public Size GetPageSize()
		{
		return GetPageSize(this.PageNumber);
		}

	/// <summary>
	/// Pages past PageTotal report the last page's size, and the default size when there are no
	/// pages.
	/// </summary>
	public Size GetPageSize(int pnum)
		{
		if (pnum < 1)
			{
			throw new Exception("Library.Canvas.GetPageSize - Invalid page");
			}
		//
		return state.page.GetArea(pnum);
		}

	public void SetPageSize(Size psize)
		{
		SetPageSize(this.PageNumber, psize);
		}

	/// <summary>
	/// Setting a page past PageTotal creates the missing pages, each copying the size of the last
	/// existing one.
	/// </summary>
	public void SetPageSize(int pnum, Size psize)
		{
		if (pnum < 1)
			{
			throw new Exception("Library.Canvas.SetPageSize - Invalid page");
			}
		//
		state.page.SetArea(pnum, psize);
		}

	public int GetPageForm()
		{
		return GetPageForm(this.PageNumber);
		}

	/// <summary>
	/// Returns the Dirty bits for the page: 1 for black or white items, 2 for colored items or
	/// images, both when mixed, and 0 when nothing was drawn or the page is past PageTotal.
	/// </summary>
	public int GetPageForm(int pnum)
		{
		if (pnum < 1)
			{
			throw new Exception("Library.Canvas.GetPageSize - Invalid page");
			}
		//
		return state.page.GetForm(pnum);
		}

	/// <summary>
	/// Renders the page at DrawResolution; the caller owns the returned bitmap.
	/// </summary>
	public Bitmap Draw(int pnum)
		{
		Bitmap  test = null;
		if (pnum < 1 || pnum > state.page.total)
			{
			throw new Exception("Library.Canvas.Draw - Invalid page");
			}
		test = MakeBitmap(pnum);
		return test;
		}

	/// <summary>
	/// The active form owns the progress window.
	/// </summary>
	public void Print(string name)
		{
		Form frm = Form.ActiveForm;
		Print(name, frm, null);
		}

	public void Print(string name, System.Windows.Window owner)
		{
		Print(name, owner, null);
		}

	/// <summary>
	/// The WPF window is turned into a Form owner by UIThunk.WindowToForm.
	/// </summary>
	public void Print(string name, System.Windows.Window owner, XmlElement e)
		{
		Form frm = UIThunk.WindowToForm(owner);
		Print(name, frm, e);
		}

	public void Print(string name, Form owner)
		{
		Print(name, owner, null);
		}

	/// <summary>
	/// Prints every page as one job named name on the printer chosen in Reset. With PrintWindow on,
	/// a progress form with a fading shadow sits over the owner, or the active form, for the whole
	/// job. The finally block tears the form down even when printing throws. When e is given, it is
	/// passed with the form to LangManager.PullControl.
	/// </summary>
	public void Print(string name, Form owner, XmlElement e)
		{
		//
		// ==================================================
		//
		if (device.name.Length == 0)
			{
			throw new Exception("Library.Canvas.Print - Device unknown");
			}
		//
		if (state.page.total == 0)
			{
			throw new Exception("Library.Canvas.Print - Empty");
			}
		//
		// ==================================================
		//
		FormCanvas fcanvas = null;
		FormShadow fshadow = null;
		//
		if (p_win)
			{
			Form parent = owner;
			if (parent == null)
				{
				parent = Form.ActiveForm;
				}
			//
			fcanvas = new FormCanvas(name, device.name);
			if (e != null)
				{
				LangManager.PullControl(e, fcanvas);
				}
			//
			fshadow = new FormShadow();
			fshadow.Start(parent);
			fcanvas.Start(parent);
			fshadow.ShadowTo(fcanvas);
			fshadow.FadeIn(fcanvas);
			}
		//
		// ==================================================
		//
		try
			{
			// The whole document, first to last page.
			int pfrom				= 1;
			int pto					= state.page.total;
			//
			MyPrint ptarget			= new MyPrint(name, pfrom, pto, device.name,
				new CallbackPageQuery(PageQuery),
				new CallbackPagePrint(PagePrint));
			//
			ptarget.Print();
			}
		finally
			{
			if (p_win)
				{
				fshadow.FadeOut(fcanvas);
				fshadow.Stop();
				fcanvas.Stop();
				fshadow.Dispose();
				fcanvas.Dispose();
				}
			}
		}

	/// <summary>
	/// Prints a single page as its own job, without the progress window.
	/// </summary>
	public void PrintPage(string name, int pnum)
		{
		//
		// ==================================================
		//
		if (device.name.Length == 0)
			{
			throw new Exception("Library.Canvas.Print - Device unknown");
			}
		//
		if (pnum < 1 || pnum > state.page.total)
			{
			throw new Exception("Library.Canvas.Print - Invalid page");
			}
		//
		// ==================================================
		//
		int pfrom				= pnum;
		int pto					= pnum;
		//
		MyPrint ptarget			= new MyPrint(name, pfrom, pto, device.name,
			new CallbackPageQuery(PageQuery),
			new CallbackPagePrint(PagePrint));
		//
		ptarget.Print();
		}

	/// <summary>
	/// Pushes the length of every list plus a deep copy of the layout state. Items added afterwards
	/// can be dropped by TransStop(false).
	/// </summary>
	public void TransStart()
		{
		MyTrans trans		= new MyTrans();
		//
		trans.num_fonts		= fonts.Count;
		trans.num_images	= images.Count;
		trans.num_polys		= polys.Count;
		trans.num_lines		= lines.Count;
		trans.num_words		= words.Count;
		trans.num_sigcaps	= sigcaps.Count;
		trans.num_sigdates	= sigdates.Count;
		//
		trans.state.Copy(state);
		//
		stack.Push(trans);
		}

	/// <summary>
	/// Pops the latest snapshot. With commit everything stays; otherwise the state is restored and
	/// each list is cut back to its recorded length, freeing the bitmaps and fonts of dropped
	/// items. This works because items are only appended during a transaction, and WordAppend never
	/// grows a word that predates the snapshot.
	/// </summary>
	public void TransStop(bool commit)
		{
		if (stack.Count == 0)
			{
			throw new Exception("Library.Canvas - Stack empty");
			}
		//
		MyTrans trans = (MyTrans)stack.Pop();
		//
		if (!commit)
			{
			state.Copy(trans.state);
			//
			int size = fonts.Count;
			//
			if (size > trans.num_fonts)
				{
				// Removing from the end keeps the lower indices valid while the loop runs.
				for (int j = size; j > trans.num_fonts; j--)
					{
					MyFont font = (MyFont)fonts[j - 1];
					font.Free();
					fonts.RemoveAt(j - 1);
					}
				}
			//
			size = images.Count;
			//
			if (size > trans.num_images)
				{
				for (int j = size; j > trans.num_images; j--)
					{
					MyImage image = (MyImage)images[j - 1];
					image.Free();
					images.RemoveAt(j - 1);
					}
				}
			//
			size = polys.Count;
			//
			if (size > trans.num_polys)
				{
				for (int j = size; j > trans.num_polys; j--)
					{
					polys.RemoveAt(j - 1);
					}
				}
			//
			size = lines.Count;
			//
			if (size > trans.num_lines)
				{
				for (int j = size; j > trans.num_lines; j--)
					{
					lines.RemoveAt(j - 1);
					}
				}
			//
			size = words.Count;
			//
			if (size > trans.num_words)
				{
				for (int j = size; j > trans.num_words; j--)
					{
					words.RemoveAt(j - 1);
					}
				}
			//
			size = sigcaps.Count;
			//
			if (size > trans.num_sigcaps)
				{
				for (int j = size; j > trans.num_sigcaps; j--)
					{
					MySigCap sigcap = (MySigCap) sigcaps[j - 1];
					sigcap.Free();
					sigcaps.RemoveAt(j - 1);
					}
				}
			//
			size = sigdates.Count;
			//
			if (size > trans.num_sigdates)
				{
				for (int j = size; j > trans.num_sigdates; j--)
					{
					sigdates.RemoveAt(j - 1);
					}
				}
			}
		}

	/// <summary>
	/// Renders every page at DrawResolution into the preview. Unless SigLock is set, it adds a
	/// clickable zone for each non-system signature box, given as fractions of that page's size.
	/// Suspend and Resume bracket the batch.
	/// </summary>
	public void ToPreview(CtrlPreview preview)
		{
		preview.Suspend();
		//
		int pfrom = 1;
		int pto   = state.page.total;
		//
		for (int j = pfrom; j <= pto; j++)
			{
			int nitem		= preview.Add(MakeBitmap(j));
			//
			if (!SigLock)
				{
				int ncount = sigcaps.Count;
				for (int i = 0; i < ncount; i++)
					{
					MySigCap item = (MySigCap)sigcaps[i];
					//
					if (item.page == j && !item.system)
						{
						// Example: a box at X 1440 on a 12240-twip page starts at about 0.118 of
						// the width.
						Size sspot		= ((InfoPage)state.page.list[j - 1]).area;
						RectangleF zone	= item.Area(sspot);
						//
						CanvasSigTag tag= item.Tag();
						preview.HotSpotAdd(nitem, zone, tag, true);
						}
					}
				}
			}
		//
		preview.Resume();
		}

	/// <summary>
	/// Base64 of the same bytes FileOut writes; TextIn reverses it.
	/// </summary>
	public string TextOut()
		{
		byte[] data  = DataOut();
		string out64 = Convert.ToBase64String(data);
		return out64;
		}

	/// <summary>
	/// Goes through a temporary file so one writer serves both files and memory; the file is
	/// deleted once its bytes are read.
	/// </summary>
	public byte[] DataOut()
		{
		string fname = Path.GetTempFileName();
		//
		FileOut(fname);
		byte[] data  = (byte[])RawFile.Read(fname);
		File.Delete(fname);
		//
		return data;
		}

	/// <summary>
	/// Writes the document as tagged records: the CanvasHead head, 0xFF with the default page size,
	/// 0xFE with every page's size, then fonts (1), words (2), lines (3), polygons (4), images (5),
	/// signature boxes (6), signature dates (7) and a 0x00 end mark. Fonts come before words and
	/// dates because those refer to fonts by record order. Page numbers, coordinates and string
	/// lengths are written as 16-bit values, and font indexes and font sizes as single bytes.
	/// </summary>
	public void FileOut(string fname)
		{
		UTF8Encoding utf = new UTF8Encoding();
		FileStream fs    = new FileStream(fname, FileMode.Create, FileAccess.Write);
		CanvasHead ch    = new CanvasHead();
		//
		// Head (0)
		//
		ch.Write(fs);
		//
		// Header (255)
		//
		ByteStream.PutByte(fs, 0xFF);
		ByteStream.PutInt32(fs, state.page.psize.Width);
		ByteStream.PutInt32(fs, state.page.psize.Height);
		//
		// Expanded Page Table (254)
		//
		ByteStream.PutByte(fs, 0xFE);
		ByteStream.PutInt16(fs, (short)state.page.total);
		//
		int size = state.page.total;
		for (int j = 0; j < size; j++)
			{
			Size asize = state.page.GetArea(j + 1);
			ByteStream.PutInt32(fs, asize.Width);
			ByteStream.PutInt32(fs, asize.Height);
			}
		//
		// Fonts (1)
		//
		size = fonts.Count;
		for (int j = 0; j < size; j++)
			{
			MyFont font = (MyFont)fonts[j];
			//
			ByteStream.PutByte(fs, 0x01);
			// Strings are UTF-8 with their 16-bit byte count in front.
			byte[] f64 = utf.GetBytes(font.name);
			int flen   = f64.Length;
			ByteStream.PutInt16(fs, (short)flen);
			fs.Write(f64, 0, flen);
			ByteStream.PutByte(fs, (byte)font.size);
			// Flag bits: 0x01 bold, 0x02 underline, 0x04 italic, 0x10 superscript, 0x20 subscript.
			byte fbits = 0x00;
			if (font.bold)	fbits |= 0x01;
			if (font.under)	fbits |= 0x02;
			if (font.italic)fbits |= 0x04;
			if (font.super)	fbits |= 0x10;
			if (font.sub)	fbits |= 0x20;
			ByteStream.PutByte(fs, fbits);
			}
		//
		// Words (2)
		//
		size = words.Count;
		for (int j = 0; j < size; j++)
			{
			MyWord word = (MyWord)words[j];
			//
			ByteStream.PutByte(fs, 0x02);
			// Words are stored as already laid out: page, position, font index, ARGB color and
			// UTF-8 text. Their size is re-measured when read.
			ByteStream.PutInt16(fs, (short)word.page);
			ByteStream.PutInt16(fs, (short)word.pdraw.X);
			ByteStream.PutInt16(fs, (short)word.pdraw.Y);
			ByteStream.PutByte(fs, (byte)word.fnum);
			ByteStream.PutInt32(fs, word.c_text.ToArgb());
			byte[] t64 = utf.GetBytes(word.text);
			int tlen   = t64.Length;
			ByteStream.PutInt16(fs, (short)tlen);
			fs.Write(t64, 0, tlen);
			}
		//
		// Lines (3)
		//
		size = lines.Count;
		for (int j = 0; j < size; j++)
			{
			MyLine line = (MyLine)lines[j];
			//
			ByteStream.PutByte(fs, 0x03);
			ByteStream.PutInt16(fs, (short)line.page);
			ByteStream.PutInt16(fs, (short)line.a.X);
			ByteStream.PutInt16(fs, (short)line.a.Y);
			ByteStream.PutInt16(fs, (short)line.b.X);
			ByteStream.PutInt16(fs, (short)line.b.Y);
			ByteStream.PutInt16(fs, (short)line.wide);
			ByteStream.PutInt32(fs, line.c_line.ToArgb());
			}
		//
		// Polys (4)
		//
		size = polys.Count;
		for (int j = 0; j < size; j++)
			{
			MyPoly poly = (MyPoly)polys[j];
			//
			ByteStream.PutByte(fs, 0x04);
			ByteStream.PutInt16(fs, (short)poly.page);
			//
			int np = poly.points.Length;
			ByteStream.PutInt16(fs, (short)np);
			for (int i = 0; i < np; i++)
				{
				ByteStream.PutInt16(fs, (short)poly.points[i].X);
				ByteStream.PutInt16(fs, (short)poly.points[i].Y);
				}
			ByteStream.PutInt16(fs, (short)poly.wide);
			byte fbits = 0x00;
			if (poly.d_line)	fbits |= 0x01;
			if (poly.d_fill)	fbits |= 0x02;
			ByteStream.PutByte(fs, fbits);
			ByteStream.PutInt32(fs, poly.c_line.ToArgb());
			ByteStream.PutInt32(fs, poly.c_fill.ToArgb());
			}
		//
		// Images (5)
		//
		size = images.Count;
		for (int j = 0; j < size; j++)
			{
			MyImage image = (MyImage)images[j];
			//
			ByteStream.PutByte(fs, 0x05);
			ByteStream.PutInt16(fs, (short)image.page);
			ByteStream.PutInt16(fs, (short)image.pdraw.X);
			ByteStream.PutInt16(fs, (short)image.pdraw.Y);
			ByteStream.PutInt16(fs, (short)image.sdraw.Width);
			ByteStream.PutInt16(fs, (short)image.sdraw.Height);
			//
			int refer = image.refer;
			if (refer != -1)
				{
				ByteStream.PutByte(fs, 0x00);
				ByteStream.PutInt16(fs, (short)refer);
				}
			else {
				ByteStream.PutByte(fs, 0x01);
				byte[] bshow = null;
				//
				if (image.CacheValid)
					{
					bshow = CacheIn(image.CacheFile(i_type));
					}
				if (bshow == null)
					{
					string tname = Path.GetTempFileName();
					//
					ImageSave(image.bshow, tname);
					FileStream fi = new FileStream(tname, FileMode.Open, FileAccess.Read);
					int flen      = (int)fi.Length; 
					bshow         = new byte[flen];
					fi.Read(bshow, 0, flen);
					fi.Close();
					File.Delete(tname);
					//
					if (image.CacheValid)
						{
						CacheOut(image.CacheFile(i_type), bshow);
						}
					}
				//
				ByteStream.PutInt32(fs, bshow.Length);
				fs.Write(bshow, 0, bshow.Length);
				}
			}
		//
		// SigCaps (6)
		//
		size = sigcaps.Count;
		for (int j = 0; j < size; j++)
			{
			MySigCap sigcap = (MySigCap)sigcaps[j];
			//
			ByteStream.PutByte(fs, 0x06);
			ByteStream.PutInt16(fs, (short)sigcap.page);
			ByteStream.PutInt16(fs, (short)sigcap.pdraw.X);
			ByteStream.PutInt16(fs, (short)sigcap.pdraw.Y);
			ByteStream.PutInt16(fs, (short)sigcap.sdraw.Width);
			ByteStream.PutInt16(fs, (short)sigcap.sdraw.Height);
			//
			byte[] cname = utf.GetBytes(sigcap.name);
			int clen     = cname.Length;
			ByteStream.PutInt16(fs, (short)clen);
			fs.Write(cname, 0, clen);
			//
			ByteStream.PutBoolean(fs, sigcap.system);
			ByteStream.PutBoolean(fs, sigcap.certify);
			//
			ByteStream.PutInt32(fs, sigcap.c_ink.ToArgb());
			ByteStream.PutBoolean(fs, sigcap.signed);
			//
			byte[] bshow = new byte[0];
			if (sigcap.bshow != null)
				{
				string tname = Path.GetTempFileName();
				//
				ImageSave(sigcap.bshow, tname);
				FileStream fi = new FileStream(tname, FileMode.Open, FileAccess.Read);
				clen          = (int)fi.Length; 
				bshow         = new byte[clen];
				fi.Read(bshow, 0, clen);
				fi.Close();
				File.Delete(tname);
				}
			ByteStream.PutInt32(fs, bshow.Length);
			if (bshow.Length > 0)
				{
				fs.Write(bshow, 0, bshow.Length);
				}
			}
		//
		// SigDates (7)
		//
		size = sigdates.Count;
		for (int j = 0; j < size; j++)
			{
			MySigDate sigdate = (MySigDate)sigdates[j];
			//
			ByteStream.PutByte(fs, 0x07);
			ByteStream.PutInt16(fs, (short)sigdate.page);
			ByteStream.PutInt16(fs, (short)sigdate.pdraw.X);
			ByteStream.PutInt16(fs, (short)sigdate.pdraw.Y);
			//
			byte[] link = utf.GetBytes(sigdate.link);
			int llen    = link.Length;
			ByteStream.PutInt16(fs, (short)llen);
			fs.Write(link, 0, llen);
			//
			byte[] name = utf.GetBytes(sigdate.name);
			int nlen    = name.Length;
			ByteStream.PutInt16(fs, (short)nlen);
			fs.Write(name, 0, nlen);
			//
			byte[] frmt = utf.GetBytes(sigdate.format);
			int flen    = frmt.Length;
			ByteStream.PutInt16(fs, (short)flen);
			fs.Write(frmt, 0, flen);
			//
			ByteStream.PutDateTime(fs, sigdate.dshow);
			ByteStream.PutByte(fs, (byte)sigdate.fnum);
			ByteStream.PutInt32(fs, sigdate.c_text.ToArgb());
			}
		// The zero byte ends FileIn's read loop.
		ByteStream.PutByte(fs, 0x00);
		fs.Close();
		}

	public void TextIn(string text)
		{
		TextIn(text, false);
		}

	/// <summary>
	/// Decodes the Base64 from TextOut and loads it; append adds pages after the existing ones
	/// instead of replacing the document.
	/// </summary>
	public void TextIn(string text, bool append)
		{
		//
		// Load File from Text (Append/Replace?)
		//
		byte[] data = Convert.FromBase64String(text);
		DataIn(data, append);
		}

	public void DataIn(byte[] data)
		{
		DataIn(data, false);
		}

	/// <summary>
	/// The temp file is removed even when loading throws.
	/// </summary>
	public void DataIn(byte[] data, bool append)
		{
		string fname = Path.GetTempFileName();
		RawFile.Write(fname, data);
		//
		try
			{
			FileIn(fname, append);
			}
		finally
			{
			File.Delete(fname);
			}
		}

	public void FileIn(string fname)
		{
		FileIn(fname, false);
		}

	/// <summary>
	/// Without append the canvas is reset first, keeping the same printer. With append the file's
	/// pages are numbered after the existing ones and its fonts and image references are remapped.
	/// Records are read until 0x00, and any unknown type throws.
	/// </summary>
	public void FileIn(string fname, bool append)
		{
		if (!append)
			{
			Reset(device.name);
			}
		if (File.Exists(fname))
			{
			//
			// Needed for esoteric font metrics
			//
			Bitmap   test			= new Bitmap(1, 1);
			Graphics gtest			= Graphics.FromImage(test);
			UTF8Encoding utf		= new UTF8Encoding();
			FileStream fs			= new FileStream(fname, FileMode.Open, FileAccess.Read);
			CanvasHead ch			= new CanvasHead();
			// Offset added to every page number read; appending to a 3-page canvas puts the file's
			// page 1 on page 4.
			int page_base			= state.page.total;
			// Maps font record order in the file to indexes in fonts; identical specs collapse
			// onto one entry.
			ArrayList tran			= new ArrayList();
			// Image references in the file are relative to this base.
			int base_images			= images.Count;
			//
			// Verify & Skip Header
			//
			try
				{
			// Checks the head written by CanvasHead and leaves the stream positioned after it.
			ch.Test(fs);
			//
			// Process File
			//
			bool loop = true;
			do
				{
				int  n;
				int  n1;
				int  n2;
				int  p;
				byte[] b = null;
				string s;
				int j;
				byte bits;
				bool under,bold,italic,super,sub;
				MyWord word;
				MyLine line;
				MyPoly poly;
				MyImage image;
				MySigCap item;
				MySigDate date;
				//
				// Get Record Type
				//
				byte type = ByteStream.GetByte(fs);
				switch (type)
					{
				case 0xFE:
					// Sizes go to pages page_base + 1 onward; SetArea range-checks each one.
					n	= ByteStream.GetInt16(fs);
					for (int j2 = 0; j2 < n; j2++)
						{
						n1 = ByteStream.GetInt32(fs);
						n2 = ByteStream.GetInt32(fs);
						//
						state.page.SetArea(page_base + j2 + 1, new Size(n1, n2));
						}
					break;
				// Only a replacing load adopts the file's default size, by resetting again with
				// it. FileOut writes this record before the page table, so this reset does not
				// wipe page sizes read from the file.
				case 0xFF:
					n1	= ByteStream.GetInt32(fs);
					n2	= ByteStream.GetInt32(fs);
					//
					if (!append)
						{
						Reset(device.name, n1, n2);
						}
					break;
				case 0x00:
					loop = false;
					break;
				case 0x01:
					n	 = ByteStream.GetInt16(fs);
					b	 = ReadBlock(fs, n);
					s	 = utf.GetString(b, 0, n);
					p	 = ByteStream.GetByte(fs);
					bits = ByteStream.GetByte(fs);
					under  = ((bits & 0x01) == 0x01);
					bold   = ((bits & 0x02) == 0x02);
					italic = ((bits & 0x04) == 0x04);
					super  = ((bits & 0x10) == 0x10);
					sub	   = ((bits & 0x20) == 0x20);
					//
					// map into fonts
					//
					tran.Add(LoadFont(s, p, under, bold, italic, super, sub));
					break;
				case 0x02:
					word = new MyWord();
					// ReadPage adds page_base and rejects results below 1.
					word.page		= ReadPage(fs, page_base);
					word.pdraw.X	= (int)ByteStream.GetInt16(fs);
					word.pdraw.Y	= (int)ByteStream.GetInt16(fs);
					word.fnum		= FontIndex(tran, (int)ByteStream.GetByte(fs));
					word.c_text		= Color.FromArgb(ByteStream.GetInt32(fs));
					n				= ByteStream.GetInt16(fs);
					b				= ReadBlock(fs, n);
					word.text	 	= utf.GetString(b, 0, n);
					//
					word.sdraw		= TextSize(word.text, (MyFont)fonts[word.fnum],  device.paper.ppi.Height, gtest);
					//
					words.Add(word);
					// Dirty creates page entries up to this page when the file's page table was
					// shorter.
					state.page.Dirty(word.page, ColorTest(word.c_text));
					break;
				case 0x03:
					line  = new MyLine();
					line.page		= ReadPage(fs, page_base);
					line.a.X		= (int)ByteStream.GetInt16(fs);
					line.a.Y		= (int)ByteStream.GetInt16(fs);
					line.b.X		= (int)ByteStream.GetInt16(fs);
					line.b.Y		= (int)ByteStream.GetInt16(fs);
					line.wide		= ByteStream.GetInt16(fs);
					line.c_line		= Color.FromArgb(ByteStream.GetInt32(fs));
					lines.Add(line);
					state.page.Dirty(line.page, ColorTest(line.c_line));
					break;
				case 0x04:
					poly = new MyPoly();
					poly.page		= ReadPage(fs, page_base);
					// A negative count throws; unlike PutPolygon, fewer than three points are
					// accepted here.
					p				= ByteStream.GetInt16(fs);
					if (p < 0)
						{
						throw new Exception("Library.Canvas - Invalid number of points in file \"" + fname + "\"");
						}
					poly.points		= new Point[p];
					for (int j2 = 0; j2 < p; j2++)
						{
						poly.points[j2].X	= (int)ByteStream.GetInt16(fs);
						poly.points[j2].Y	= (int)ByteStream.GetInt16(fs);
						}
					poly.wide = ByteStream.GetInt16(fs);
					bits  = ByteStream.GetByte(fs);
					if ((bits & 0x01) == 0x01)	poly.d_line = true;
					if ((bits & 0x02) == 0x02)	poly.d_fill = true;
					poly.c_line	= Color.FromArgb(ByteStream.GetInt32(fs));
					poly.c_fill	= Color.FromArgb(ByteStream.GetInt32(fs));
					polys.Add(poly);
					if (poly.d_line)
						state.page.Dirty(poly.page, ColorTest(poly.c_line));
					if (poly.d_fill)
						state.page.Dirty(poly.page, ColorTest(poly.c_fill));
					break;
				case 0x05:
					image = new MyImage();
					image.page		= ReadPage(fs, page_base);
					image.pdraw.X		= (int)ByteStream.GetInt16(fs);
					image.pdraw.Y		= (int)ByteStream.GetInt16(fs);
					image.sdraw.Width	= (int)ByteStream.GetInt16(fs);
					image.sdraw.Height	= (int)ByteStream.GetInt16(fs);
					j                   = ByteStream.GetByte(fs);
					if (j == 0x00)
						{
						// The reference must point to an image already read from this same file.
						image.refer		= base_images + ByteStream.GetInt16(fs);
						if (image.refer < base_images || image.refer >= images.Count)
							{
							throw new Exception("Library.Canvas - Invalid image reference in file \"" + fname + "\"");
							}
						}
					else if (j == 0x01)
						{
						// The embedded bytes go to a temp file so Picture.SafeLoad can read them;
						// the file is deleted even when loading fails.
						n	= ByteStream.GetInt32(fs);
						b	= ReadBlock(fs, n);
						//
						string image_name = Path.GetTempFileName();
						FileStream fi = new FileStream(image_name, FileMode.Create, FileAccess.Write);
						fi.Write(b, 0, n);
						fi.Close();
						try
							{
							image.bshow = Picture.SafeLoad(image_name);
							}
						finally
							{
							File.Delete(image_name);
							}
						}
					// Loaded images keep crc 0, so PutImage's duplicate search never matches them
					// and they are never cached.
					images.Add(image);
					state.page.Dirty(image.page, 2);
					break;
				case 0x06:
					item = new MySigCap();
					item.page		= ReadPage(fs, page_base);
					item.pdraw.X	= (int)ByteStream.GetInt16(fs);
					item.pdraw.Y	= (int)ByteStream.GetInt16(fs);
					item.sdraw.Width= (int)ByteStream.GetInt16(fs);
					item.sdraw.Height= (int)ByteStream.GetInt16(fs);
					n				= ByteStream.GetInt16(fs);
					b				= ReadBlock(fs, n);
					item.name		= utf.GetString(b, 0, n);
					item.system		= ByteStream.GetBoolean(fs);
					item.certify	= ByteStream.GetBoolean(fs);
					item.c_ink		= Color.FromArgb(ByteStream.GetInt32(fs));
					item.signed		= ByteStream.GetBoolean(fs);
					n				= ByteStream.GetInt32(fs);
					if (n > 0)
						{
						b						= ReadBlock(fs, n);
						//
						item.bshow = Picture.FromByte(b);
						}
					//
					if (FindSigCap(item.name) != null)
						{
						// Names must stay unique across what was already loaded and the file.
						throw new Exception("Library.Canvas.FileIn [0x06 = SigCap] - Duplicate name \"" + item.name + "\"");
						}
					//
					sigcaps.Add(item);
					state.page.Dirty(item.page, ColorTest(item.c_ink));
					break;
				case 0x07:
					date = new MySigDate();
					date.page		= ReadPage(fs, page_base);
					date.pdraw.X	= (int)ByteStream.GetInt16(fs);
					date.pdraw.Y	= (int)ByteStream.GetInt16(fs);
					n				= ByteStream.GetInt16(fs);
					b				= ReadBlock(fs, n);
					date.link		= utf.GetString(b, 0, n);
					n				= ByteStream.GetInt16(fs);
					b				= ReadBlock(fs, n);
					date.name		= utf.GetString(b, 0, n);
					n				= ByteStream.GetInt16(fs);
					b				= ReadBlock(fs, n);
					date.format		= utf.GetString(b, 0, n);
					// format is read before dshow because the dshow setter formats the text with
					// it.
					date.dshow		= ByteStream.GetDateTime(fs);
					// FontIndex only accepts indexes of font records already read from this file.
					date.fnum		= FontIndex(tran, (int)ByteStream.GetByte(fs));
					date.c_text		= Color.FromArgb(ByteStream.GetInt32(fs));
					//
					// Recalc Width/Height
					//
					date.sdraw		= TextSize(date.text, (MyFont)fonts[date.fnum], device.paper.ppi.Height, gtest);
					//
					if (FindSigDate(date.name) != null)
						{
						throw new Exception("Library.Canvas.FileIn [0x07 = SigDate] - Duplicate name \"" + date.name + "\"");
						}
					//
					sigdates.Add(date);
					state.page.Dirty(date.page, ColorTest(date.c_text));
					break;
				default:
					throw new Exception("Library.Canvas - Unknown record type in file \"" + fname + "\"");
					}
				} while (loop);
				}
			finally
				{
				// Runs on success and on every throw above, releasing the file and the scratch
				// Graphics.
				fs.Close();
				gtest.Dispose();
				test.Dispose();
				}
			}
		else {
			throw new Exception("Library.Canvas - File \"" + fname + "\" not found");
			}
		}

	public void Import(Canvas c)
		{
		Import(c, false);
		}

	/// <summary>
	/// Copies another canvas's pages and items into this one. Without append it first resets to the
	/// other canvas's default page size; with append the other canvas's pages follow the existing
	/// ones. Items are cloned, their page numbers offset, and font indexes remapped through
	/// LoadFont.
	/// </summary>
	public void Import(Canvas c, bool append)
		{
		if (!append)
			{
			Reset(device.name, c.PageSizeWidth, c.PageSizeHeight);
			}
		int j;
		int page_base			= state.page.total;
		ArrayList tran			= new ArrayList();
		int base_images			= images.Count;
		//
		// Pages
		//
		
		int size = c.state.page.total;
		for (j = 0; j < size; j++)
			{
			// Page sizes are copied before the items, so Dirty below finds them already in place.
			state.page.SetArea(page_base + j + 1, c.state.page.GetArea(j + 1));
			}
		//
		// Fonts
		//
		size = c.fonts.Count;
		for (j = 0; j < size; j++)
			{
			MyFont font0 = (MyFont)c.fonts[j];
			tran.Add(LoadFont(font0.name, font0.size, font0.bold, font0.under, font0.italic, font0.super, font0.sub));
			}
		//
		// Words
		//
		size = c.words.Count;
		for (j = 0; j < size; j++)
			{
			// Each word is a new object with its own text, and its fnum is mapped through tran, so
			// the two canvases share no font entries.
			MyWord word = ((MyWord)c.words[j]).Clone();
			word.page	+= page_base;
			word.fnum	 = (int)(tran[word.fnum]);
			words.Add(word);
			state.page.Dirty(word.page, ColorTest(word.c_text));
			}
		//
		// Lines
		//
		size = c.lines.Count;
		for (j = 0; j < size; j++)
			{
			MyLine line = ((MyLine)c.lines[j]).Clone();
			line.page += page_base;
			lines.Add(line);
			state.page.Dirty(line.page, ColorTest(line.c_line));
			}
		//
		// Polys
		//
		size = c.polys.Count;
		for (j = 0; j < size; j++)
			{
			MyPoly poly = ((MyPoly)c.polys[j]).Clone();
			poly.page += page_base;
			polys.Add(poly);
			if (poly.d_line)
				state.page.Dirty(poly.page, ColorTest(poly.c_line));
			if (poly.d_fill)
				state.page.Dirty(poly.page, ColorTest(poly.c_fill));
			}
		//
		// Images
		//
		size = c.images.Count;
		for (j = 0; j < size; j++)
			{
			MyImage image = ((MyImage)c.images[j]).Clone();
			image.page	+= page_base;
			//
			if (image.refer != -1)
				{
				// A reference is shifted by the number of images present before the import, then
				// followed one step. If its target was itself turned into a reference to an
				// existing image by the CRC match below, this item points straight at that image's
				// owner.
				image.refer += base_images;
			//
			// Fix Friend References
			//
				int k = image.refer;
				MyImage imgk = (MyImage)images[k];
				if (imgk.refer != -1)
					{
					k = imgk.refer;
					}
				image.refer = k;
				}
			//
			// Search for Identical Image
			//
			else if (image.crc != 0)
				{
				// An imported owner whose CRC equals an existing image's becomes a reference to
				// it, and clearing bshow disposes the copy Clone made. Only the CRC is compared
				// here, not the pixels.
				for (int k = 0; k < base_images; k++)
					{
					if (((MyImage)images[k]).crc == image.crc)
						{
						image.refer     = k;
						image.crc       = 0;
						image.cache     = false;
						image.bshow     = null;
						break;
						}
					}
				}
			images.Add(image);
			state.page.Dirty(image.page, 2);
			}
		//
		// SigCaps
		//
		size = c.sigcaps.Count;
		for (j = 0; j < size; j++)
			{
			MySigCap sigcap = ((MySigCap)c.sigcaps[j]).Clone();
			sigcap.page	+= page_base;
			// A name already used by a signature box here throws.
			if (FindSigCap(sigcap.name) != null)
				{
				throw new Exception("Library.Canvas.Import [SigCap] - Duplicate name \"" + sigcap.name + "\"");
				}
			//
			sigcaps.Add(sigcap);
			state.page.Dirty(sigcap.page, ColorTest(sigcap.c_ink));
			}
		//
		// SigDates
		//
		size = c.sigdates.Count;
		for (j = 0; j < size; j++)
			{
			MySigDate sigdate = ((MySigDate)c.sigdates[j]).Clone();
			sigdate.page	+= page_base;
			sigdate.fnum	 = (int)(tran[sigdate.fnum]);
			if (FindSigDate(sigdate.name) != null)
				{
				throw new Exception("Library.Canvas.Import [SigDate] - Duplicate name \"" + sigdate.name + "\"");
				}
			//
			sigdates.Add(sigdate);
			state.page.Dirty(sigdate.page, ColorTest(sigdate.c_text));
			}
		}

	//
	// See:
	// PDF Reference, Second Edition - Adobe Systems Incorporated
	// Portable Document Format (.pdf) (12 Jun 01) Version 4.0
	//
	public void ExportToPDF(string fname)
		{
		// Writes a PDF 1.1 file in one pass. The order is: info dictionary, the standard Type 1
		// fonts in use, one LZW-compressed image object per owned bitmap, a shared resource
		// dictionary, catalog and page tree, then a content stream and a page object per page, and
		// finally the cross-reference table. objpos collects each object's byte offset in
		// object-number order (object n at objpos[n-1]), and outpos counts bytes written so the
		// offsets are exact. Twips become points by * 72 / 1440, and y is flipped because PDF's
		// origin is the bottom-left corner.
		FileStream fs		= new FileStream(fname, FileMode.Create, FileAccess.Write);
		// The title is the part of the path after the last backslash.
		string title		= fname.Substring(fname.LastIndexOf('\\') + 1);
		//
		int outpos			= 0;
		ArrayList objpos	= new ArrayList();
		// Byte offset of the xref table, written after startxref.
		int objh			= 0;
		int objinfo			= 0;
		int objcat			= 0;
		int objpages		= 0;
		int objimages		= 0;
		// Object number just before the first font object; the resource loop counts it up again in
		// the same order.
		int objfhase		= 0;
		int objpage0		= 0;
		//
		ArrayList ifonts	= new ArrayList();
		// Index layout is fixed: 0 Times, 4 Helvetica, 8 Courier, plus 1 for bold and 2 for
		// italic.
		ifonts.Add(new PDF_Font("Times-Roman"));
		ifonts.Add(new PDF_Font("Times-Bold"));
		ifonts.Add(new PDF_Font("Times-Italic"));
		ifonts.Add(new PDF_Font("Times-BoldItalic"));
		ifonts.Add(new PDF_Font("Helvetica"));
		ifonts.Add(new PDF_Font("Helvetica-Bold"));
		ifonts.Add(new PDF_Font("Helvetica-Oblique"));
		ifonts.Add(new PDF_Font("Helvetica-BoldOblique"));
		ifonts.Add(new PDF_Font("Courier"));
		ifonts.Add(new PDF_Font("Courier-Bold"));
		ifonts.Add(new PDF_Font("Courier-Oblique"));
		ifonts.Add(new PDF_Font("Courier-BoldOblique"));
		//
		ArrayList xfonts	= new ArrayList();
		//
		//
		// Head
		//
		outpos				+= WriteString(fs, "%PDF-1.1\r\n");
		// Offset of object 1, the info dictionary.
		objpos.Add(outpos);
		//
		//
		// Info
		//
		outpos				+= WriteString(fs, (objpos.Count).ToString() + " 0 obj\r\n<<\r\n");
		outpos				+= WriteString(fs, "  /Title (" + title + ")\r\n");
		outpos				+= WriteString(fs, "  /Creator (.NET Canvas Version 1)\r\n");
		outpos				+= WriteString(fs, "  /Producer (Copyright 2003-2013 TelnoVio, Inc.)\r\n");
		outpos				+= WriteString(fs, "  /CreationDate (D:" + DateTime.Now.ToString("yyyyMMddHHmmss") + ")\r\n");
		outpos				+= WriteString(fs, ">>\r\nendobj\r\n");
		// The info dictionary is always object 1.
		objinfo				= objpos.Count;
		//
		//
		//
		// Fonts
		//
		int size0			= fonts.Count;
		for (int j = 0; j < size0; j++)
			{
			MyFont font			= (MyFont)fonts[j];
			int finx			= 0;
			// Names containing "Arial" or "Sans" map to Helvetica, "Courier" maps to Courier, and
			// anything else to Times; the search is case-sensitive. Example: bold italic Arial
			// gives 4 + 1 + 2 = 7, Helvetica-BoldOblique. Underline has no counterpart in this
			// output.
			if (font.name.IndexOf("Arial") != -1 ||
				font.name.IndexOf("Sans")  != -1)
				{
				finx		= 4;
				}
			else if (font.name.IndexOf("Courier") != -1)
				{
				finx		= 8;
				}
			if (font.bold)
				{
				finx++;
				}
			if (font.italic)
				{
				finx	+= 2;
				}
			// xfonts[j] is the standard font index for canvas font j; content streams use it as
			// the /F resource name.
			xfonts.Add(finx);
			//
			PDF_Font pf	= (PDF_Font)ifonts[finx];
			// Only standard fonts flagged here get objects and resource entries.
			pf.f_ref	= true;
			}
		int size1			= ifonts.Count;
		objfhase			= objpos.Count;
		for (int j = 0; j < size1; j++)
			{
			PDF_Font ifont= (PDF_Font)ifonts[j];
			if (ifont.f_ref)
				{
				objpos.Add(outpos);
				outpos		+= WriteString(fs, (objpos.Count).ToString() + " 0 obj\r\n<<\r\n");
				outpos		+= WriteString(fs, "  /Type /Font\r\n");
				outpos		+= WriteString(fs, "  /Subtype /Type1\r\n");
				outpos		+= WriteString(fs, "  /BaseFont /" + ifont.f_name + "\r\n");
				outpos		+= WriteString(fs, "  /Encoding /WinAnsiEncoding\r\n");
				outpos		+= WriteString(fs, ">>\r\nendobj\r\n");
				}
			}
		// Object number just before the first image object.
		objimages			= objpos.Count;
		//
		//
		// Images
		//
		ArrayList pos_i		= new ArrayList();
		int size2			= images.Count;
		for (int j = 0; j < size2; j++)
			{
			MyImage image		= (MyImage)images[j];
			// References hold no bitmap, so only owners produce image objects. pos_i gets 0 for
			// references, and content streams look up their owner's entry instead.
			Bitmap  vimage		= image.bshow;
			//
			if (vimage != null)
				{
				int w			= vimage.Size.Width;
				int h			= vimage.Size.Height;
				byte[] data		= null;
				//
				// Prepare Compressed Image
				//
				if (image.CacheValid)
					{
					// Cached LZW bytes are reused only with a cache directory and a nonzero CRC.
					data			= CacheIn(image.CacheFile("PDF"));
					}
				if (data == null)
					{
					// Drawing onto white first flattens any transparency, since the image is
					// written as plain RGB.
					Bitmap canvas	= new Bitmap(w, h);
					Graphics gCanvas= Graphics.FromImage(canvas);
					gCanvas.FillRectangle(Brushes.White, 0, 0, w, h);
					gCanvas.DrawImage(vimage, 0, 0);
					gCanvas.Dispose();
					//
					int[] pixels	= Imaging.GetPixels(canvas);
					canvas.Dispose();
					int pixcount	= w * h;
					//
					PDF_Table table = new PDF_Table();
					PDF_Bits bits	= new PDF_Bits();
					//
					int w_size		= 0;
					int w_data		= 0;
					//
					w_size			= 9;
					// The stream opens with the clear code at 9 bits.
					w_data			= table.c_cc;
					bits.Data(w_size, w_data);
					//
					string pword	= String.Empty;
					string pnext	= String.Empty;
					int    psnum	= 0;
					// Classic LZW over the R, G and B bytes of every pixel. pword is the longest
					// string found in the table so far and psnum its code. When pword plus the
					// next byte is new, psnum is emitted, the new string is added, and matching
					// restarts from that byte, whose code is its own value.
					for (int j2 = 0; j2 < pixcount; j2++)
						{
						int pbdat	= pixels[j2];
						for (int i = 0; i < 3; i++)
							{
							// Shifting by (2 - i) * 8 picks out R, then G, then B, and the cast
							// keeps the low byte; a pixel of 0x00336699 gives 0x33, 0x66, 0x99.
							byte pdot		= (byte)(pbdat >> (2 - i) * 8);
							char[] pd		= {(char)pdot};
							string pc		= new string(pd);
							pnext			= pword + pc;
							int pfind		= table.Find(pnext);
							if (pfind == -1)
								{
								pfind		= pdot;
								pword		= pc;
								w_data		= psnum;
								bits.Data(w_size, w_data);
								table.Add(pnext);
								// When the table reaches 2^w_size entries the code width grows by
								// one bit. At 12 bits a clear code is emitted instead, and both
								// the table and the width start over at 9. Example: after the
								// entry numbered 511 is added, snum is 512 and later codes use 10
								// bits.
								if (table.snum == (1 << w_size))
									{
									if (w_size == 12)
										{
										w_data		= table.c_cc;
										bits.Data(w_size, w_data);
										table.Init();
										w_size		= 9;
										}
									else {
										w_size++;
								    	}
							    	}
								}
							else {
								pword		= pnext;
								}
							psnum			= pfind;
							}
						}
					//
					w_data			= psnum;
					// The pending match and then the end-of-information code close the stream.
					bits.Data(w_size, w_data);
					//
					w_data			= table.c_eoi;
					bits.Data(w_size, w_data);
					//
					data			= bits.Get();
					// The encoded bytes are cached under the "PDF" type, apart from FileOut's
					// encodings.
					if (image.CacheValid)
						{
						CacheOut(image.CacheFile("PDF"), data);
						}
					//
					}
				//
				// XObject Image
				//
				objpos.Add(outpos);
				outpos		+= WriteString(fs, (objpos.Count).ToString() + " 0 obj\r\n<<\r\n");
				outpos		+= WriteString(fs, "  /Type /XObject\r\n");
				outpos		+= WriteString(fs, "  /Subtype /Image\r\n");
				outpos		+= WriteString(fs, "  /Width " + w.ToString() + "\r\n");
				outpos		+= WriteString(fs, "  /Height " + h.ToString() + "\r\n");
				outpos		+= WriteString(fs, "  /BitsPerComponent 8\r\n");
				outpos		+= WriteString(fs, "  /ColorSpace /DeviceRGB\r\n");
				// The stream length is the exact byte count of the LZW data.
				outpos		+= WriteString(fs, "  /Length " + data.Length.ToString() + "\r\n");
				outpos		+= WriteString(fs, "  /Filter /LZWDecode\r\n");
				outpos		+= WriteString(fs, ">>\r\nstream\r\n");
				//
				// Write as Image to PDF
				//
				fs.Write(data, 0, data.Length);
				outpos		+= data.Length;
				//
				outpos		+= WriteString(fs, "\r\nendstream\r\nendobj\r\n");
				// Stores the 1-based position among image objects: the object number is objimages
				// + position and the resource name is /I(position - 1).
				pos_i.Add(objpos.Count - objimages);
				}
			else {
				pos_i.Add(0);
				}
			}
		//
		// Resources
		//
		objpos.Add(outpos);
		// objpages is the number of this resource dictionary, which the page tree names as
		// /Resources.
		objpages		= objpos.Count;
		outpos			+= WriteString(fs, (objpos.Count).ToString() + " 0 obj\r\n<<\r\n");
		outpos			+= WriteString(fs, "  /Font\r\n  <<\r\n");
		int size3		= ifonts.Count;
		for (int j = 0; j < size3; j++)
			{
			PDF_Font ifont	= (PDF_Font)ifonts[j];
			if (ifont.f_ref)
				{
				objfhase++;
				// Counting objfhase up in ifonts order reproduces the numbers the font objects
				// were written with, while the resource name keeps the ifonts index, for example
				// /F4 for Helvetica.
				outpos			+= WriteString(fs, "    /F" + j.ToString() + " " + objfhase.ToString() + " 0 R\r\n");
				}
			}
		outpos			+= WriteString(fs, "  >>\r\n");
		if (size2 > 0)
			{
			outpos			+= WriteString(fs, "  /XObject\r\n  <<\r\n");
			for (int j = 0; j < size2; j++)
				{
				int siposi		= (int)pos_i[j];
				if (siposi > 0)
					outpos			+= WriteString(fs, "    /I" + (siposi - 1).ToString() + " " + (objimages + siposi).ToString() + " 0 R\r\n");
				}
			outpos			+= WriteString(fs, "  >>\r\n");
			}
		outpos			+= WriteString(fs, ">>\r\nendobj\r\n");
		//
		// Catalog
		//
		objpos.Add(outpos);
		outpos			+= WriteString(fs, (objpos.Count).ToString() + " 0 obj\r\n<<\r\n");
		outpos			+= WriteString(fs, "  /Type /Catalog\r\n");
		// The page tree is written as the object right after this catalog.
		size2			= objpos.Count + 1;
		outpos			+= WriteString(fs, "  /Pages " + (size2).ToString() + " 0 R\r\n");
		outpos			+= WriteString(fs, ">>\r\nendobj\r\n");
		objcat			= objpos.Count;
		//
		//
		// Pages
		//
		objpos.Add(outpos);
		outpos			+= WriteString(fs, (objpos.Count).ToString() + " 0 obj\r\n<<\r\n");
		outpos			+= WriteString(fs, "  /Type /Pages\r\n");
		outpos			+= WriteString(fs, "  /Kids\r\n  [\r\n");
		for (int j = 1; j <= state.page.total; j++)
			{
			// Each page writes a content object and then a page object, so page j's object number
			// is the page tree's number plus 2j; a page tree numbered 10 gives pages 12, 14 and
			// 16.
			size3		= objpos.Count + j * 2;
			outpos		+= WriteString(fs, "    " + size3.ToString() + " 0 R\r\n");
			}
		outpos			+= WriteString(fs, "  ]\r\n");
		outpos			+= WriteString(fs, "  /Count " + state.page.total.ToString() + "\r\n");
		outpos			+= WriteString(fs, "  /Resources " + objpages.ToString() + " 0 R\r\n");
		//
		// Page Size
		//
		int psizex		= state.page.psize.Width  * 72 / 1440;
		int psizey		= state.page.psize.Height * 72 / 1440;
		outpos			+= WriteString(fs, "  /MediaBox [ 0 0 " + psizex.ToString() + " " + psizey.ToString() + " ]\r\n");
		outpos			+= WriteString(fs, ">>\r\nendobj\r\n");
		//
		// Content
		//
		objpage0		= objpos.Count;
		// objpage0 is the page tree's number, named as /Parent by every page.
		for (int j = 1; j <= state.page.total; j++)
			{
			Size spage		= state.page.GetArea(j);
			int contx		= spage.Width  * 72 / 1440;
			int conty		= spage.Height * 72 / 1440;
			// Stroke and fill colors are tracked so a color operator is written only when the
			// color changes; both start black, as in a fresh PDF graphics state. Text color shares
			// the fill tracker.
			Color line      = Color.Black;
			Color fill      = Color.Black;
			string content  = String.Empty;
			//
			size0			= images.Count;
			for (int i = 0; i < size0; i++)
				{
				MyImage image	= (MyImage)images[i];
				if (image.page == j)
					{
					int sdrawx	= image.sdraw.Width  * 72 / 1440;
					int sdrawy	= image.sdraw.Height * 72 / 1440;
					int pdrawx	= image.pdraw.X * 72 / 1440;
					// Lower-left corner in points. An image at Y 1440 twips with height 1440 on a
					// 792-point page gets 792 - 72 - 72 = 648.
					int pdrawy	= conty - (image.pdraw.Y * 72 / 1440) - sdrawy;
					// cm scales the unit-square image to the box size and moves it to the corner,
					// and Do paints it.
					int ximage	= (int)pos_i[i];
					//
					int refer	= image.refer;
					// A reference paints its owner's image object.
					if (refer != -1)
						{
						ximage	= (int)pos_i[refer];
						}
					//
					if (ximage > 0)
						content	+= "q\r\n  " 
							+ sdrawx.ToString() + " 0 0 " 
							+ sdrawy.ToString() + " "
							+ pdrawx.ToString() + " "
							+ pdrawy.ToString() + 
							" cm\r\n  /I" + (ximage - 1).ToString() + " Do\r\nQ\r\n";
					}
				}
			size0			= polys.Count;
			for (int i = 0; i < size0; i++)
				{
				MyPoly poly	= (MyPoly)polys[i];
				if (poly.page == j)
					{
					if (poly.d_line && line != poly.c_line)
						{
						line 	= poly.c_line;
						// Components are written as 0..1 with two decimals; 128 becomes 0.50.
						content	+= " " 
							+ ToReal((decimal)line.R / (decimal)255.0, 2) + " "
							+ ToReal((decimal)line.G / (decimal)255.0, 2) + " "
							+ ToReal((decimal)line.B / (decimal)255.0, 2)  
						+ " RG";
						}
					if (poly.d_fill && fill != poly.c_fill)
						{
						fill 	= poly.c_fill;
						content	+= " " 
							+ ToReal((decimal)fill.R / (decimal)255.0, 2) + " "
							+ ToReal((decimal)fill.G / (decimal)255.0, 2) + " "
							+ ToReal((decimal)fill.B / (decimal)255.0, 2)  
						+ " rg";
						}
					//
					int pwide	= poly.wide * 72 / 1440;
					// Widths below one point are raised to 1; a 10-twip width would otherwise give
					// 0.
					if (pwide < 1) pwide = 1;
					content	+= " " + ToReal(pwide, 1) + " w";
					//
					int pcount	= poly.points.Length;
					for (int h = 0; h < pcount; h++)
						{
						int px		= poly.points[h].X * 72 / 1440;
						int py		= conty - poly.points[h].Y * 72 / 1440;
						if (h == 0)
							{
							content	+= " " 
								+ px.ToString() + " "
								+ py.ToString() + 
							" m";
							}
						else {
							content	+= " " 
								+ px.ToString() + " "
								+ py.ToString() + 
							" l";
					    	}
						}
					// h closes the path; B fills and strokes, f only fills, S only strokes.
					content	+= " h";
					if (poly.d_fill)
						{
						if (poly.d_line)
							content	+= " B";
						else
							content	+= " f";
						}
					else if (poly.d_line)
						{
						content	+= " S";
						}
					content	+= "\r\n";
					}
				}
			size0			= lines.Count;
			for (int i = 0; i < size0; i++)
				{
				MyLine line0	= (MyLine)lines[i];
				if (line0.page == j)
					{
					if (line != line0.c_line)
						{
						line 	= line0.c_line;
						content	+= " " 
							+ ToReal((decimal)line.R / (decimal)255.0, 2) + " "
							+ ToReal((decimal)line.G / (decimal)255.0, 2) + " "
							+ ToReal((decimal)line.B / (decimal)255.0, 2)  
						+ " RG";
						}
					int ax		= line0.a.X * 72 / 1440;
					int ay		= conty - line0.a.Y * 72 / 1440;
					int bx		= line0.b.X * 72 / 1440;
					int by		= conty - line0.b.Y * 72 / 1440;
					// Same point conversion and one-point minimum as polygon widths.
					int lwide	= line0.wide * 72 / 1440;
					if (lwide < 1) lwide = 1;
					content	+= " " 
						+ ToReal(lwide, 1) + " w " 
						+ ax.ToString() + " "
						+ ay.ToString() + " m " 
						+ bx.ToString() + " "
						+ by.ToString() + 
					" l S\r\n";
					}
				}
			// All words of the page go into a single text object.
			content			+= "BT\r\n";
			//
			int tfnum		= -1;
			int tfsize		= 0;
			int xdraw		= 0;
			int ydraw		= 0;
			size0			= words.Count;
			for (int i = 0; i < size0; i++)
				{
				MyWord word		= (MyWord)words[i];
				if (word.page == j)
					{
					if (fill != word.c_text)
						{
						fill 	= word.c_text;
						content	+= " " 
							+ ToReal((decimal)fill.R / (decimal)255.0, 2) + " "
							+ ToReal((decimal)fill.G / (decimal)255.0, 2) + " "
							+ ToReal((decimal)fill.B / (decimal)255.0, 2)  
						+ " rg";
						}
					if (tfnum != word.fnum)
						{
						tfnum			= word.fnum;
						MyFont font		= (MyFont)fonts[tfnum];
						tfsize			= font.size;
						if (font.super || font.sub)
							{
							// Super- and subscript text is set at 70 percent, so 12 points becomes
							// 8, matching MyFont.Make.
							tfsize			= (int)((decimal)tfsize * (decimal)0.7);
							}
						content			+= " /F" + ((int)xfonts[tfnum]).ToString() + " " + ToReal(tfsize, 2) + " Tf";
						}
					string wtext		= word.text;
					// Backslash and parentheses are escaped for a PDF literal string; the
					// backslash goes first so the escapes added after it are not doubled.
					wtext	= wtext.Replace("\\", "\\\\");
					wtext	= wtext.Replace("(", "\\(");
					wtext	= wtext.Replace(")", "\\)");
					int wsize			= wtext.Length;
					// Non-ASCII characters are replaced from the end backward so earlier indexes
					// stay valid. The bullet U+2022 becomes byte 0x95; codes below 512 become a
					// three-digit octal escape (233 gives \351, 0x95 gives \225); higher codes are
					// dropped.
					for (int k = wsize; k > 0; k--)
						{
						char wc			= wtext[k - 1];
						if ((int)wc > 127)
							{
							string wx	= String.Empty;
							if ((int)wc == 0x2022)
								{
								wc		= (char)(0x95);
								}
							if ((int)wc < 512)
								{
								wx		= "\\" + ToOctal((int)wc).PadLeft(3, '0');
								}
							wtext	= wtext.Substring(0, k - 1) + wx + wtext.Substring(k);
							}
						}
					int tsdrawx			= word.pdraw.X * 72 / 1440;
					// Approximate baseline: the top of the word in points, minus the font size
					// less one.
					int tsdrawy			= conty - (word.pdraw.Y * 72 / 1440) - (tfsize - 1);
					if (ydraw != tsdrawy && ydraw != 0)
						{
						content		+= "\r\n";
						}
					// Td moves relative to the previous text position, so only the differences
					// from xdraw and ydraw are written. The line break added when y changes only
					// affects how the stream reads.
					content	+= " " 
						+ (tsdrawx - xdraw).ToString() + " "
						+ (tsdrawy - ydraw).ToString() + 
					" Td (" + wtext + ") Tj";
					xdraw				= tsdrawx;
					ydraw				= tsdrawy;
					}
				}
			content			+= "\r\nET\r\n";
			//
			objpos.Add(outpos);
			outpos			+= WriteString(fs, (objpos.Count).ToString() + " 0 obj\r\n");
			// After escaping the content is pure ASCII, so its character count equals its byte
			// length.
			outpos			+= WriteString(fs, "  << /Length " + content.Length.ToString() + " >>\r\n");
			outpos			+= WriteString(fs, "stream\r\n" + content + "\r\nendstream\r\n");
			outpos			+= WriteString(fs, "endobj\r\n");
			//
			objpos.Add(outpos);
			outpos			+= WriteString(fs, (objpos.Count).ToString() + " 0 obj\r\n<<\r\n");
			outpos			+= WriteString(fs, "  /Type /Page\r\n");
			outpos			+= WriteString(fs, "  /Parent " + objpage0.ToString() + " 0 R\r\n");
			size3			= objpos.Count - 1;
			outpos			+= WriteString(fs, "  /Contents " + size3.ToString() + " 0 R\r\n");
			// A page whose size differs from the default gets its own MediaBox.
			if (contx != psizex || conty != psizey)
				{
				outpos			+= WriteString(fs, "  /MediaBox [ 0 0 " + contx.ToString() + " " + conty.ToString() + " ]\r\n");
				}
			outpos			+= WriteString(fs, ">>\r\nendobj\r\n");
			}
		//
		// Xref
		//
		objh			= outpos;
		//
		size3			= objpos.Count;
		// Entry 0 is the required free entry; each object's offset follows, padded to ten digits.
		outpos			+= WriteString(fs, "xref\r\n0 " + (size3 + 1).ToString() + "\r\n0000000000 65535 f\r\n");
		for (int j = 0; j < size3; j++)
			{
			outpos			+= WriteString(fs, ((int)objpos[j]).ToString().PadLeft(10, '0') + " 00000 n\r\n");
			}
		outpos			+= WriteString(fs, "trailer\r\n<<\r\n");
		outpos			+= WriteString(fs, "  /Size " + (size3 + 1).ToString() + "\r\n");
		outpos			+= WriteString(fs, "  /Info " + objinfo.ToString() + " 0 R\r\n");
		outpos			+= WriteString(fs, "  /Root " + objcat.ToString() + " 0 R\r\n");
		// startxref gives the byte offset where the xref table begins.
		outpos			+= WriteString(fs, ">>\r\nstartxref\r\n" + objh.ToString() + "\r\n");
		outpos			+= WriteString(fs, "%%EOF\r\n");
		//
		//
		//
		fs.Close();
		}

	/// <summary>
	/// Invariant culture with grouping removed: 1234 with p = 1 gives "1234.0", never "1,234.0" or
	/// "1234,0".
	/// </summary>
	private string ToReal(int n, int p)
		{
		NumberFormatInfo nfi		= (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
		nfi.NumberGroupSizes		= new int[0];
		nfi.NumberDecimalDigits		= p;
		return n.ToString("N", nfi);
		}

	private string ToReal(decimal n, int p)
		{
		NumberFormatInfo nfi		= (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
		nfi.NumberGroupSizes		= new int[0];
		nfi.NumberDecimalDigits		= p;
		return n.ToString("N", nfi);
		}

	/// <summary>
	/// Repeated division by 8; 149 gives "225". Zero or negative input gives "0".
	/// </summary>
	private string ToOctal(int n)
		{
		string r             = String.Empty;
		//
		while (n > 0)
			{
			r               = (n % 8).ToString() + r;
			n              /= 8;
			}
		if (r.Length == 0)
			{
			r               = "0";
			}
		return r;
		}

	/// <summary>
	/// Writes each character's low byte, one byte per character, and returns the count so callers
	/// can keep exact file offsets.
	/// </summary>
	private int WriteString(FileStream f, string t)
		{
		int size   = t.Length;
		if (size > 0)
			{
			byte[] b    = new byte[size];
			for (int j  = 0; j < size; j++)
				{
				b[j]    = (byte)t[j];
				}
			f.Write(b, 0, size);
			}
		return size;
		}

	/// <summary>
	/// Fits b inside r keeping its aspect ratio and centers it along the spare axis. Example: 200 x
	/// 100 into 300 x 300 is drawn 300 x 150, starting 75 pixels down.
	/// </summary>
	private void ImageDraw(Graphics g, Bitmap b, Rectangle r)
		{
		int x                = 0;
		int y                = 0;
		int w                = 0;
		int h                = 0;
		float s_aspect       = ((float)b.Width / (float)b.Height);
		float t_aspect       = ((float)r.Width / (float)r.Height);
		//
		if (t_aspect > s_aspect)
			{
			int ww           = (int)((double)r.Height * s_aspect);
			x                = r.X + ((r.Width - ww)/2);
			y                = r.Y;
			w                = ww;
			h                = r.Height;
			}
		else
			{
			int hh           = (int)((double)r.Width / s_aspect);
			x                = r.X;
			y                = r.Y + ((r.Height - hh)/2);
			w                = r.Width;
			h                = hh;
			}
		g.DrawImage(b, x, y, w, h);
		}

	/// <summary>
	/// GIF or JPEG become PNG for monochrome bitmaps; other types are saved as chosen.
	/// </summary>
	private void ImageSave(Bitmap b, string fname)
		{
		string save  = i_type;
		bool mono;
		//
		// Force all non-desirable types to PNG
		//
		if ((String.Compare(save, "GIF") == 0) ||
			(String.Compare(save, "JPEG") == 0))
			{
			mono     = Imaging.IsMonochrome(b);
			if (mono)
				{
				save = "PNG";
				}
			}
		//
		switch (save)
			{
		case "BMP" :
			b.Save(fname, ImageFormat.Bmp);
			break;
		case "TIFF" :
			b.Save(fname, ImageFormat.Tiff);
			break;
		case "PNG" :
			b.Save(fname, ImageFormat.Png);
			break;
		case "GIF" :
			b.Save(fname, ImageFormat.Gif);
			break;
		case "JPEG" :
			b.Save(fname, ImageFormat.Jpeg);
			break;
			}
		}

	/// <summary>
	/// Asks for landscape when the page must be turned to fit the paper, by InfoPaper.PageRotate.
	/// </summary>
	private void PageQuery(int pnum, PageSettings s)
		{
		InfoPage area = (InfoPage)state.page.list[pnum - 1];
		//
		s.Landscape = device.paper.PageRotate(area);
		}

	/// <summary>
	/// Draws one page on the printer graphics. It scales the twip layout to device pixels, places
	/// it on the paper per PrintPos, then draws images, polygons, lines, words, signature captures
	/// and signature dates in that order, between PagePre and PagePost. It returns Cancel's answer
	/// so MyPrint can stop the job.
	/// </summary>
	private bool PagePrint(int pnum, PageSettings s, Graphics g)
		{
		//
		// Normal {Portrait} Page
		//
		InfoPage area = (InfoPage)state.page.list[pnum - 1];
		//
		bool rotate   = s.Landscape;
		// scale is at most 1: pages larger than the paper shrink to fit and smaller ones print at
		// full size. Example: a 12240 x 20160 page on 12240 x 15840 paper gives 0.7857, so 600 dpi
		// becomes about 471 pixels per inch.
		decimal scale = device.paper.PageScale(area, rotate);
		//
      	int px        = (int)((decimal)device.paper.ppi.Width  * scale);
      	int py        = (int)((decimal)device.paper.ppi.Height * scale);
		// Rotation swaps the axes so each resolution follows its page axis.
		if (rotate)
			{
			UtilSwap.Swap(ref px, ref py);
			}
		//
		g.SmoothingMode         = SmoothingMode.AntiAlias; 
		g.InterpolationMode     = InterpolationMode.HighQualityBilinear;
		g.TextRenderingHint     = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit; 
		// Mono draws print text in points whatever the unit, so there the page goes in points
		// (72 per inch, see Reset)
		g.PageUnit              = Type.GetType("Mono.Runtime") != null ? GraphicsUnit.Point : GraphicsUnit.Pixel;
		//
		int xpixel              = (area.area.Width  * px) / 1440;
		// xpixel and ypixel are the scaled page in device pixels; deviceX and deviceY are the
		// whole paper in device pixels at full resolution.
		int ypixel              = (area.area.Height * py) / 1440;
		int deviceX             = (device.paper.area.Width  * device.paper.ppi.Width) / 1440;
		int deviceY             = (device.paper.area.Height * device.paper.ppi.Height) / 1440;
		if (rotate)
			{
			UtilSwap.Swap(ref deviceX, ref deviceY);
			}
		// VisibleClipBounds gives the printable area in the current page unit.
		int visibleX            = (int)g.VisibleClipBounds.Width;
		int visibleY            = (int)g.VisibleClipBounds.Height;
		if (visibleX == 0 && visibleY == 0)
			{
			// Mono's print graphics report no clip: the whole paper is visible
			visibleX            = deviceX;
			visibleY            = deviceY;
			}
		int pdrawX              = 0;
		int pdrawY              = 0;
		switch (print_pos)
			{
        case CanvasPrintPos.UpperLeft :
			// UpperLeft moves the origin by half the difference between the printable area and the
			// paper. The other positions align the scaled page with the paper edges; UpperRight,
			// for instance, starts at deviceX - xpixel.
			pdrawX              = (visibleX - deviceX) / 2;
			pdrawY              = (visibleY - deviceY) / 2;
            break;
        case CanvasPrintPos.UpperCenter :
			pdrawX              = (deviceX - xpixel) / 2;
			pdrawY              = 0;
            break;
        case CanvasPrintPos.UpperRight :
			pdrawX              = deviceX - xpixel;
			pdrawY              = 0;
            break;
        case CanvasPrintPos.CenterLeft :
			pdrawX              = 0;
			pdrawY              = (deviceY - ypixel) / 2;
            break;
        case CanvasPrintPos.CenterCenter :
			pdrawX              = (deviceX - xpixel) / 2;
			pdrawY              = (deviceY - ypixel) / 2;
            break;
        case CanvasPrintPos.CenterRight :
			pdrawX              = deviceX - xpixel;
			pdrawY              = (deviceY - ypixel) / 2;
            break;
        case CanvasPrintPos.LowerLeft :
			pdrawX              = 0;
			pdrawY              = deviceY - ypixel;
            break;
        case CanvasPrintPos.LowerCenter :
			pdrawX              = (deviceX - xpixel) / 2;
			pdrawY              = deviceY - ypixel;
            break;
        case CanvasPrintPos.LowerRight :
			pdrawX              = deviceX - xpixel;
			pdrawY              = deviceY - ypixel;
            break;
			}
		// Every page starts from a clean transform, shifted to the chosen position.
		g.ResetTransform(); 
		g.TranslateTransform(pdrawX, pdrawY);
		//
		// Prepre Event
		//
		if (PagePre != null)
			{
			// Handlers receive the per-inch scale actually used, so they convert twips as value *
			// px / 1440.
			PagePre(pnum, g, px, py, this);
			}
		//
		// Draw Images
		//
		int itotal		= images.Count;
		for (int j = 0; j < itotal; j++)
			{
			MyImage image		= (MyImage)images[j];
			if (image.page == pnum)
				{
				Bitmap b        = image.bshow;
				int refer		= image.refer;
				if (refer != -1)
					{
					// A reference draws its owner's bitmap.
					b           = ((MyImage)images[refer]).bshow;
					}
				//
				if (b != null)
					{
					// Twips to device pixels per axis: 1440 twips at a px of 600 gives 600 pixels.
					// Boxes that round to zero width or height are skipped.
					Rectangle r  = new Rectangle((image.pdraw.X * px) / 1440, (image.pdraw.Y * py) / 1440, (image.sdraw.Width * px) / 1440, (image.sdraw.Height * py) / 1440);
					if (r.Width > 0 && r.Height > 0)
						{
						ImageDraw(g, b, r);
						}
					}
				}
			}
		//
		// Draw Polygons
		//
		int ptotal		= polys.Count;
		for (int j = 0; j < ptotal; j++)
			{
			MyPoly poly		= (MyPoly)polys[j];
			if (poly.page == pnum)
				{
				int        points = poly.points.Length;
				Point[]    ppoly  = new Point[points];
				for (int i = 0; i < points; i++) 
					{
					ppoly[i].X   = (poly.points[i].X * px) / 1440;
					ppoly[i].Y   = (poly.points[i].Y * py) / 1440;
					}
				// Outline width scales with the vertical resolution and is at least one pixel.
				int wide          = (poly.wide * py) / 1440;
				if (wide < 1) wide = 1;
				//
				if (poly.d_fill)
					{
					// Fill is drawn before the outline so the outline stays on top.
					Brush fcolor = new SolidBrush(poly.c_fill);
					g.FillPolygon(fcolor, ppoly);
					fcolor.Dispose();
					}
				//
				if (poly.d_line)
					{
					Pen lcolor = new Pen(poly.c_line, wide);
					g.DrawPolygon(lcolor, ppoly);
					lcolor.Dispose();
					}
				}
			}
		//
		// Draw Lines
		//
		int ltotal		= lines.Count;
		for (int j = 0; j < ltotal; j++)
			{
			MyLine line		= (MyLine)lines[j];
			if (line.page == pnum)
				{
				int ax          = (line.a.X * px) / 1440;
				int ay          = (line.a.Y * py) / 1440;
				int bx          = (line.b.X * px) / 1440;
				int by          = (line.b.Y * py) / 1440;
				int wide        = (line.wide * py) / 1440;
				if (wide < 1) wide = 1;
				//
				Pen Lcolor = new Pen(line.c_line, wide);
				g.DrawLine(Lcolor, ax, ay, bx, by);
				Lcolor.Dispose();
				}
			}
		//
		// Draw Text
		//
		int wtotal		= words.Count;
		for (int j = 0; j < wtotal; j++)
			{
			MyWord word		= (MyWord)words[j];
			if (word.page == pnum)
				{
				MyFont font     = (MyFont)fonts[word.fnum];
				int x           = (word.pdraw.X * px) / 1440;
				int y           = (word.pdraw.Y * py) / 1440;
				Brush   color   = new SolidBrush(word.c_text);
				// Make(py) returns a font sized in pixels for this resolution and cached by the
				// MyFont, so it is not disposed here.
				g.DrawString(word.text, font.Make(py), color, x, y, StringFormat.GenericTypographic);
				color.Dispose();
				}
			}
		//
		// Draw SigCaps
		//
		int ctotal		= sigcaps.Count;
		for (int j = 0; j < ctotal; j++)
			{
			MySigCap item	= (MySigCap)sigcaps[j];
			if (item.page == pnum)
				{
				Bitmap b		= item.bshow;
				if (b != null)
					{
					// The copy with white made transparent lets the page show through the
					// capture's white background; the stored bitmap stays unchanged.
					Bitmap r		= new Bitmap(b);
					r.MakeTransparent(Color.White);
					Rectangle dr	= new Rectangle((item.pdraw.X * px) / 1440, (item.pdraw.Y * py) / 1440, (item.sdraw.Width * px) / 1440, (item.sdraw.Height * py) / 1440);
					if (dr.Width > 0 && dr.Height > 0)
						{
						g.DrawImage(r, dr);
						}
					r.Dispose();
					}
				}
			}
		//
		// Draw SigDates
		//
		int dtotal		= sigdates.Count;
		for (int j = 0; j < dtotal; j++)
			{
			MySigDate item	= (MySigDate)sigdates[j];
			// Unsigned dates have empty text and are skipped.
			if (item.page == pnum && item.text.Length > 0)
				{
				MyFont font     = (MyFont)fonts[item.fnum];
				int x           = (item.pdraw.X * px) / 1440;
				int y           = (item.pdraw.Y * py) / 1440;
				Brush   color   = new SolidBrush(item.c_text);
				g.DrawString(item.text, font.Make(py), color, x, y, StringFormat.GenericTypographic);
				color.Dispose();
				}
			}
		//
		// Post Event
		//
		if (PagePost != null)
			{
			PagePost(pnum, g, px, py, this);
			}
		//
		// Check For Cancel
		//
		bool stop         = false;
		//
		if (Cancel != null)
			{
			// Without a Cancel handler the job always continues.
			stop          = Cancel();
			}
		return stop;
		}
		
	//
	// Create A Bitmap For Preview
	//		
	private Bitmap MakeBitmap(int pnum)
		{
		// Renders one page into a new white bitmap at DrawResolution, with the same item order and
		// hooks as PagePrint but no paper placement or scaling; the caller owns the bitmap.
		// Example: 12240 twips at 96 dpi gives 816 pixels.
		InfoPage area		= (InfoPage)state.page.list[pnum - 1];
		Size pixel			= Size.Empty;
		//
		pixel.Width			= (area.area.Width  * device.ppi) / 1440;
		pixel.Height		= (area.area.Height * device.ppi) / 1440;
		//
		Bitmap bshow		= new Bitmap(pixel.Width, pixel.Height);
		Graphics g			= Graphics.FromImage(bshow);
		//
		g.FillRectangle(Brushes.White, 0, 0, pixel.Width, pixel.Height);
		g.SmoothingMode     = SmoothingMode.AntiAlias; 
		g.InterpolationMode = InterpolationMode.HighQualityBilinear;
		g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias; 
		//
		// Prepre Event
		//
		if (PagePre != null)
			{
			// Hooks get DrawResolution for both axes.
			PagePre(pnum, g, device.ppi, device.ppi, this);
			}
		//
		// Draw Images
		//
		int itotal		= images.Count;
		for (int j = 0; j < itotal; j++)
			{
			MyImage image		= (MyImage)images[j];
			if (image.page == pnum)
				{
				Bitmap b        = image.bshow;
				int refer		= image.refer;
				if (refer != -1)
					{
					b           = ((MyImage)images[refer]).bshow;
					}
				//
				if (b != null)
					{
					Rectangle r  = new Rectangle((image.pdraw.X * device.ppi) / 1440, (image.pdraw.Y * device.ppi) / 1440, (image.sdraw.Width * device.ppi) / 1440, (image.sdraw.Height * device.ppi) / 1440);
					if (r.Width > 0 && r.Height > 0)
						{
						ImageDraw(g, b, r);
						}
					}
				}
			}
		//
		// Draw Polygons
		//
		int ptotal		= polys.Count;
		for (int j = 0; j < ptotal; j++)
			{
			MyPoly poly		= (MyPoly)polys[j];
			if (poly.page == pnum)
				{
				int        points = poly.points.Length;
				Point[]    ppoly  = new Point[points];
				for (int i = 0; i < points; i++) 
					{
					ppoly[i].X   = (poly.points[i].X * device.ppi) / 1440;
					ppoly[i].Y   = (poly.points[i].Y * device.ppi) / 1440;
					}
				int wide          = (poly.wide * device.ppi) / 1440;
				if (wide < 1) wide = 1;
				//
				if (poly.d_fill)
					{
					Brush fcolor = new SolidBrush(poly.c_fill);
					g.FillPolygon(fcolor, ppoly);
					fcolor.Dispose();
					}
				//
				if (poly.d_line)
					{
					Pen lcolor = new Pen(poly.c_line, wide);
					g.DrawPolygon(lcolor, ppoly);
					lcolor.Dispose();
					}
				}
			}
		//
		// Draw Lines
		//
		int ltotal		= lines.Count;
		for (int j = 0; j < ltotal; j++)
			{
			MyLine line		= (MyLine)lines[j];
			if (line.page == pnum)
				{
				int ax          = (line.a.X * device.ppi) / 1440;
				int ay          = (line.a.Y * device.ppi) / 1440;
				int bx          = (line.b.X * device.ppi) / 1440;
				int by          = (line.b.Y * device.ppi) / 1440;
				int wide        = (line.wide * device.ppi) / 1440;
				if (wide < 1) wide = 1;
				//
				Pen Lcolor = new Pen(line.c_line, wide);
				g.DrawLine(Lcolor, ax, ay, bx, by);
				Lcolor.Dispose();
				}
			}
		//
		// Draw Text
		//
		int wtotal		= words.Count;
		for (int j = 0; j < wtotal; j++)
			{
			MyWord word		= (MyWord)words[j];
			if (word.page == pnum)
				{
				MyFont font     = (MyFont)fonts[word.fnum];
				int x           = (word.pdraw.X * device.ppi) / 1440;
				int y           = (word.pdraw.Y * device.ppi) / 1440;
				Brush   color   = new SolidBrush(word.c_text);
				g.DrawString(word.text, font.Make(device.ppi), color, x, y, StringFormat.GenericTypographic);
				color.Dispose();
				}
			}
		//
		// Draw SigCaps
		//
		int ctotal		= sigcaps.Count;
		for (int j = 0; j < ctotal; j++)
			{
			MySigCap item	= (MySigCap)sigcaps[j];
			if (item.page == pnum)
				{
				Bitmap b		= item.bshow;
				if (b != null)
					{
					Bitmap r		= new Bitmap(b);
					r.MakeTransparent(Color.White);
					Rectangle dr	= new Rectangle((item.pdraw.X * device.ppi) / 1440, (item.pdraw.Y * device.ppi) / 1440, (item.sdraw.Width * device.ppi) / 1440, (item.sdraw.Height * device.ppi) / 1440);
					if (dr.Width > 0 && dr.Height > 0)
						{
						g.DrawImage(r, dr);
						}
					r.Dispose();
					}
				}
			}
		//
		// Draw SigDates
		//
		int dtotal		= sigdates.Count;
		for (int j = 0; j < dtotal; j++)
			{
			MySigDate item	= (MySigDate)sigdates[j];
			if (item.page == pnum && item.text.Length > 0)
				{
				MyFont font     = (MyFont)fonts[item.fnum];
				int x           = (item.pdraw.X * device.ppi) / 1440;
				int y           = (item.pdraw.Y * device.ppi) / 1440;
				Brush   color   = new SolidBrush(item.c_text);
				g.DrawString(item.text, font.Make(device.ppi), color, x, y, StringFormat.GenericTypographic);
				color.Dispose();
				}
			}
		//
		// Post Event
		//
		if (PagePost != null)
			{
			PagePost(pnum, g, device.ppi, device.ppi, this);
			}
		//
		g.Dispose();
		return bshow;
		}


	/// <summary>
	/// True for the same object or for equal MD5 hashes of the pixels; null on either side never
	/// matches.
	/// </summary>
	private bool SameImage(Bitmap a, Bitmap b)
		{
		if (a == null || b == null) return false;
		if (a == b) return true;
		return Convert.ToBase64String(Imaging.MD5Hash(a)) == Convert.ToBase64String(Imaging.MD5Hash(b));
		}

	/// <summary>
	/// First capture whose name matches ignoring case, or null.
	/// </summary>
	private MySigCap FindSigCap(string name)
		{
		MySigCap item = null;
		//
		foreach (MySigCap scap in sigcaps)
			{
			if (String.Compare(name, scap.name, true) == 0)
				{
				item  = scap;
				break;
				}
			}
		return item;
		}


	private MySigDate FindSigDate(string name)
		{
		MySigDate item = null;
		//
		foreach (MySigDate date in sigdates)
			{
			if (String.Compare(name, date.name, true) == 0)
				{
				item  = date;
				break;
				}
			}
		return item;
		}

	/// <summary>
	/// "+n" adds n to the current value, "-n" subtracts it, and anything else is absolute. Example:
	/// "+720" from 1440 gives 2160. A negative absolute value cannot be written this way.
	/// </summary>
	private int Relative(string s, int n)
		{
		int r;
		//
		if (s.StartsWith("+"))
			{
			r = n + String_Int(s.Substring(1));
			}
		else if (s.StartsWith("-"))
			{
			r = n - String_Int(s.Substring(1));
			}
		else {
			r = String_Int(s);
			}
		return r;
		}

	private int String_Int(string s)
		{
		return MyConvert.ToInt32(s);
		}

	private bool String_Bool(string s)
		{
		return MyConvert.ToBoolean(s);
		}

	/// <summary>
	/// Rejects negative lengths and lengths past the end of the file before allocating; a count of
	/// 500 with 100 bytes left throws.
	/// </summary>
	private byte[] ReadBlock(FileStream fs, int n)
		{
		if (n < 0 || n > fs.Length - fs.Position)
			{
			throw new Exception("Library.Canvas - Invalid record length in file");
			}
		byte[] b = new byte[n];
		fs.Read(b, 0, n);
		return b;
		}

	/// <summary>
	/// Adds the append offset to the 16-bit page number read from the file.
	/// </summary>
	private int ReadPage(FileStream fs, int page_base)
		{
		int p = page_base + ByteStream.GetInt16(fs);
		if (p < 1)
			{
			throw new Exception("Library.Canvas - Invalid page in file");
			}
		return p;
		}

	/// <summary>
	/// Checks that a font index read from the file names a font record already read, then maps it
	/// to its index in fonts.
	/// </summary>
	private int FontIndex(ArrayList tran, int k)
		{
		if (k < 0 || k >= tran.Count)
			{
			throw new Exception("Library.Canvas - Invalid font in file");
			}
		return (int)tran[k];
		}

	/// <summary>
	/// Runs one {name,arg,...} command from PutText; names ignore case and unknown names do
	/// nothing. Returns true when a font property changed, so the caller reloads its font index.
	/// After the decrement, argc counts only the arguments after the name.
	/// </summary>
	private bool TextCommand(string text)
		{
		bool font_Reset     = false;
		string[] argv		= text.Split(',');
		int argc			= argv.Length;
		//
		if (argc > 0)
			{
			// Example: "LINE,0,+0,+2880,+0,20" leaves argc at 5.
			argc--;
			//
			if (String.Compare(argv[0], "IMAGE", true) == 0)
				{
				if (argc < 6)
					{
					throw new Exception("Library.Canvas - Missing parameter(s) in \"Image\" command");
					}
				// Position arguments accept "+n" and "-n" relative to the cursor.
				int px			= Relative(argv[1], CursorX);
				int py			= Relative(argv[2], CursorY);
				int sx			= String_Int(argv[3]);
				int sy			= String_Int(argv[4]);
				string fname	= CanvasEscape.In(argv[5]);
				bool cache		= String_Bool(argv[6]);
				//
				PutImage(px, py, sx, sy, fname, cache);
				}
			else if (String.Compare(argv[0], "POLYGON", true) == 0)
				{
				if (argc < 4)
					{
					throw new Exception("Library.Canvas - Missing parameter(s) in \"Polygon\" command");
					}
				Point[] points;
				try
					{
					// Points are x:y pairs separated by "/", each coordinate allowing relative
					// values, such as "+0:+0/+1440:+0/+720:+1440". Any parse error is rethrown
					// with the command name added.
					points			= ParsePoints(argv[1]);
					if (points.Length < 3)
						{
						throw new Exception("Library.Canvas - Invalid number of points");
						}
					}
				catch (Exception ex)
					{
					throw new Exception(ex.Message + " in \"Polygon\" command");
					}
				int wide		= String_Int(argv[2]);
				bool d_line		= String_Bool(argv[3]);
				bool d_fill		= String_Bool(argv[4]);
				//
				PutPolygon(points, wide, d_line, d_fill);
				}
			else if (String.Compare(argv[0], "LINE", true) == 0)
				{
				if (argc < 5)
					{
					throw new Exception("Library.Canvas - Missing parameter(s) in \"Line\" command");
					}
				int ax			= Relative(argv[1], CursorX);
				int ay			= Relative(argv[2], CursorY);
				int bx			= Relative(argv[3], CursorX);
				int by			= Relative(argv[4], CursorY);
				int wide		= String_Int(argv[5]);
				//
				PutLine(ax, ay, bx, by, wide);
				}
			else if (String.Compare(argv[0], "SIGCAP", true) == 0)
				{
				if (argc < 7)
					{
					throw new Exception("Library.Canvas - Missing parameter(s) in \"SigCap\" command");
					}
				int px			= Relative(argv[1], CursorX);
				int py			= Relative(argv[2], CursorY);
				int sx			= String_Int(argv[3]);
				int sy			= String_Int(argv[4]);
				string name		= argv[5];
				bool system		= String_Bool(argv[6]);
				bool certify	= String_Bool(argv[7]);
				//
				PutSigCap(px, py, sx, sy, name, system, certify);
				}
			else if (String.Compare(argv[0], "SIGDATE", true) == 0)
				{
				if (argc < 3)
					{
					throw new Exception("Library.Canvas - Missing parameter(s) in \"SigDate\" command");
					}
				string link		= argv[1];
				string name		= argv[2];
				string format	= argv[3];
				//
				PutSigDate(link, name, format);
				}
			else if (String.Compare(argv[0], "BULLET", true) == 0)
				{
				// Places the bullet as its own word in the current font.
				PutText("•");
				}
			else if (String.Compare(argv[0], "NEWPARAGRAPH", true) == 0)
				{
				NewParagraph();
				}
			else if (String.Compare(argv[0], "NEWPAGE", true) == 0)
				{
				NewPage();
				}
			else if (String.Compare(argv[0], "FONTNAME", true) == 0)
				{
				if (argc < 1)
					{
					throw new Exception("Library.Canvas - Missing parameter(s) in \"FontName\" command");
					}
				FontName		= CanvasEscape.In(argv[1]);
				font_Reset		= true;
				}
			else if (String.Compare(argv[0], "FONTSIZE", true) == 0)
				{
				if (argc < 1)
					{
					throw new Exception("Library.Canvas - Missing parameter(s) in \"FontSize\" command");
					}
				FontSize		= String_Int(argv[1]);
				font_Reset		= true;
				}
			else if (String.Compare(argv[0], "FONTBOLD", true) == 0)
				{
				if (argc < 1)
					{
					throw new Exception("Library.Canvas - Missing parameter(s) in \"FontBold\" command");
					}
				FontBold		= String_Bool(argv[1]);
				font_Reset		= true;
				}
			else if (String.Compare(argv[0], "FONTUNDER", true) == 0)
				{
				if (argc < 1)
					{
					throw new Exception("Library.Canvas - Missing parameter(s) in \"FontUnder\" command");
					}
				FontUnder		= String_Bool(argv[1]);
				font_Reset		= true;
				}
			else if (String.Compare(argv[0], "FONTITALIC", true) == 0)
				{
				if (argc < 1)
					{
					throw new Exception("Library.Canvas - Missing parameter(s) in \"FontItalic\" command");
					}
				FontItalic		= String_Bool(argv[1]);
				font_Reset		= true;
				}
			else if (String.Compare(argv[0], "FONTSUPER", true) == 0)
				{
				if (argc < 1)
					{
					throw new Exception("Library.Canvas - Missing parameter(s) in \"FontSuper\" command");
					}
				FontSuper		= String_Bool(argv[1]);
				font_Reset		= true;
				}
			else if (String.Compare(argv[0], "FONTSUB", true) == 0)
				{
				if (argc < 1)
					{
					throw new Exception("Library.Canvas - Missing parameter(s) in \"FontSub\" command");
					}
				FontSub			= String_Bool(argv[1]);
				font_Reset		= true;
				}
			else if (String.Compare(argv[0], "MARGINTOP", true) == 0)
				{
				if (argc < 1)
					{
					throw new Exception("Library.Canvas - Missing parameter(s) in \"MarginTop\" command");
					}
				MarginTop		= String_Int(argv[1]);
				}
			else if (String.Compare(argv[0], "MARGINBOTTOM", true) == 0)
				{
				if (argc < 1)
					{
					throw new Exception("Library.Canvas - Missing parameter(s) in \"MarginBottom\" command");
					}
				MarginBottom	= String_Int(argv[1]);
				}
			else if (String.Compare(argv[0], "MARGINLEFT", true) == 0)
				{
				if (argc < 1)
					{
					throw new Exception("Library.Canvas - Missing parameter(s) in \"MarginLeft\" command");
					}
				MarginLeft		= String_Int(argv[1]);
				}
			else if (String.Compare(argv[0], "MARGINRIGHT", true) == 0)
				{
				if (argc < 1)
					{
					throw new Exception("Library.Canvas - Missing parameter(s) in \"MarginRight\" command");
					}
				MarginRight		= String_Int(argv[1]);
				}
			else if (String.Compare(argv[0], "MARGININDENT", true) == 0)
				{
				if (argc < 1)
					{
					throw new Exception("Library.Canvas - Missing parameter(s) in \"MarginIndent\" command");
					}
				MarginIndent	= String_Int(argv[1]);
				}
			else if (String.Compare(argv[0], "JUSTIFY", true) == 0)
				{
				if (argc < 1)
					{
					throw new Exception("Library.Canvas - Missing parameter(s) in \"Justify\" command");
					}
				Justify			= String_Int(argv[1]);
				}
			else if (String.Compare(argv[0], "CURSORX", true) == 0)
				{
				if (argc < 1)
					{
					throw new Exception("Library.Canvas - Missing parameter(s) in \"CursorX\" command");
					}
				// Goes through the property setter, so pending justification is flushed first.
				CursorX			= Relative(argv[1], CursorX);
				}
			else if (String.Compare(argv[0], "CURSORY", true) == 0)
				{
				if (argc < 1)
					{
					throw new Exception("Library.Canvas - Missing parameter(s) in \"CursorY\" command");
					}
				CursorY			= Relative(argv[1], CursorY);
				}
			else if (String.Compare(argv[0], "SETPAGESIZE", true) == 0)
				{
				if (argc < 2)
					{
					throw new Exception("Library.Canvas - Missing parameter(s) in \"SetPageSize\" command");
					}
				SetPageSize(new Size(String_Int(argv[1]), String_Int(argv[2])));
				}
			else if (String.Compare(argv[0], "PAGENUMBER", true) == 0)
				{
				if (argc < 1)
					{
					throw new Exception("Library.Canvas - Missing parameter(s) in \"PageNumber\" command");
					}
				// Relative moves such as "+1" are allowed; the setter still rejects results below
				// 1.
				PageNumber		= Relative(argv[1], PageNumber);
				}
			else if (String.Compare(argv[0], "COLOROFTEXT", true) == 0)
				{
				if (argc < 3)
					{
					throw new Exception("Library.Canvas - Missing parameter(s) in \"ColorOfText\" command");
					}
				// Three values give an opaque color, and each must be 0..255.
				ColorOfText		= Color.FromArgb(String_Int(argv[1]), String_Int(argv[2]), String_Int(argv[3]));
				}
			else if (String.Compare(argv[0], "COLOROFLINE", true) == 0)
				{
				if (argc < 3)
					{
					throw new Exception("Library.Canvas - Missing parameter(s) in \"ColorOfLine\" command");
					}
				ColorOfLine		= Color.FromArgb(String_Int(argv[1]), String_Int(argv[2]), String_Int(argv[3]));
				}
			else if (String.Compare(argv[0], "COLOROFFILL", true) == 0)
				{
				if (argc < 3)
					{
					throw new Exception("Library.Canvas - Missing parameter(s) in \"ColorOfFill\" command");
					}
				ColorOfFill		= Color.FromArgb(String_Int(argv[1]), String_Int(argv[2]), String_Int(argv[3]));
				}
			else if (String.Compare(argv[0], "DEPTH", true) == 0)
				{
				if (argc < 1)
					{
					throw new Exception("Library.Canvas - Missing parameter(s) in \"Depth\" command");
					}
				// Keeps a block together: if n more twips would cross the bottom margin, a new
				// page starts first. Example: cursor 14000 and n 720 on a 15840 page with a 1440
				// bottom margin give 14720 > 14400, so a new page starts.
				Size psize			= GetPageSize();
				if (CursorY + String_Int(argv[1]) > psize.Height - MarginBottom)
					{
					NewPage();
					}
				}
			else if (String.Compare(argv[0], "PAGEMARK", true) == 0)
				{
				if (argc < 1)
					{
					throw new Exception("Library.Canvas - Missing parameter(s) in \"PageMark\" command");
					}
				// Stores the page number minus PageMarkBase under the name; pending <name,...>
				// tokens are patched at once through DictSet.
				string name			= argv[1];
				string value		= ((PageNumber - PageMarkBase)).ToString();
				//
				DictSet(name, value);
				}
			}
		return font_Reset;
		}

	/// <summary>
	/// Lays out one word at the cursor. With no open line it only checks for a page break.
	/// Otherwise it works out the separator: none before a lone "!", ",", ".", ":" or ";", two
	/// spaces after a word ending in ".", ":" or "!", else one. It then grows the previous word's
	/// text in place, or skips the gap and starts a new word, wrapping to a new line or page when
	/// the right margin would be crossed. chain.length counts the words of the open line and
	/// chain.size holds its largest font size in points.
	/// </summary>
	private void WordAppend(string text, int fnum, Graphics gtest, string r)
		{
		// Underscores stand for spaces inside one token.
		string  wtext		= text.Replace('_', ' ');
		MyFont  font		= (MyFont)fonts[fnum];
		Size    sreal		= TextSize(wtext, font, device.paper.ppi.Height, gtest);
		Size	psize		= state.page.GetArea(state.page.number);
		bool blank			= true;
		//
		// Start New Page, If Needed
		//
		if (state.chain.length == 0)
			{
			// Past the bottom margin with no open line, the word goes to the top-left of the next
			// page. When the current page is not the last, a fresh page is inserted first so the
			// following pages keep their items.
			if (state.cursor.pdraw.Y > psize.Height - state.margin.bottom)
				{
				state.cursor.pdraw.X	= state.margin.left;
                state.cursor.pdraw.Y	= state.margin.top;
                if (state.page.number < state.page.total)
                    {
                    DoInsert(state.page.number + 1, psize);
                    }
                state.page.number++;
				}
			}
		else {
			//
			// No room?
			//
			bool newline	= false;
			MyWord word		= (MyWord)words[words.Count - 1];
			int reqd		= 0;
			if (wtext == "!" || wtext == "," || wtext == "." || wtext == ":" || wtext == ";")
				{
				reqd		= 0;
				}
			else {
				char wend	= word.text[word.text.Length - 1];
				if (wend == '.' || wend == ':' || wend == '!')
					{
					reqd	= 2;
					}
				else {
					reqd	= 1;
					}
				}
			// Example: a previous word "end." and the new word "Next" give two leading spaces.
			string wrds		= new string(' ', reqd) + wtext;
			if (word.fnum == fnum)
				{
				// Measuring the combined text gives the width the grown run will really have; add
				// is what it adds to the old word.
				Size xreal		= TextSize(word.text + wrds, font, device.paper.ppi.Height, gtest);
				int add			= xreal.Width - word.sdraw.Width;
				if (state.cursor.pdraw.X + add > psize.Width - state.margin.right)
					{
					newline		= true;
					}
				else {
					//
					// Can't append if color changes
					//
					if ((word.c_text.R == state.color.c_text.R) &&
						(word.c_text.G == state.color.c_text.G) &&
						(word.c_text.B == state.color.c_text.B) &&
						(word.c_text.A == state.color.c_text.A))
						{
						//
						// Right Justified/Centered Text?
						//
						int swit	= state.margin.justify;
						// Separate words are needed for full justification. A word placed before
						// the current transaction must also stay unchanged, because TransStop only
						// drops whole words. In both cases the cursor skips the separator width
						// (add minus the word width) and a new word follows.
						if (swit == 3 || (stack.Count > 0 && words.Count <= ((MyTrans)stack.Peek()).num_words))
							{
							state.cursor.pdraw.X		+= add - sreal.Width;
							}
						else {
							blank		= false;
							//
							// Index reference
							//
							if (r.Length > 0)
								{
								// The reference records where the placeholder starts inside the
								// grown word, so DictSet can splice the value in later.
								MyRef rp1	= new MyRef();
								rp1.key		= r;
								rp1.word	= word;
								rp1.index	= word.text.Length + reqd;
								rp1.length	= wtext.Length;
								//
								unresolved.Add(rp1);
								}
							//
							word.text			+= wrds;
							//
							word.sdraw.Width	+= add;
							state.cursor.pdraw.X+= add;
							}
						}
					else {
						// A color change also needs a separate word, placed after the gap.
						state.cursor.pdraw.X	+= add - sreal.Width;
						}
					}
				}
			else {
				// With a different font, the gap and the word are measured in the new font.
				int add			= TextSize(wrds, font, device.paper.ppi.Height, gtest).Width;
				if (state.cursor.pdraw.X + add > psize.Width - state.margin.right)
					{
					newline		= true;
					}
				else {
					state.cursor.pdraw.X	+= add - sreal.Width;
					}
				}
			//
			if (newline)
				{
				// Line height is 120 percent of the largest size on the line, in twips: 12 points
				// gives 14 * 20 = 280. The size is read before TextJustify clears the chain.
				int ydd		= state.chain.size;
						ydd		= (ydd * 120) / 100;
				ydd *= 20;
				TextJustify(false);
				// Wrapped lines start at the left margin without the paragraph indent.
				state.cursor.pdraw.X = state.margin.left;
                state.cursor.pdraw.Y += ydd;
                if (state.cursor.pdraw.Y > psize.Height - state.margin.bottom)
                    {
                    state.cursor.pdraw.Y = state.margin.top;
                    if (state.page.number < state.page.total)
                        {
                        DoInsert(state.page.number + 1, psize);
                        }
                    state.page.number++;
                    }
				}
			}
		//
		// Append a new word?
		//
		if (blank)
			{
			// A larger font pushes the words already on the line down by the size difference, so
			// their bottoms stay aligned; 10-point words followed by a 14-point word move down 80
			// twips.
			if (state.chain.size < font.size)
				{
				int ydd		= (font.size - state.chain.size) * 20;
				int w		= words.Count - state.chain.length;
				for (int j = 0; j < state.chain.length; j++)
					{
					((MyWord)words[w + j]).pdraw.Y	+= ydd;
					}
				state.chain.size = font.size;
				}
			state.chain.length++;
			MyWord word		= new MyWord();
			//
			// Index reference
			//
			if (r.Length > 0)
				{
				MyRef rp2	= new MyRef();
					rp2.key		= r;
					rp2.word	= word;
					rp2.index	= 0;
					rp2.length	= wtext.Length;
					//
					unresolved.Add(rp2);
				}
			//
			word.page		= state.page.number;
			word.pdraw.X	= state.cursor.pdraw.X;
            // Words hang from the line top by the line size, so a smaller font sits lower. A
            // subscript drops by only half its own size: a 12-point subscript on a 12-point line
            // sits 120 twips down.
            if (font.sub)
                word.pdraw.Y	= state.cursor.pdraw.Y + (state.chain.size * 20) - (int)(font.size*20*0.5f);
            else
                word.pdraw.Y	= state.cursor.pdraw.Y + (state.chain.size * 20) - (font.size*20);
			word.sdraw.Width= sreal.Width;
			word.sdraw.Height= sreal.Height;
			word.text	 	= wtext;
			word.fnum		= fnum;
			word.c_text		= state.color.c_text;
			//
			words.Add(word);
			state.page.Dirty(word.page, ColorTest(word.c_text));
			state.cursor.pdraw.X	+= sreal.Width;
			}
		//
		// Clear Flags
		//
		state.cursor.home	= 0;
		}

	/// <summary>
	/// Only the page table changes; items keep their page numbers.
	/// </summary>
	private void DoAppend(Size psize)
		{	
		//
		// New Page
		//
		state.page.Append(psize);
		}

	/// <summary>
	/// Moves every item at or after pnum down one page, then inserts the page entry. ThePage.Insert
	/// also moves the current page number when it is at or after pnum.
	/// </summary>
	private void DoInsert(int pnum, Size psize)
		{
		//
		// Associated Items - After Insert
		//
		int imax = images.Count;
		for (int j = 0; j < imax; j++)
			{
			MyImage image = (MyImage)images[j];
			if (image.page >= pnum)
				{
				image.page++;
				}
			}
		//
		int pmax = polys.Count;
		for (int j = 0; j < pmax; j++)
			{
			MyPoly poly = (MyPoly)polys[j];
			if (poly.page >= pnum)
				{
				poly.page++;
				}
			}
		//
		int lmax = lines.Count;
		for (int j = 0; j < lmax; j++)
			{
			MyLine line = (MyLine)lines[j];
			if (line.page >= pnum)
				{
				line.page++;
				}
			}
		//
		int wmax = words.Count;
		for (int j = 0; j < wmax; j++)
			{
			MyWord word = (MyWord)words[j];
			if (word.page >= pnum)
				{
				word.page++;
				}
			}
		//
		int cmax = sigcaps.Count;
		for (int j = 0; j < cmax; j++)
			{
			MySigCap sigcap = (MySigCap)sigcaps[j];
			if (sigcap.page >= pnum)
				{
				sigcap.page++;
				}
			}
		//
		int dmax = sigdates.Count;
		for (int j = 0; j < dmax; j++)
			{
			MySigDate sigdate = (MySigDate)sigdates[j];
			if (sigdate.page >= pnum)
				{
				sigdate.page++;
				}
			}
		//
		state.page.Insert(pnum, psize);
		}

	/// <summary>
	/// Removes or renumbers items for Delete. With pnum &gt; 0, items on that page go and later
	/// pages move up one; with pnum &lt; 0, only items on page -pnum stay and move to page 1. Lists
	/// are walked from the end so RemoveAt keeps lower indices valid. Finally, fonts used by no
	/// remaining word or date are dropped and the indexes compacted.
	/// </summary>
	private void DoDelete(int pnum)
		{
		//
		// Associated Items - After Delete
		//
		int pabs = Math.Abs(pnum);
		int imax = images.Count;
		//
		for (int j = imax; j > 0; j--)
			{
			int it			= j - 1;
			MyImage image	= (MyImage)images[it];
			//
			bool zhit		= true;
			if (pnum > 0)
				{
				if (image.page == pabs)
					{
					zhit		= false;
					}
				else if (image.page > pabs)
					{
					image.page--;
					}
				}
			else {
				if (image.page == pabs)
					{
					image.page	= 1;
					}
				else {
					zhit		= false;
					}
				}
			//
			if (!zhit)
				{
				// Later images may reference the one being removed. The first one found inherits
				// its bitmap, CRC and cache flag and becomes an owner; further references point to
				// that heir at i - 1, its index once this entry is gone. References to later
				// owners drop by one for the same reason.
				int n_ok		= -1;
				//
				for (int i = j; i < imax; i++)
					{
					MyImage test = (MyImage)images[i];
					//
					if (test.refer == it)
						{
						test.refer		= n_ok;
						if (n_ok == -1)
							{
							test.crc		= image.crc;
							test.cache		= image.cache;
							test.bshow		= image.bshow;
							n_ok			= i - 1;
							}
						}
					else if (test.refer > it)
						{
						test.refer--;
						}
					}
				// With no heir, the bitmap is disposed together with the item.
				if (n_ok == -1)
					{
					image.Free();
					}
				images.RemoveAt(it);
				imax--;
				}
			}
		//
		imax = polys.Count;
		for (int j = imax; j > 0; j--)
			{
			int it			= j - 1;
			MyPoly poly		= (MyPoly)polys[it];
			//
			bool zhit		= true;
			if (pnum > 0)
				{
				if (poly.page == pabs)
					{
					zhit		= false;
					}
				else if (poly.page > pabs)
					{
					poly.page--;
					}
				}
			else {
				if (poly.page == pabs)
					{
					poly.page	= 1;
					}
				else {
					zhit		= false;
					}
				}
			//
			if (!zhit)
				{
				polys.RemoveAt(it);
				imax--;
				}
			}
		//
		imax = lines.Count;
		for (int j = imax; j > 0; j--)
			{
			int it			= j - 1;
			MyLine line		= (MyLine)lines[it];
			//
			bool zhit		= true;
			if (pnum > 0)
				{
				if (line.page == pabs)
					{
					zhit		= false;
					}
				else if (line.page > pabs)
					{
					line.page--;
					}
				}
			else {
				if (line.page == pabs)
					{
					line.page	= 1;
					}
				else {
					zhit		= false;
					}
				}
			//
			if (!zhit)
				{
				lines.RemoveAt(it);
				imax--;
				}
			}
		//
		ArrayList font_keep = new ArrayList();
		// font_keep marks each font still used by a surviving word or signature date.
		imax				= fonts.Count;
		for (int j = 0; j < imax; j++)
			{
			font_keep.Add(false);
			}
		imax				= words.Count;
		for (int j = imax; j > 0; j--)
			{
			int it			= j - 1;
			MyWord word		= (MyWord)words[it];
			//
			bool zhit		= true;
			if (pnum > 0)
				{
				if (word.page == pabs)
					{
					zhit		= false;
					}
				else if (word.page > pabs)
					{
					word.page--;
					}
				}
			else {
				if (word.page == pabs)
					{
					word.page	= 1;
					}
				else {
					zhit		= false;
					}
				}
			//
			if (!zhit)
				{
				words.RemoveAt(it);
				imax--;
				}
			else {
				font_keep[word.fnum]	= true;
				}
			}
		imax				= sigcaps.Count;
		for (int j = imax; j > 0; j--)
			{
			int it			= j - 1;
			MySigCap sigcap	= (MySigCap)sigcaps[it];
			//
			bool zhit		= true;
			if (pnum > 0)
				{
				if (sigcap.page == pabs)
					{
					zhit		= false;
					}
				else if (sigcap.page > pabs)
					{
					sigcap.page--;
					}
				}
			else {
				if (sigcap.page == pabs)
					{
					sigcap.page	= 1;
					}
				else {
					zhit		= false;
					}
				}
			//
			if (!zhit)
				{
				sigcap.Free();
				sigcaps.RemoveAt(it);
				imax--;
				}
			}
		imax				= sigdates.Count;
		for (int j = imax; j > 0; j--)
			{
			int it			= j - 1;
			MySigDate sigdate=(MySigDate)sigdates[it];
			//
			bool zhit		= true;
			if (pnum > 0)
				{
				if (sigdate.page == pabs)
					{
					zhit		= false;
					}
				else if (sigdate.page > pabs)
					{
					sigdate.page--;
					}
				}
			else {
				if (sigdate.page == pabs)
					{
					sigdate.page= 1;
					}
				else {
					zhit		= false;
					}
				}
			//
			if (!zhit)
				{
				sigdates.RemoveAt(it);
				imax--;
				}
			else {
				font_keep[sigdate.fnum]	= true;
				}
			}
		//
		// New FontID's Trimmed
		//
		ArrayList font_indx = new ArrayList();
		// font_indx maps old font indexes to new ones, with -1 for dropped fonts. Example: fonts
		// A, B, C with only A and C in use map to 0, -1, 1.
		int font_j          = 0;
		//
		imax				= fonts.Count;
		for (int j = 0; j < imax; j++)
			{
			if ((bool)font_keep[j] == false)
				{
				font_indx.Add(-1);
				}
			else {
				font_indx.Add(font_j++);
				}
			}
		//
		// Update Words
		//
		imax				= words.Count;
		for (int j = 0; j < imax; j++)
			{
			MyWord word		= (MyWord)words[j];
			word.fnum		= (int)font_indx[word.fnum];
			}
		//
		// Update SigDates
		//
		imax				= sigdates.Count;
		for (int j = 0; j < imax; j++)
			{
			MySigDate sigdate=(MySigDate)sigdates[j];
			sigdate.fnum	= (int)font_indx[sigdate.fnum];
			}
		//
		// Clean up fonts
		//
		imax				= fonts.Count;
		// Unused fonts are freed and removed from the end, so the positions left match the mapping
		// built above.
		for (int j = imax; j > 0; j--)
			{
			int    jj		= j - 1;
			MyFont font		= (MyFont)fonts[jj];
			if ((bool)font_keep[jj] == false)
				{
				font.Free();
				fonts.RemoveAt(jj);
				imax--;
				}
			}
		//
		// Remove Page
		//
		state.page.Delete(pnum);
		}

	/// <summary>
	/// Closes the open line as a paragraph end. It then moves down 120 percent of the line's
	/// largest font, or of the current font when no line is open, and back to left margin plus
	/// indent, with only the X-home bit set.
	/// </summary>
	private void DoParagraph()
		{
		int ydd;
		if (state.chain.length > 0)
			{
			ydd		    = state.chain.size;
			}
		else {
			ydd		    = state.font.size;
			}
		ydd				= (ydd * 120) / 100;
		ydd *= 20;
		TextJustify(true);
		state.cursor.pdraw.X = state.margin.left + state.margin.indent;
		state.cursor.pdraw.Y += ydd;
		state.cursor.home   = 1;
		}

	/// <summary>
	/// Flushes the line, homes the cursor and moves to the next page. When pages follow the current
	/// one, an empty page is inserted so their content stays untouched.
	/// </summary>
	private void DoPage()
		{
		TextJustify(true);
		CursorHome();
		if (state.page.number < state.page.total)
			{
			Size psize		= state.page.GetArea(state.page.number);
			DoInsert(state.page.number + 1, psize);
			}
		state.page.number++;
		}

	/// <summary>
	/// Puts the cursor at left margin plus indent and at the top margin, and sets both home bits
	/// (3), so later margin changes move it along.
	/// </summary>
	private void CursorHome()
		{
		//
		// Note: this is relative to the {cursor.home} flag.
		//
		state.cursor.pdraw.X 	= state.margin.left + state.margin.indent;
        state.cursor.pdraw.Y	= state.margin.top;
		state.cursor.home    	= 3;
		}

	/// <summary>
	/// Shifts the open line's words (the last chain.length entries of words) for the current
	/// Justify mode and ends the line. add is the free space between the cursor and the right
	/// margin. Full justification applies only when a line wraps (end false), so a paragraph's last
	/// line keeps its placed positions.
	/// </summary>
	private void TextJustify(bool end)
		{
		//
		// Justify Last Line?
		//
		if (state.chain.length > 0)
			{
			Size psize = state.page.GetArea(state.page.number);
			int add    = psize.Width - state.margin.right - state.cursor.pdraw.X;
			int ie     = words.Count - state.chain.length;
			//
			switch (state.margin.justify)
				{
				// Centering moves every word right by half the free space; 600 free twips shift
				// each word 300.
				case 1 :
					//
					// Move Right, 50%
					//
					add /= 2;
					for (int j = 0; j < state.chain.length; j++)
						{
						int jj = ie + j;
					((MyWord)words[jj]).pdraw.X += add;
					}
					break;
			case 2 :
				//
				// Move Right, 100%
				//
				for (int j = 0; j < state.chain.length; j++)
					{
					int jj = ie + j;
					((MyWord)words[jj]).pdraw.X += add;
					}
				break;
			case 3 :
				//
				// Full Justify
				//
				if (!end)
					{
					//
					// End of line has been reached, not paragraph
					//
					int n = state.chain.length - 1;
					// The free space is spread over the n gaps, with word j moving add * j / n.
					// Example: three words and 300 free twips give shifts of 0, 150 and 300; a
					// single word is not moved.
					if (n > 0)
						{
						for (int j = 0; j < state.chain.length; j++)
							{
							int jj = ie + j;
						if (j > 0)
							((MyWord)words[jj]).pdraw.X += (add * j) / n;
							}
						}
					}
				break;
			default:
					break;
				}
			//
			// Clear Chain
			//
			state.chain.Reset();
			}
		}

	/// <summary>
	/// Measures the text in pixels at resolution r and converts to twips: 300 pixels at 600 dpi
	/// gives 720 twips. Empty text gives an empty size without measuring. The pixel width is
	/// truncated to a whole number before scaling.
	/// </summary>
	private Size TextSize(string text, MyFont font, int r, Graphics gtest)
		{
 		Size size    = System.Drawing.Size.Empty;
		if (text.Length > 0)
			{
			//
			// Need font resolution during measure
			//
			SizeF sizef  = gtest.MeasureString(text, font.Make(r), 0, StringFormat.GenericTypographic);
			size.Width   = ((int)sizef.Width * 1440) / r;
			size.Height  = ((int)sizef.Height * 1440) / r;
			}
		return size;
		}

	/// <summary>
	/// Returns the index of an identical existing spec (name compared ignoring case) or appends a
	/// new one. Indexes stay stable, which words and dates rely on.
	/// </summary>
	private int LoadFont(string name, int size, bool bold, bool under, bool italic, bool super, bool sub)
		{
		bool match   = false;
		int  fontID  = fonts.Count;
		//
		for (int j = 0; j < fontID; j++)
			{
			MyFont font = (MyFont)fonts[j];
			//
			if (String.Compare(font.name, name, true) == 0 &&
				font.size  ==  size          &&
				font.bold  ==  bold          &&
				font.under ==  under         &&
				font.italic==  italic        &&
				font.super ==  super         &&
				font.sub   ==  sub)
				{
				match        =  true;
				fontID       =  j;
				break;
				}
			}
		if (!match)
			{
			MyFont font  = new MyFont();
			font.name    = name;
			font.size    = size;
			font.bold    = bold;
			font.under   = under;
			font.italic  = italic;
			font.super   = super;
			font.sub     = sub;
			fonts.Add(font);
			}
		return fontID;
		}
		
	/// <summary>
	/// Dirty bits for a color: 1 for pure black or pure white at any alpha, 2 for anything else.
	/// </summary>
	private int ColorTest(Color c)
		{
		int state;
		//
		if (((c.R == 0)   && (c.G == 0)   && (c.B == 0)) ||
			((c.R == 255) && (c.G == 255) && (c.B == 255)))
			{
			state = 1;
			}
		else {
			state = 2;
			}
		return state;
		}

	/// <summary>
	/// Each "/"-separated part must be exactly "x:y"; for instance "+0:+0/+1440:+0" gives two
	/// points relative to the cursor.
	/// </summary>
	private Point[] ParsePoints(string t)
		{
   		string[] part = t.Split('/');
		int pNum 	= part.Length;
		Point[] list= new System.Drawing.Point[pNum];
		//
		for (int j = 0; j < pNum; j++)
			{
			string item = part[j];
   			string[] part2 = item.Split(':');
			int pNum2 = part2.Length;
			if (pNum2 == 2)
				{
				list[j].X = Relative(part2[0], CursorX);
				list[j].Y = Relative(part2[1], CursorY);
				}
			else {
				throw new Exception("Library.Canvas - Invalid number of coordinates");
				}
			}
		return list;
		}

	/// <summary>
	/// Returns null when caching is off or the file is absent, so callers fall back to encoding.
	/// </summary>
	private byte[] CacheIn(string name)
		{
		byte[] data = null;
		//
		if (c_dir.Length > 0)
			{
			string fname = Path.Combine(c_dir, name);
			if (File.Exists(fname))
				{
				FileStream fi = new FileStream(fname, FileMode.Open, FileAccess.Read);
				int flen      = (int)fi.Length; 
				data          = new byte[flen];
				fi.Read(data, 0, flen);
				fi.Close();
				}
			}
		return data;
		}

	/// <summary>
	/// Overwrites any cache file of the same name; nothing happens when no cache directory is set.
	/// </summary>
	private void CacheOut(string name, byte[] data)
		{
		if (c_dir.Length > 0)
			{
			string fname = Path.Combine(c_dir, name);
			FileStream fi= new FileStream(fname, FileMode.Create, FileAccess.Write);
			fi.Write(data, 0, data.Length); 
			fi.Close();
			}
		}

	//
	// Print Callbacks
	//
	protected delegate void CallbackPageQuery(int pnum, PageSettings s);
	/// <summary>
	/// Callbacks MyPrint uses to ask a page's orientation and to draw it; a true result asks for
	/// cancellation.
	/// </summary>
	protected delegate bool CallbackPagePrint(int pnum, PageSettings s, Graphics g);
		
	//
	// Free Memory
	//
	private void Free()
		{
		// Disposes the bitmaps of images and signature captures and the GDI fonts of all font
		// specs, leaving the lists for the caller to clear.
		int imax = images.Count;
		for (int j = 0; j < imax; j++)
			{
			MyImage image = (MyImage)images[j];
			image.Free();
			}
		imax = sigcaps.Count;
		for (int j = 0; j < imax; j++)
			{
			MySigCap item = (MySigCap)sigcaps[j];
			item.Free();
			}
		imax = fonts.Count;
		for (int j = 0; j < imax; j++)
			{
			MyFont font = (MyFont)fonts[j];
			font.Free();
			}
		}

	//
	// **********************************************
	//
	protected class CanvasHead : FileHead
		{
		/// <summary>
		/// Identifies canvas files through FileHead; FileOut writes it and FileIn tests it.
		/// </summary>
		public CanvasHead() : base("Canvas", 1, 0)
			{
			}
		}

	//
	// **********************************************
	//
	protected class TextUtility
		{
		/// <summary>
		/// Hashes of a string's UTF-8 bytes, used inside the item hashes. Empty text skips hashing
		/// and returns r as initialized.
		/// </summary>
		public static int CRC16(string text)
			{
			int r    = 0;
			if (text.Length > 0)
				{
				byte[] bytes = new UTF8Encoding().GetBytes(text);
				CRC16 crc    = new CRC16();
				crc.Start();
				crc.DoData(bytes, bytes.Length);
				crc.Stop();
				r            = crc.CRC;
				}
			return r;
			}

		public static long CRC32(string text)
			{
			long r    = 0;
			if (text.Length > 0)
				{
				byte[] bytes = new UTF8Encoding().GetBytes(text);
				CRC32 crc    = new CRC32();
				crc.Start();
				crc.DoData(bytes, bytes.Length);
				crc.Stop();
				r            = crc.CRC;
				}
			return r;
			}

		public static byte[] MD5Hash(string text)
			{
			byte[] r = new byte[16];
			if (text.Length > 0)
				{
				byte[] bytes = new UTF8Encoding().GetBytes(text);
				r            = new MD5CryptoServiceProvider().ComputeHash(bytes);
				}
			return r;
			}
		}

	/// <summary>
	/// Paper of the output device, with area in twips and ppi in dots per inch.
	/// </summary>
	public class InfoPaper
		{
		public Size	area;
		public Size ppi;

		public InfoPaper()
			{
			area		= Size.Empty;
			ppi			= Size.Empty;
			}

		/// <summary>
		/// Rotates only when page and paper have opposite orientations, neither is square, and the
		/// page's long side exceeds the paper's short side. Example: an 11 x 8.5 inch page on
		/// letter paper rotates, while a 6 x 4 inch page does not because it fits upright.
		/// </summary>
		public bool PageRotate(InfoPage page)
			{
			bool rotate      = false;
			//
			// Filter Square Pages
			//
			int t_aspect     = Math.Sign(page.area.Width - page.area.Height);
			int d_aspect     = Math.Sign(this.area.Width - this.area.Height);
			//
			if (t_aspect == 0 || d_aspect == 0 || t_aspect == d_aspect)
				{
				// no-op
				}
			else {
				//
				// Make Sure Size Changes
				//
				int max_page = Math.Max(page.area.Width, page.area.Height);
				int min_coml = Math.Min(this.area.Width, this.area.Height);
				if (max_page > min_coml)
					{
					rotate             = true;
					}
				}
			return rotate;
			}

		/// <summary>
		/// Paper size over page size per axis, with the paper axes swapped for rotation, capped at
		/// 1 so pages are never enlarged.
		/// </summary>
		public decimal PageScale(InfoPage page, bool rotate)
			{
			int w            = this.area.Width;
			int h            = this.area.Height;
			//
			if (rotate) UtilSwap.Swap(ref w, ref h);
			decimal scalex   = (decimal)w / (decimal)page.area.Width;
			decimal scaley   = (decimal)h / (decimal)page.area.Height;
			//
			//
			// Upper Limit on Magnification
			//
			return System.Math.Min((decimal)1.0, System.Math.Min(scalex, scaley));
			}
			
		}

	/// <summary>
	/// One page's size in twips, plus the Dirty bits of what is drawn on it.
	/// </summary>
	public class InfoPage
		{
		public Size area;
		public int  format;

		public InfoPage()
			{
			area = Size.Empty;
			format = 0;
			}

		public InfoPage(Size area)
			{
			this.area.Width  = area.Width;
			this.area.Height = area.Height;
			this.format      = 0;
			}

		public InfoPage(InfoPage page)
			{
			this.area.Width  = page.area.Width;
			this.area.Height = page.area.Height;
			this.format      = page.format;
			}
		}

	//------------------------------
	// Working Structs
	//------------------------------

	protected class TheDevice
		{
		public string	name;
		public InfoPaper paper;
		public int		ppi;

		public TheDevice()
			{
			name		= String.Empty;
			paper		= new InfoPaper();
			ppi			= 0;
			}
		}

	/// <summary>
	/// All layout state that transactions snapshot and restore.
	/// </summary>
	protected class TheState
		{
		public ThePage page;
		public TheMargin margin;
		public TheCursor cursor;
		public TheFont font;
		public TheColor color;
		public TheChain chain;

		public TheState()
			{
			page		= new ThePage();
			margin		= new TheMargin();
			cursor		= new TheCursor();
			font		= new TheFont();
			color		= new TheColor();
			chain		= new TheChain();
			}

		public void Reset()
			{
			page.Reset();
			margin.Reset();
			cursor.Reset();
			font.Reset();
			color.Reset();
			chain.Reset();
			}

		/// <summary>
		/// Copies field by field and rebuilds the page list, so the snapshot shares no objects with
		/// the live state.
		/// </summary>
		public void Copy(TheState state)
			{
			page.Copy(state.page);
			margin.Copy(state.margin);
			cursor.Copy(state.cursor);
			font.Copy(state.font);
			color.Copy(state.color);
			chain.Copy(state.chain);
			}

		/// <summary>
		/// psize is the default page size and list holds one InfoPage for each page 1..total.
		/// number is the current page, which may exceed total until something is drawn there.
		/// </summary>
		public class ThePage
			{
			public Size	 psize;
			public int	 number;
			public int	 total;
			public ArrayList list;

			public ThePage()
				{
				list		= new ArrayList();
				//
				Reset();
				}

			public void Reset()
				{
				psize		= Size.Empty;
				number		= 0;
				total		= 0;
				//
				list.Clear();
				}

			public void Copy(ThePage page)
				{
				psize.Width	= page.psize.Width;
				psize.Height= page.psize.Height;
				number		= page.number;
				total		= page.total;
				//
				list.Clear();
				int size	= page.list.Count;
				for (int j = 0; j < size; j++)
					{
					list.Add(new InfoPage((InfoPage)page.list[j]));
					}
				}

			/// <summary>
			/// Pages past total report the last page's size; with no pages, the default. Example:
			/// with 3 pages, GetArea(5) returns page 3's size.
			/// </summary>
			public Size GetArea(int pnum)
				{
				Size area   = Size.Empty;
				if (total == 0)
					{
					area.Width	= psize.Width;
					area.Height	= psize.Height;
					}
				else {
					InfoPage page = (InfoPage)list[Math.Min(pnum, total) - 1];
					area.Width	 = page.area.Width;
					area.Height	 = page.area.Height;
					}
				return area;
				}

			/// <summary>
			/// Same 1 to 24 inch limit as Reset.
			/// </summary>
			public void SetArea(int pnum, Size area)
				{
				if (area.Width  < (1 * 1440) || area.Width > (24 * 1440) ||
					area.Height < (1 * 1440) || area.Height > (24 * 1440))
					{
					throw new Exception("Library.Canvas - Page size dimensions must be from 1 to 24 inches");
					}
				//
				// Note: Adjusting _up_ inherits the last page
				//
				if (total < pnum)
					{
					// Missing pages copy the size of the current last page, because GetArea clamps
					// to it.
					Size last = GetArea(pnum);
					for (int j = total; j < pnum; j++)
						{
						list.Add(new InfoPage(last));
						}
					total = pnum;
					}
				//
				InfoPage page = (InfoPage)list[pnum - 1];
				page.area.Width  = area.Width;
				page.area.Height = area.Height;
				}

			/// <summary>
			/// 0 for pages past total.
			/// </summary>
			public int GetForm(int pnum)
				{
				int r     = 0;
				//
				if (pnum <= total)
					{
					InfoPage item = (InfoPage)list[pnum - 1];
					r             = item.format;
					}
				return r;
				}
			//
			// Draw on a page
			//
			public void Dirty(int pnum, int bits)
				{
				// Drawing past the table extends it with copies of the last size; drawing on page
				// 5 of 3 adds pages 4 and 5.
				if (total < pnum)
					{
					Size last = GetArea(pnum);
					for (int j = total; j < pnum; j++)
						{
						list.Add(new InfoPage(last));
						}
					total = pnum;
					}
				//
				InfoPage page	= (InfoPage)list[pnum - 1];
				page.format		|= bits;
				}

			//
			// Structure Change
			//
			public void Append(Size area)
				{
				list.Add(new InfoPage(area));
				total++;
				}

			/// <summary>
			/// pnum is 1-based, so the entry goes to index pnum - 1.
			/// </summary>
			public void Insert(int pnum, Size area)
				{
				list.Insert(pnum - 1, new InfoPage(area));
				total++;
				if (number >= pnum)
					{
					number++;
					}
				}
			//
			// Delete A Page - "-1" deletes "Only" done.
			//
			public void Delete(int pnum)
				{
				// A negative pnum keeps only that page, as page 1; the current page becomes 1, or
				// 2 when it was after the kept page.
				int pabs = System.Math.Abs(pnum);
				if (pnum > 0)
					{
					list.RemoveAt(pabs - 1);
					total--;
					if (number > pabs)
						{
						number--;
						}
					}
				else {
					InfoPage page = (InfoPage)list[pabs - 1];
					list.Clear();
					list.Add(page);
					total         = 1;
					if (number > pabs)
						{
						number    = total + 1;
						}
					else {
						number    = total;
						}
					}
				}
			}

		public class TheMargin
			{
			public int	top;
			public int	bottom;
			public int	left;
			public int	right;
			public int	indent;
			public int	justify;

			public TheMargin()
				{
				Reset();
				}

			/// <summary>
			/// One-inch margins, no indent, justify mode 0.
			/// </summary>
			public void Reset()
				{
				top		= 1440;
				bottom	= 1440;
				left	= 1440;
				right	= 1440;
				indent	= 0;
				justify	= 0;
				}

			public void Copy(TheMargin margin)
				{
				top		= margin.top;
				bottom	= margin.bottom;
				left	= margin.left;
				right	= margin.right;
				indent	= margin.indent;
				justify	= margin.justify;
				}
			}

		/// <summary>
		/// home bit 1 means X is at left margin plus indent and bit 2 means Y is at the top margin;
		/// the margin setters move the cursor only while the matching bit is set.
		/// </summary>
		public class TheCursor
			{
			public Point pdraw;
			public int  home;

			public TheCursor()
				{
				Reset();
				}

			public void Reset()
				{
				pdraw		= Point.Empty;
				home		= 0;
				}

			public void Copy(TheCursor cursor)
				{
				pdraw.X		= cursor.pdraw.X;
				pdraw.Y		= cursor.pdraw.Y;
				home		= cursor.home;
				}
			}

		public class TheFont
			{
			public string name;
			public int	size;
			public bool bold;
			public bool under;
			public bool italic;
			public bool super;
			public bool sub;

			public TheFont()
				{
				Reset();
				}

			/// <summary>
			/// Default font: Times New Roman, 12 points, no styles.
			/// </summary>
			public void Reset()
				{
				name		= "Times New Roman";
				size		= 12;
				bold		= false;
				under		= false;
				italic		= false;
				super		= false;
				sub			= false;
				}

			public void Copy(TheFont font)
				{
				name		= font.name;
				size		= font.size;
				bold		= font.bold;
				under		= font.under;
				italic		= font.italic;
				super		= font.super;
				sub			= font.sub;
				}
			}

		public class TheColor
			{
			public Color  c_text;
			public Color  c_line;
			public Color  c_fill;

			public TheColor()
				{
				Reset();
				}

			public void Reset()
				{
				c_text		= Color.Black;
				c_line		= Color.Black;
				c_fill		= Color.White;
				}

			public void Copy(TheColor color)
				{
				c_text		= color.c_text;
				c_line		= color.c_line;
				c_fill		= color.c_fill;
				}
			}

		/// <summary>
		/// length is the number of words on the open line and size the largest font size among
		/// them, in points; both are 0 when no line is open.
		/// </summary>
		public class TheChain
			{
			public int	length;
			public int	size;

			public TheChain()
				{
				Reset();
				}

			public void Reset()
				{
				length		= 0;
				size		= 0;
				}

			public void Copy(TheChain chain)
				{
				length		= chain.length;
				size		= chain.size;
				}
			}
		}
	
	/// <summary>
	/// Lengths of every list and a copy of the state at TransStart; TransStop(false) cuts the lists
	/// back to these lengths.
	/// </summary>
	protected class MyTrans
		{
		public int num_fonts;
		public int num_images;
		public int num_polys;
		public int num_lines;
		public int num_words;
		public int num_sigcaps;
		public int num_sigdates;
		public TheState state;

		public MyTrans()
			{
			num_fonts = 0;
			num_images= 0;
			num_polys = 0;
			num_lines = 0;
			num_words = 0;
			num_sigcaps = 0;
			num_sigdates = 0;
			state     = new TheState();
			}
		}

	//------------------------------
	// Item Structs
	//------------------------------
	protected class MyFont
		{
		public string name;
		public int    size;
		public bool   bold;
		public bool   under;
		public bool   italic;
		public bool   super;
		public bool   sub;

		/// <summary>
		/// Resolution factor of the cached font; a different value rebuilds it.
		/// </summary>
		private decimal scale;
		private Font font;

		public MyFont()
			{
			name          = String.Empty;
			size          = 0;
			bold          = false;
			under         = false;
			italic        = false;
			super         = false;
			sub           = false;
			//
			scale         = 0.0M;
			font          = null;
			}

		//
		// Free Memory
		//
		~MyFont()
			{
			Free();
			}
		public void Free()
			{
			if (font != null) font.Dispose();
			}
		
		/// <summary>
		/// Builds the GDI font in pixels for r dots per inch as size * r / 72, so 12 points at 96
		/// dpi gives 16 pixels, and 70 percent of that for super- or subscript. The font is cached
		/// until r changes and belongs to this MyFont.
		/// </summary>
		public Font Make(int r)
			{
			//
			// Set Scale
			//
			decimal rscale = (decimal)r * (decimal)20.0 / (decimal)1440.0;
			if (scale != rscale)
				{
				scale      = rscale;
				//
				FontStyle fs     = FontStyle.Regular;
				if (bold)	fs  |= FontStyle.Bold;
				if (under)	fs  |= FontStyle.Underline;
				if (italic)	fs  |= FontStyle.Italic;
				//
				// Super or Subscript, 70% size
				//
				if (super || sub)
					{
					rscale *= (decimal)0.7;
					}
				//
				if (font != null)
					{
					font.Dispose();
					}
				font       = new Font(name, (float)(rscale * size), fs, GraphicsUnit.Pixel, (byte)0);
				}
			//
			return font;
			}
			
		/// <summary>
		/// Copies only the spec; the copy builds its own GDI font when first used.
		/// </summary>
		public MyFont Clone()
			{
			MyFont copy      = new MyFont();
			//
			copy.name        = name;
			copy.size        = size;
			copy.bold        = bold;
			copy.under       = under;
			copy.italic      = italic;
			copy.super       = super;
			copy.sub         = sub;
			//
			return copy;
			}
		}

	protected class MyImage
		{
		public int page;
		public Point pdraw;
		public Size sdraw;
		/// <summary>
		/// Index of the image that holds the bitmap, or -1 when this item owns one.
		/// </summary>
		public int refer;
		/// <summary>
		/// CRC16 of the bitmap when it was placed; 0 turns off duplicate matching and caching.
		/// </summary>
		public int crc;
		public bool cache;
		private Bitmap bdraw;

		public MyImage()
			{
			page    = 0;
			pdraw   = Point.Empty;
			sdraw   = Size.Empty;
			refer   =-1;
			crc     = 0;
			cache   = false;
			bdraw   = null;
			}

		/// <summary>
		/// The setter disposes the bitmap held before.
		/// </summary>
		public Bitmap bshow
			{
			set 
				{
				if (bdraw != null)
					{
					bdraw.Dispose();
					}
				bdraw = value;
				}
			get { return bdraw; }
			}
		
		/// <summary>
		/// Six 32-bit fields plus the bitmap's 64-bit CRC, or 0 without a bitmap, in 32 bytes.
		/// </summary>
		public long MyCRC 
			{
			get 
				{
				int size = 4 + 4 + 4 + 4 + 4 + 4 + 8;
				byte[] pool = new byte[size];
				int len = 0;
				//
				ByteStream.PutInt32(pool, ref len, page);
				ByteStream.PutInt32(pool, ref len, pdraw.X);
				ByteStream.PutInt32(pool, ref len, pdraw.Y);
				ByteStream.PutInt32(pool, ref len, sdraw.Width);
				ByteStream.PutInt32(pool, ref len, sdraw.Height);
				ByteStream.PutInt32(pool, ref len, refer);

				long image = 0;
				if (bdraw != null)
					{
					image = Imaging.CRC32(bdraw);
					}
				ByteStream.PutInt64(pool, ref len, image);
				//
				CRC32 crc = new CRC32();
				crc.Start();
				crc.DoData(pool, size);
				crc.Stop();
				//
				return crc.CRC;
				}
			}
		
		public byte[] MyMD5Hash 
			{
			get 
				{
				int size = 4 + 4 + 4 + 4 + 4 + 4 + 16;
				byte[] pool = new byte[size];
				int len = 0;
				//
				ByteStream.PutInt32(pool, ref len, page);
				ByteStream.PutInt32(pool, ref len, pdraw.X);
				ByteStream.PutInt32(pool, ref len, pdraw.Y);
				ByteStream.PutInt32(pool, ref len, sdraw.Width);
				ByteStream.PutInt32(pool, ref len, sdraw.Height);
				ByteStream.PutInt32(pool, ref len, refer);

				byte[] image = new byte[16];
				if (bdraw != null)
					{
					image = Imaging.MD5Hash(bdraw);
					}
				ByteStream.PutFile(pool, ref len, 16, image);
				//
				return new MD5CryptoServiceProvider().ComputeHash(pool);
				}
			}
		
	
		//
		// Free Memory
		//
		public void Free()
			{
			if (bdraw != null) bdraw.Dispose();
			}

		/// <summary>
		/// A reference stays without a bitmap; an owner gets its own copy of the bitmap.
		/// </summary>
		public MyImage Clone()
			{
			MyImage copy     = new MyImage();
			//
			copy.page        = this.page;
			//
			copy.pdraw.X     = this.pdraw.X;
			copy.pdraw.Y     = this.pdraw.Y;
			//
			copy.sdraw.Width = this.sdraw.Width;
			copy.sdraw.Height= this.sdraw.Height;
			//
			copy.refer       = this.refer;
			copy.crc         = this.crc;
			copy.cache       = this.cache;
			//
			if (copy.refer == -1)
				{
				if (this.bdraw != null)
					{
					copy.bdraw    = new Bitmap(this.bdraw);
					}
				}
			//
			return copy;
			}

		/// <summary>
		/// Caching needs both the cache flag and a nonzero CRC.
		/// </summary>
		public bool CacheValid
			{
			get 
				{
				bool test = this.cache;
				if (test && this.crc == 0)
					{
					test = false;
					}
				return test; 
				}
			}

		/// <summary>
		/// Example: crc 0x1A with type PNG gives "CanvasImage_001A_PNG.Cache"; the type keeps
		/// different encodings of one image apart.
		/// </summary>
		public string CacheFile(string type)
			{
			return "CanvasImage_" + (this.crc).ToString("X").PadLeft(4, '0') + "_" + type + ".Cache";
			}
		}

	protected class MyPoly
		{
		public int page;
		public Point[] points;
		public int wide;
		public bool d_line;
		public bool d_fill;
		public Color c_line;
		public Color c_fill;

		public MyPoly()
			{
			page    = 0;
			points  = new Point[0];
			wide    = 0;
			d_line  = false;
			d_fill  = false;
			c_line  = Color.Black;
			c_fill  = Color.White;
			}
		public long MyCRC 
			{
			get 
				{
				// Page, 8 bytes per point, width, two flag bytes and two colors.
				int size = 4 + (points.Length * 8) + 4 + 1 + 1 + 4 + 4;
				byte[] pool = new byte[size];
				int len = 0;
				//
				ByteStream.PutInt32(pool, ref len, page);
				foreach (Point point in points)
					{
					ByteStream.PutInt32(pool, ref len, point.X);
					ByteStream.PutInt32(pool, ref len, point.Y);
					}
				ByteStream.PutInt32(pool, ref len, wide);
				ByteStream.PutBoolean(pool, ref len, d_line);
				ByteStream.PutBoolean(pool, ref len, d_fill);
				ByteStream.PutInt32(pool, ref len, c_line.ToArgb());
				ByteStream.PutInt32(pool, ref len, c_fill.ToArgb());
				//
				CRC32 crc = new CRC32();
				crc.Start();
				crc.DoData(pool, size);
				crc.Stop();
				//
				return crc.CRC;
				}
			}
		
		public byte[] MyMD5Hash 
			{
			get 
				{
				int size = 4 + (points.Length * 8) + 4 + 1 + 1 + 4 + 4;
				byte[] pool = new byte[size];
				int len = 0;
				//
				ByteStream.PutInt32(pool, ref len, page);
				foreach (Point point in points)
					{
					ByteStream.PutInt32(pool, ref len, point.X);
					ByteStream.PutInt32(pool, ref len, point.Y);
					}
				ByteStream.PutInt32(pool, ref len, wide);
				ByteStream.PutBoolean(pool, ref len, d_line);
				ByteStream.PutBoolean(pool, ref len, d_fill);
				ByteStream.PutInt32(pool, ref len, c_line.ToArgb());
				ByteStream.PutInt32(pool, ref len, c_fill.ToArgb());
				//
				return new MD5CryptoServiceProvider().ComputeHash(pool);
				}
			}
		
	
		public MyPoly Clone()
			{
			MyPoly copy      = new MyPoly();
			//
			copy.page        = this.page;
			//
			int size = this.points.Length;
			if (size > 0)
				{
				copy.points  = new Point[size];
				for (int j   = 0; j < size; j++)
					{
					copy.points[j].X = this.points[j].X;
					copy.points[j].Y = this.points[j].Y;
					}
				}
			copy.wide        = this.wide;
			copy.d_line      = this.d_line;
			copy.d_fill      = this.d_fill;
			copy.c_line      = this.c_line;
			copy.c_fill      = this.c_fill;
			//
			return copy;
			}
		}

	protected class MyLine
		{
		public int page;
		public Point a, b;
		public int wide;
		public Color c_line;

		public MyLine()
			{
			page    = 0;
			a       = Point.Empty;
			b       = Point.Empty;
			wide    = 0;
			c_line  = Color.Black;
			}
		public long MyCRC 
			{
			get 
				{
				int size = 4 + 4 + 4 + 4 + 4 + 4 + 4;
				byte[] pool = new byte[size];
				int len = 0;
				//
				ByteStream.PutInt32(pool, ref len, page);
				ByteStream.PutInt32(pool, ref len, a.X);
				ByteStream.PutInt32(pool, ref len, a.Y);
				ByteStream.PutInt32(pool, ref len, b.X);
				ByteStream.PutInt32(pool, ref len, b.Y);
				ByteStream.PutInt32(pool, ref len, wide);
				ByteStream.PutInt32(pool, ref len, c_line.ToArgb());
				//
				CRC32 crc = new CRC32();
				crc.Start();
				crc.DoData(pool, size);
				crc.Stop();
				//
				return crc.CRC;
				}
			}
		
		public byte[] MyMD5Hash 
			{
			get 
				{
				int size = 4 + 4 + 4 + 4 + 4 + 4 + 4;
				byte[] pool = new byte[size];
				int len = 0;
				//
				ByteStream.PutInt32(pool, ref len, page);
				ByteStream.PutInt32(pool, ref len, a.X);
				ByteStream.PutInt32(pool, ref len, a.Y);
				ByteStream.PutInt32(pool, ref len, b.X);
				ByteStream.PutInt32(pool, ref len, b.Y);
				ByteStream.PutInt32(pool, ref len, wide);
				ByteStream.PutInt32(pool, ref len, c_line.ToArgb());
				//
				return new MD5CryptoServiceProvider().ComputeHash(pool);
				}
			}
		
	
		public MyLine Clone()
			{
			MyLine copy      = new MyLine();
			//
			copy.page        = this.page;
			//
			copy.a.X         = this.a.X;
			copy.a.Y         = this.a.Y;
			//
			copy.b.X         = this.b.X;
			copy.b.Y         = this.b.Y;
			//
			copy.wide        = this.wide;
			copy.c_line      = this.c_line;
			//
			return copy;
			}
		}

	protected class MyWord
		{
		public int page;
		public Point pdraw;
		public Size sdraw;
		public string text;
		public int fnum;
		public Color c_text;

		public MyWord()
			{
			page    = 0;
			pdraw   = Point.Empty;
			sdraw   = Size.Empty;
			text    = String.Empty;
			fnum    = 0;
			c_text  = Color.Black;
			}
		public long MyCRC 
			{
			get 
				{
				// Five 32-bit fields, the text's 64-bit CRC, the font index and the color, in 36
				// bytes.
				int size = 4 + 4 + 4 + 4 + 4 + 8 + 4 + 4;
				byte[] pool = new byte[size];
				int len = 0;
				//
				ByteStream.PutInt32(pool, ref len, page);
				ByteStream.PutInt32(pool, ref len, pdraw.X);
				ByteStream.PutInt32(pool, ref len, pdraw.Y);
				ByteStream.PutInt32(pool, ref len, sdraw.Width);
				ByteStream.PutInt32(pool, ref len, sdraw.Height);
				ByteStream.PutInt64(pool, ref len, TextUtility.CRC32(text));
				ByteStream.PutInt32(pool, ref len, fnum);
				ByteStream.PutInt32(pool, ref len, c_text.ToArgb());
				//
				CRC32 crc = new CRC32();
				crc.Start();
				crc.DoData(pool, size);
				crc.Stop();
				//
				return crc.CRC;
				}
			}
		
		public byte[] MyMD5Hash 
			{
			get 
				{
				int size = 4 + 4 + 4 + 4 + 4 + 16 + 4 + 4;
				byte[] pool = new byte[size];
				int len = 0;
				//
				ByteStream.PutInt32(pool, ref len, page);
				ByteStream.PutInt32(pool, ref len, pdraw.X);
				ByteStream.PutInt32(pool, ref len, pdraw.Y);
				ByteStream.PutInt32(pool, ref len, sdraw.Width);
				ByteStream.PutInt32(pool, ref len, sdraw.Height);
				ByteStream.PutFile(pool, ref len, 16, TextUtility.MD5Hash(text));
				ByteStream.PutInt32(pool, ref len, fnum);
				ByteStream.PutInt32(pool, ref len, c_text.ToArgb());
				//
				return new MD5CryptoServiceProvider().ComputeHash(pool);
				}
			}
		
	
		public MyWord Clone()
			{
			MyWord copy      = new MyWord();
			//
			copy.page        = this.page;
			//
			copy.pdraw.X     = this.pdraw.X;
			copy.pdraw.Y     = this.pdraw.Y;
			//
			copy.sdraw.Width = this.sdraw.Width;
			copy.sdraw.Height= this.sdraw.Height;
			//
			copy.text        = String.Copy(this.text);
			copy.fnum        = this.fnum;
			copy.c_text      = this.c_text;
			//
			return copy;
			}
		}

	/// <summary>
	/// A signature capture box; bdraw holds the captured ink once SetSigCap or a load provides it.
	/// </summary>
	protected class MySigCap
		{
		public int page;
		public Point pdraw;
		public Size sdraw;
		public string name;
		public bool system;
		public bool certify;
		public Color c_ink;
		public bool signed;
		private Bitmap bdraw;

		public MySigCap()
			{
			page    = 0;
			pdraw   = Point.Empty;
			sdraw   = Size.Empty;
			name    = String.Empty;
			system  = false;
			certify = false;
			c_ink   = Color.Empty;
			signed  = false;
			bdraw   = null;
			}

		public Bitmap bshow
			{
			set 
				{
				if (bdraw != null)
					{
					bdraw.Dispose();
					}
				bdraw = value;
				}
			get { return bdraw; }
			}
		
		public long MyCRC 
			{
			get 
				{
				int size = 4 + 4 + 4 + 4 + 4 + 8 + 1 + 1 + 4 + 1 + 8;
				byte[] pool = new byte[size];
				int len = 0;
				//
				ByteStream.PutInt32(pool, ref len, page);
				ByteStream.PutInt32(pool, ref len, pdraw.X);
				ByteStream.PutInt32(pool, ref len, pdraw.Y);
				ByteStream.PutInt32(pool, ref len, sdraw.Width);
				ByteStream.PutInt32(pool, ref len, sdraw.Height);
				ByteStream.PutInt64(pool, ref len, TextUtility.CRC32(name));
				ByteStream.PutBoolean(pool, ref len, system);
				ByteStream.PutBoolean(pool, ref len, certify);
				ByteStream.PutInt32(pool, ref len, c_ink.ToArgb());
				ByteStream.PutBoolean(pool, ref len, signed);

				long image = 0;
				if (bdraw != null)
					{
					image = Imaging.CRC32(bdraw);
					}
				ByteStream.PutInt64(pool, ref len, image);
				//
				CRC32 crc = new CRC32();
				crc.Start();
				crc.DoData(pool, size);
				crc.Stop();
				//
				return crc.CRC;
				}
			}
		
		public byte[] MyMD5Hash 
			{
			get 
				{
				int size = 4 + 4 + 4 + 4 + 4 + 16 + 1 + 1 + 4 + 1 + 16;
				byte[] pool = new byte[size];
				int len = 0;
				//
				ByteStream.PutInt32(pool, ref len, page);
				ByteStream.PutInt32(pool, ref len, pdraw.X);
				ByteStream.PutInt32(pool, ref len, pdraw.Y);
				ByteStream.PutInt32(pool, ref len, sdraw.Width);
				ByteStream.PutInt32(pool, ref len, sdraw.Height);
				ByteStream.PutFile(pool, ref len, 16, TextUtility.MD5Hash(name));
				ByteStream.PutBoolean(pool, ref len, system);
				ByteStream.PutBoolean(pool, ref len, certify);
				ByteStream.PutInt32(pool, ref len, c_ink.ToArgb());
				ByteStream.PutBoolean(pool, ref len, signed);

				byte[] image = new byte[16];
				if (bdraw != null)
					{
					image = Imaging.MD5Hash(bdraw);
					}
				ByteStream.PutFile(pool, ref len, 16, image);
				//
				return new MD5CryptoServiceProvider().ComputeHash(pool);
				}
			}
		
	
		//
		// Free Memory
		//
		public void Free()
			{
			if (bdraw != null) bdraw.Dispose();
			}

		public MySigCap Clone()
			{
			MySigCap copy    = new MySigCap();
			//
			copy.page        = this.page;
			//
			copy.pdraw.X     = this.pdraw.X;
			copy.pdraw.Y     = this.pdraw.Y;
			//
			copy.sdraw.Width = this.sdraw.Width;
			copy.sdraw.Height= this.sdraw.Height;
			//
			copy.name        = String.Copy(this.name);
			copy.system      = this.system;
			copy.certify     = this.certify;
			//
			copy.c_ink       = this.c_ink;
			copy.signed      = this.signed;
			//
			if (this.bdraw != null)
				{
				copy.bdraw   = new Bitmap(this.bdraw);
				}
			//
			return copy;
			}

		/// <summary>
		/// Public snapshot of placement data, handed to preview hot spots and GetSigTag.
		/// </summary>
		public CanvasSigTag Tag()
			{
			CanvasSigTag tag = new CanvasSigTag();
			//
			tag.page         = this.page;
			tag.pos          = this.pdraw;
			tag.size         = this.sdraw;
			//
			tag.name         = this.name;
			tag.system       = this.system;
			tag.certify      = this.certify;
			//
			tag.color        = this.c_ink;
			//
			return tag;
			}

		/// <summary>
		/// Position and size as fractions of the page, for example 1440 on a 12240-wide page gives
		/// about 0.118.
		/// </summary>
		public RectangleF Area(Size spage)
			{
			return new RectangleF(
				(float)((float)pdraw.X / (float)spage.Width),
				(float)((float)pdraw.Y / (float)spage.Height),
				(float)((float)sdraw.Width / (float)spage.Width),
				(float)((float)sdraw.Height / (float)spage.Height)
				);
			}

		}

	/// <summary>
	/// A date text linked to a capture by name; fnum indexes fonts like a word's.
	/// </summary>
	protected class MySigDate
		{
		public int page;
		public Point pdraw;
		public Size sdraw;
		public string link;
		public string name;
		public string format;
		private DateTime ddraw;
		public string text;
		public int fnum;
		public Color c_text;

		public MySigDate()
			{
			page    = 0;
			pdraw   = Point.Empty;
			sdraw   = Size.Empty;
			link    = String.Empty;
			name    = String.Empty;
			format  = String.Empty;
			ddraw   = new DateTime(0);
			text    = String.Empty;
			fnum    = 0;
			c_text  = Color.Black;
			}

		/// <summary>
		/// A positive tick count formats the date with format; tick 0 empties the text, which hides
		/// the date.
		/// </summary>
		public DateTime dshow
			{
			set 
				{
				ddraw = value;
				if (ddraw.Ticks > 0)
					{
					text = ddraw.ToString(format);
					}
				else {
					text = String.Empty;
					}
				}
			get { return ddraw; }
			}
		
		public long MyCRC 
			{
			get 
				{
				int size = 4 + 4 + 4 + 4 + 4 + 8 + 8 + 8 + 8 + 8 + 4 + 4;
				byte[] pool = new byte[size];
				int len = 0;
				//
				ByteStream.PutInt32(pool, ref len, page);
				ByteStream.PutInt32(pool, ref len, pdraw.X);
				ByteStream.PutInt32(pool, ref len, pdraw.Y);
				ByteStream.PutInt32(pool, ref len, sdraw.Width);
				ByteStream.PutInt32(pool, ref len, sdraw.Height);
				ByteStream.PutInt64(pool, ref len, TextUtility.CRC32(link));
				ByteStream.PutInt64(pool, ref len, TextUtility.CRC32(name));
				ByteStream.PutInt64(pool, ref len, TextUtility.CRC32(format));
				ByteStream.PutDateTime(pool, ref len, ddraw);
				ByteStream.PutInt64(pool, ref len, TextUtility.CRC32(text));
				ByteStream.PutInt32(pool, ref len, fnum);
				ByteStream.PutInt32(pool, ref len, c_text.ToArgb());
				//
				CRC32 crc = new CRC32();
				crc.Start();
				crc.DoData(pool, size);
				crc.Stop();
				//
				return crc.CRC;
				}
			}
		
		public byte[] MyMD5Hash 
			{
			get 
				{
				int size = 4 + 4 + 4 + 4 + 4 + 16 + 16 + 16 + 8 + 16 + 4 + 4;
				byte[] pool = new byte[size];
				int len = 0;
				//
				ByteStream.PutInt32(pool, ref len, page);
				ByteStream.PutInt32(pool, ref len, pdraw.X);
				ByteStream.PutInt32(pool, ref len, pdraw.Y);
				ByteStream.PutInt32(pool, ref len, sdraw.Width);
				ByteStream.PutInt32(pool, ref len, sdraw.Height);
				ByteStream.PutFile(pool, ref len, 16, TextUtility.MD5Hash(link));
				ByteStream.PutFile(pool, ref len, 16, TextUtility.MD5Hash(name));
				ByteStream.PutFile(pool, ref len, 16, TextUtility.MD5Hash(format));
				ByteStream.PutDateTime(pool, ref len, ddraw);
				ByteStream.PutFile(pool, ref len, 16, TextUtility.MD5Hash(text));
				ByteStream.PutInt32(pool, ref len, fnum);
				ByteStream.PutInt32(pool, ref len, c_text.ToArgb());
				//
				return new MD5CryptoServiceProvider().ComputeHash(pool);
				}
			}
		
	
		public MySigDate Clone()
			{
			MySigDate copy   = new MySigDate();
			//
			copy.page        = this.page;
			//
			copy.pdraw.X     = this.pdraw.X;
			copy.pdraw.Y     = this.pdraw.Y;
			//
			copy.sdraw.Width = this.sdraw.Width;
			copy.sdraw.Height= this.sdraw.Height;
			//
			copy.link        = String.Copy(this.link);
			copy.name        = String.Copy(this.name);
			copy.format      = String.Copy(this.format);
			copy.ddraw       = this.ddraw;
			copy.text        = String.Copy(this.text);
			copy.fnum        = this.fnum;
			copy.c_text      = this.c_text;
			//
			return copy;
			}
		}

	/// <summary>
	/// A pending placeholder: the word holding it, its start index in the word's text, and the
	/// length of the default text to replace.
	/// </summary>
	protected class MyRef
		{
		public string   key;
		public MyWord   word;
		public int      index;
		public int      length;

		public MyRef()
			{
			key   = String.Empty;
			word  = null;
			index = 0;
			length= 0;
			}
		//
		// Delayed Name Resolution
		//
		public void Resolve(string text)
			{
			// Underscores become spaces, as in WordAppend, then length characters at index are
			// replaced; "p. 7" with index 3, length 1 and the value "12" becomes "p. 12".
			string r        = text.Replace('_', ' ');
			word.text       = word.text.Substring(0, index) + r + word.text.Substring(index + length);
			}
		}

	/// <summary>
	/// Drives a PrintDocument over a page range, asking the canvas for each page's settings and
	/// drawing through the callbacks.
	/// </summary>
	protected class MyPrint
		{
		private int page_from;
		private int page_to;
		private int page_out;
		private string printer;
		private string document;
		private CallbackPageQuery PageQuery;
		private CallbackPagePrint PagePrint;
		//
		//
		//
		public MyPrint(string document, int page_from, int page_to, string printer, CallbackPageQuery page_query, CallbackPagePrint page_print)
			{
			// A reversed range is swapped, so 5..2 prints pages 2 to 5.
			if (page_to < page_from)
				{
				UtilSwap.Swap(ref page_from, ref page_to);
				}
			this.page_from = page_from;
			this.page_to   = page_to;
			this.page_out  = 0;
			this.printer   = printer;
			this.document  = document;
			this.PageQuery+= page_query;
			this.PagePrint+= page_print;
			}

		public void Print()
			{
			PrintDocument pd = new System.Drawing.Printing.PrintDocument();
			//
			pd.PrinterSettings.PrinterName      = printer;
			//
			pd.DocumentName = document;
			//
			// Set Standard (No Window) Printer Dialog
			//
			pd.PrintController = new StandardPrintController();
			//
			// Page Query/Print Events
			//
			pd.QueryPageSettings               += new QueryPageSettingsEventHandler(EventQueryPage);
			pd.PrintPage                       += new PrintPageEventHandler(EventPrintPage);
			//
			// Run Job
			//
			page_out    = page_from;
			pd.Print();
			}

		//
		// Print: Query/Print Events
		//
		private void EventQueryPage(object sender, QueryPageSettingsEventArgs e) 
			{
			PageQuery(page_out, e.PageSettings);
			}

		private void EventPrintPage(object sender, PrintPageEventArgs e) 
			{
			// A true result cancels the job; otherwise HasMorePages is set until page_to has
			// printed.
			if (PagePrint(page_out, e.PageSettings, e.Graphics))
				{
				e.Cancel     = true;
				}
			else {
				if (page_out < page_to)
					{
					e.HasMorePages = true;
					page_out++;
					}
				}
			}
		}

	//
	// Table-Driven (for PDF)
	//
	protected class PDF_Font
		{
		/// <summary>
		/// One standard PDF font; f_ref marks it as used by some canvas font.
		/// </summary>
		public string f_name;
		public bool f_ref;

		public PDF_Font(string n)
			{
			f_name    = n;
			f_ref     = false;
			}
		}

	/// <summary>
	/// LZW string table: codes 0..255 stand for single bytes, c_cc (256) clears, c_eoi (257) ends,
	/// and new strings get 258 onward.
	/// </summary>
	protected class PDF_Table
		{
		private Hashtable hash;
		public int snum;
		public int c_cc;
		public int c_eoi;

		public PDF_Table()
			{
			hash		= new Hashtable();
			Init();
			}

		public void Init()
			{
			hash.Clear();
			//
			int num		= 256;
			for (int j = 0; j < num; j++)
				{
				string c1   = new string((char)j, 1);
				hash[c1]    = j;
				}
			snum        = num;
			c_cc        = snum++;
			c_eoi       = snum++;
			}

		public void Add(string s)
			{
			hash[s]     = snum;
			snum       += 1;
			}
		/// <summary>
		/// Returns -1 for a string not in the table.
		/// </summary>
		public int Find(string s)
			{
			object o = hash[s];
			if (o == null) o = -1;
			return (int)o;
			}
		}


	/// <summary>
	/// Packs variable-width codes most significant bit first; b_size is the number of bits written
	/// so far.
	/// </summary>
	protected class PDF_Bits
		{
		public int b_size;
		public byte[] b_data;
		//
		public PDF_Bits()
			{
			Init();
			}
		public void Init()
			{
			b_size          = 0;
			b_data          = new byte[0];
			}
		public void Data(int q_size, int q_data)
			{
			if (q_size > 0)
				{
				int b_byte   = b_size >> 3;
				int b_bits   = b_size & 0x0007;
				//
				b_size      += q_size;
				//
				q_size      += b_bits;
				// The code is aligned in a 24-bit window that starts at the current byte. Example:
				// with 9 bits written, the 9-bit code 0x100 starts at bit 1 of byte 1, so q_size
				// is 10 and the shift 14, and bytes 1 and 2 receive 0x40 and 0x00.
				int q_shift  = 24 - q_size;
				q_data     <<= q_shift;
				//
				int p_size   = b_data.Length;
				// Bytes touched: q_size / 8 rounded up, at most 3, since q_size is at most 12 + 7.
				int q_count  = ((q_size - 1) >> 3) + 1;
				for (int j   = 0; j < q_count; j++)
					{
					// The buffer doubles whenever the write reaches its end.
					if (b_byte == p_size)
						{
						if (p_size == 0)
							{
							p_size = 1;
							}
						else {
							p_size *= 2;
							}
						byte[] b_temp= new byte[p_size];
						b_data.CopyTo(b_temp, 0);
						b_data = b_temp;
						}
					b_data[b_byte++] |= (byte)((q_data >> (2 - j) * 8) & 0xFF);
					}
				}
				
			}
		public byte[] Get()
			{
			// Trims to b_size / 8 bytes rounded up; zero bits give an empty array.
			int b_count  = ((b_size - 1) >> 3) + 1;
			byte[] b_return = new byte[b_count];
			Array.Copy(b_data, b_return, b_count);
			return b_return;
			}
		}
	}
}
