/*
 * Holds data for signature areas on a canvas: a helper that escapes spaces and commas to bracketed
 * hex codes and back, a placement tag for a signature box, and a capture result pairing a signed
 * flag with its bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Library;

namespace Library
{
public class CanvasEscape
{
	/// <summary>
	/// Hides spaces and commas so text can sit in a space- or comma-separated field; "a b,c"
	/// becomes "a&lt;20&gt;b&lt;2C&gt;c".
	/// </summary>
	public static string Out(string t)
	{
		t = t.Replace(" ", "<20>");
		t = t.Replace(",", "<2C>");
		return t;
	}

	/// <summary>
	/// Reverses Out.
	/// </summary>
	public static string In(string t)
	{
		t = t.Replace("<20>", " ");
		t = t.Replace("<2C>", ",");
		return t;
	}
}

public class CanvasSigTag
{
	public int page;
	public Point pos;
	public Size size;
	public string name;
	public bool system;
	public bool certify;
	public Color color;

	public CanvasSigTag()
	{
		page = 0;
		pos = Point.Empty;
		size = Size.Empty;
		name = string.Empty;
		system = false;
		certify = false;
		color = System.Drawing.Color.Empty;
	}

	/// <summary>
	/// Width divided by height, so 200x50 gives 4; returns 0 when either side is zero rather than
	/// dividing by zero.
	/// </summary>
	public float ratio
	{
		get
		{
			var r = 0F;

			if (size.Width != 0 && size.Height != 0)
			{
				r = (float)size.Width / (float)size.Height;
			}

			return r;
		}
	}

	public float baseline
	{
		get
		{
			return 0.65F;
		}
	}
}

public class CanvasSigCap
{
	public bool signed;
	public Bitmap bitmap;

	public CanvasSigCap()
	{
		signed = false;
		bitmap = null;
	}

	public CanvasSigCap(bool signed, Bitmap bitmap)
	{
		this.signed = signed;
		this.bitmap = bitmap;
	}
}

}
