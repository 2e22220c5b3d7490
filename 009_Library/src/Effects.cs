/*
 * Draws bevel effects on a Graphics surface. Make3dEdge strokes translucent light lines on the top
 * and left of a rectangle and dark lines on the bottom and right. Make3dFace paints a small shaded
 * border map and stretches it over the rectangle.
 */
using System;
using System.Drawing;

namespace Library
{
	public class Effects
	{
		public static void Make3dEdge (Graphics g , Rectangle r)
		{
			Color cLup = Color.FromArgb (120 , 255 , 255 , 255);
			Color cRup = Color.FromArgb ( 96 , 255 , 255 , 255);
			Color cLdn = Color.FromArgb ( 96 , 0 , 0 , 0);
			Color cRdn = Color.FromArgb ( 120 , 0 , 0 , 0);

			int v = 2;
			Pen pLup = new Pen (cLup , v) ;
			Pen pRup = new Pen (cRup , v) ;
			Pen pLdn = new Pen (cLdn , v) ;
			Pen pRdn = new Pen (cRdn , v) ; 
			// The lines are stroked bottom, right, left, top with 2-pixel pens, so each later line
			// paints over the corner it shares with an earlier one.
			g.DrawLine (pRdn , r.Left , r.Bottom - 1 , r.Right , r.Bottom - 1);
			g.DrawLine (pLdn , r.Right - 1 , r.Bottom , r.Right - 1 , r.Top );
			g.DrawLine (pRup , r.Left , r.Bottom , r.Left , r.Top );
			g.DrawLine (pLup , r.Left , r.Top , r.Right , r.Top); 
			pLup.Dispose (); 
			pRup.Dispose (); 
			pLdn.Dispose (); 
			pRdn.Dispose ();
		}

		/// <summary>
		/// Builds a tiny bevel map of at least 4x4 with shading that ramps along each side, then
		/// stretches it over r. The map is disposed after drawing.
		/// </summary>
		public static void Make3dFace (Graphics g , Rectangle r)
		{
			int v_xn = Math.Max (4,r.Width/8);
			int v_yn = Math.Max (4,r.Height/8);
			Bitmap map = new Bitmap (v_xn , v_yn);
			for (int x = 0 ; x < v_xn ; x++)
			{
				// With a 5-column map, the bottom row's black alpha ramps from 33 to 72 left to
				// right, and the top row's white alpha runs from 180 at the left down to 84 at the
				// right.
				map.SetPixel (x , v_yn - 1 , Color.FromArgb (24 + ((48*(x + 1))/v_xn), Color.Black));
				map.SetPixel (v_xn - x - 1, 0 , Color.FromArgb (60 + ((120*(x + 1))/v_xn), Color.White));
			}
			for (int y = 0 ; y < v_yn ; y++)
			{
				map.SetPixel (v_xn - 1, y , Color.FromArgb (24 + ((48*(y + 1))/v_yn), Color.Black));
				map.SetPixel (0 , v_yn - y - 1, Color.FromArgb (60 + ((120*(y + 1))/v_yn), Color.White));
			}
			g.DrawImage (map , r , 0 , 0 , v_xn , v_yn , GraphicsUnit.Pixel);
			map.Dispose ();
		}

	}
}
