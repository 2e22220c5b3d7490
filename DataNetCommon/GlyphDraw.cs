/*
 * Maps the client's action names onto AutoGlyph drawings, passing scale and position through
 * unchanged, so callers ask for a meaning rather than a shape.
 */
using System.Resources;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Library;

namespace DataNetCommon
{
	public class GlyphDraw
	{
		public static Bitmap Menu(float scale, int x, int y)
		{
			return AutoGlyph.Open(scale, x, y);
		}

		/// <summary>
		/// Move is drawn with the Cancel glyph.
		/// </summary>
		public static Bitmap Move(float scale, int x, int y)
		{
			return AutoGlyph.Cancel(scale, x, y);
		}

		public static Bitmap Add(float scale, int x, int y)
		{
			return AutoGlyph.Plus(scale, x, y);
		}

		public static Bitmap Delete(float scale, int x, int y)
		{
			return AutoGlyph.Minus(scale, x, y);
		}

		public static Bitmap Drop(float scale, int x, int y)
		{
			return AutoGlyph.Drop(scale, x, y);
		}

		public static Bitmap SortDown(float scale, int x, int y)
		{
			return AutoGlyph.ArrowDown(scale, x, y);
		}

		/// <summary>
		/// Notes is drawn with the Pop glyph.
		/// </summary>
		public static Bitmap Notes(float scale, int x, int y)
		{
			return AutoGlyph.Pop(scale, x, y);
		}
	}
}
