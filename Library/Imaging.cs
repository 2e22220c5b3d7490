/*
 * Performs pixel-level work on GDI+ bitmaps: filters that smooth edges, desaturate, darken into a
 * shadow and fade colour or alpha, plus cropping, signature layout, checksums, hashing and Base64
 * transfer of raw pixels. Each method locks the bitmap as 32bpp ARGB, pulls its pixels into an int
 * or byte array through Pointer, and unlocks it again. The filters take the whole image, a
 * Rectangle or explicit coordinates. The first two delegate to the coordinate form, which clips
 * the region, builds results in a copy array and writes that back in one call. Signature relies on
 * AutoCrop to isolate the ink first.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Security.Cryptography;

using Library;


namespace Library
{
	public class Imaging
	{
		/// <summary>
		/// Returns width*height values in row-major order, each packed as 0xAARRGGBB, because the
		/// lock asks for 32bpp ARGB.
		/// </summary>
		public static int[] GetPixels (Bitmap b)
		{
			int w = b.Size.Width;
			int h = b.Size.Height;
			BitmapData bd = b.LockBits (
				new Rectangle (Point.Empty,b.Size),
				ImageLockMode.ReadOnly,
				PixelFormat.Format32bppArgb);
			int[] p = (int[])Pointer.GetInt32 (bd.Scan0 , w * h);
			b.UnlockBits (bd);
			return p;
		}

		/// <summary>
		/// Expects one int per pixel in the same row-major ARGB layout that GetPixels returns, so a
		/// 10x10 bitmap needs 100 values. Any other length throws before the bitmap is locked.
		/// </summary>
		public static void SetPixels (Bitmap b , int[] d)
		{
			int w = b.Size.Width;
			int h = b.Size.Height;
			if (d.Length == w * h)
			{
				BitmapData bd = b.LockBits (
					new Rectangle (Point.Empty,b.Size),
					ImageLockMode.WriteOnly,
					PixelFormat.Format32bppArgb);
				Pointer.PutInt32 (bd.Scan0 , d);
				b.UnlockBits (bd);
			}
			else 
			{
				throw new Exception ("Library.Imaging.SetPixels - Invalid array size.");
			}
		}

		public static void OverSample (Bitmap b)
		{
			OverSample (b,0,0,b.Width,b.Height);
		}

		public static void OverSample (Bitmap b , Rectangle r)
		{
			OverSample (b,r.X,r.Y,r.Width,r.Height);
		}

		/// <summary>
		/// Xpos and ypos are bitmap pixels. The region is clipped at the right and bottom edges. A
		/// region starting beyond them, or with a non-positive size, leaves the bitmap untouched.
		/// </summary>
		public static void OverSample (Bitmap b , int xpos , int ypos , int xsize , int ysize)
		{
			int w = b.Size.Width;
			int h = b.Size.Height;
			if ((xpos < w) & (ypos < h) & (xsize > 0) & (ysize > 0))
			{
				int xn = Math.Min (xsize,(w - xpos));
				int yn = Math.Min (ysize,(h - ypos));
				BitmapData bs = b.LockBits (
					new Rectangle (Point.Empty,b.Size),
					ImageLockMode.ReadWrite,
					PixelFormat.Format32bppArgb);
				int[] os = (int[])Pointer.GetInt32 (bs.Scan0 , (w * h));
				int[] sm = new int[(w * h)];
				// Neighbours are read from os while results go to the copy sm, so each pixel is
				// averaged from original values rather than from ones already smoothed. Pixels
				// outside the region are written back unchanged.
				os.CopyTo (sm,0);
				for (int y = 0 ; y < yn ; y++)
				{
					int ys = ypos + y;
					for (int x = 0 ; x < xn ; x++)
					{
						int xs = xpos + x;
						int xp = (ys * w) + xs;
						int xc = os[xp];
						// Fully transparent pixels are skipped and stay transparent.
						if (((xc >> 24) & 0xff) > 0)
						{
							// Weights are 4 for the pixel, 2 for each edge neighbour and 1 for
							// each diagonal, 16 in all inside the image. Neighbours past the
							// border are left out, so the total weight there is smaller.
							Composite pc = new Composite (xc,4);
							if (ys > 0) 
							{
								pc.Sample (os[xp - w],2);
							}
							if ((xs < (w - 1)) & (ys > 0))  
							{
								pc.Sample (os[(xp - w) + 1],1);
							}
							if (xs < (w - 1))
							{
								pc.Sample (os[xp + 1],2);
							}
							if ((xs < (w - 1)) & (ys < (h - 1))) 
							{
								pc.Sample (os[(xp + w) + 1],1);
							}
							if (ys < (h - 1))
							{
								pc.Sample (os[xp + w],2);
							}
							if ((xs > 0) & (ys < (h - 1))) 
							{
								pc.Sample (os[(xp + w) - 1],1);
							}
							if (xs > 0) 
							{
								pc.Sample (os[xp - 1],2);
							}
							if ((xs > 0) & (ys > 0)) 
							{
								pc.Sample (os[(xp - w) - 1],1);
							}
							// An opaque pixel with one transparent edge neighbour and seven opaque
							// ones gets alpha 255*14/16 = 223, which softens the outline. Its
							// colour is not pulled toward that neighbour because Sample
							// substitutes the centre's RGB.
							sm[xp] = pc.pixel;
						}
					}
				}
				Pointer.PutInt32 (bs.Scan0 , (Array)sm);
				b.UnlockBits (bs);
			}
		}
		
		/// <summary>
		/// Accumulates weighted ARGB channel sums around one centre pixel. pixel divides each sum
		/// by the total weight, and the constructor's own sample keeps that weight above zero for
		/// any positive w.
		/// </summary>
		protected class Composite
		{
			private int core;
			public int alpha;
			public int red;
			public int green;
			public int blue;
			public int weight;
			
			public Composite (int core , int w)
			{
				this.core = core;
				this.alpha = this.red = this.green = this.blue = this.weight = 0;
				this.Sample (core,w);
			}
			
			public int pixel
			{
				get
				{
					return (((alpha)/weight) << 24) | 
						(((red  )/weight) << 16) | 
						(((green)/weight) << 8 ) | 
						(((blue )/weight)      ) ;
				}
			}
			
			public void Sample (int p , int w)
			{
				// A fully transparent sample contributes the centre's RGB with zero alpha, so
				// empty neighbours lower alpha without pulling colour toward black.
				if (((p >> 24) & 255) == 0)
				{
					p =  core & 0x00ffffff;
				}
				this.alpha  += w*((p >> 24) & 255);
				this.red    += w*((p >> 16) & 255);
				this.green  += w*((p >>  8) & 255);
				this.blue   += w*((p      ) & 255);
				this.weight += w;
			}
		}

		public static void GrayScale (Bitmap b)
		{
			GrayScale (b,0,0,b.Width,b.Height);
		}

		public static void GrayScale (Bitmap b , Rectangle r)
		{
			GrayScale (b,r.X,r.Y,r.Width,r.Height);
		}

		public static void GrayScale (Bitmap b , int xpos , int ypos , int xsize , int ysize)
		{
			int w = b.Size.Width;
			int h = b.Size.Height;
			if ((xpos < w) & (ypos < h) & (xsize > 0) & (ysize > 0))
			{
				int xn = Math.Min (xsize,(w - xpos));
				int yn = Math.Min (ysize,(h - ypos));
				BitmapData bs = b.LockBits (
					new Rectangle (Point.Empty,b.Size),
					ImageLockMode.ReadWrite,
					PixelFormat.Format32bppArgb);
				int[] os = (int[])Pointer.GetInt32 (bs.Scan0 , (w * h));
				int[] sm = new int[(w * h)];
				os.CopyTo (sm,0);
				for (int y = 0 ; y < yn ; y++)
				{
					int ys = ypos + y;
					for (int x = 0 ; x < xn ; x++)
					{
						int xs = xpos + x;
						int xp = (ys * w) + xs;
						int xc = os[xp];
						int a = (xc >> 24) & 255;
						int r = (xc >> 16) & 255;
						int g = (xc >>  8) & 255;
						int b_ = (xc     ) & 255;
						// Integer luma weights of 30, 59 and 11 percent, each term truncated: pure
						// white gives 76 + 150 + 28 = 254, not 255. Alpha is kept.
						int gz = (r * 30 / 100) + (g * 59 / 100) + (b_ * 11 / 100);
						r = gz;
						g = gz;
						b_ = gz;
						sm[xp] = (a << 24) | (r << 16) | (g << 8) | b_;
					}
				}
				Pointer.PutInt32 (bs.Scan0 , (Array)sm);
				b.UnlockBits (bs);
			}
		}

		public static void Shadow (Bitmap b)
		{
			Shadow (b,0,0,b.Width,b.Height);
		}

		public static void Shadow (Bitmap b , Rectangle r)
		{
			Shadow (b,r.X,r.Y,r.Width,r.Height);
		}

		public static void Shadow (Bitmap b , int xpos , int ypos , int xsize , int ysize)
		{
			int w = b.Size.Width;
			int h = b.Size.Height;
			if ((xpos < w) & (ypos < h) & (xsize > 0) & (ysize > 0))
			{
				int xn = Math.Min (xsize,(w - xpos));
				int yn = Math.Min (ysize,(h - ypos));
				BitmapData bs = b.LockBits (
					new Rectangle (Point.Empty,b.Size),
					ImageLockMode.ReadWrite,
					PixelFormat.Format32bppArgb);
				int[] os = (int[])Pointer.GetInt32 (bs.Scan0 , (w * h));
				int[] sm = new int[(w * h)];
				os.CopyTo (sm,0);
				for (int y = 0 ; y < yn ; y++)
				{
					int ys = ypos + y;
					for (int x = 0 ; x < xn ; x++)
					{
						int xs = xpos + x;
						int xp = (ys * w) + xs;
						int xc = os[xp];
						int a = (xc >> 24) & 255;
						int r = (xc >> 16) & 255;
						int g = (xc >>  8) & 255;
						int b_ = (xc     ) & 255;
						// RGB becomes black and alpha is scaled to 96/255 of its value, so 255
						// becomes 96 and 128 becomes 48. Fully transparent pixels stay
						// transparent.
						a = a * 96 / 255;
						r = 0;
						g = 0;
						b_ = 0;
						sm[xp] = (a << 24) | (r << 16) | (g << 8) | b_;
					}
				}
				Pointer.PutInt32 (bs.Scan0 , (Array)sm);
				b.UnlockBits (bs);
			}
		}
		
		public static void ColorFade (Bitmap b , ImagingFade m , Color c_from , Color c_to)
		{
			ColorFade (b,m,c_from,c_to,0,0,b.Width,b.Height);
		}
		
		public static void ColorFade (Bitmap b , ImagingFade m , Color c_from , Color c_to , Rectangle r)
		{
			ColorFade (b,m,c_from,c_to,r.X,r.Y,r.Width,r.Height);
		}
		
		public static void ColorFade (Bitmap b , ImagingFade m , Color c_from , Color c_to , int xpos , int ypos , int xsize , int ysize)
		{
			int w = b.Size.Width;
			int h = b.Size.Height;
			if ((xpos < w) & (ypos < h) & (xsize > 0) & (ysize > 0))
			{
				int xn = Math.Min (xsize,(w - xpos));
				int yn = Math.Min (ysize,(h - ypos));
				Point c = new Point ((xsize/2),(ysize/2));
				// The radial radius is the squared half of the shorter side, and the fade runs on
				// squared distance. A 20x10 region gives a radius of 25, and points at squared
				// distance 25 or more get c_to. A side of 1 gives a radius of 0, which is raised
				// to 1 so that only the centre keeps c_from.
				int vr = Math.Max (1,Math.Min (c.X,c.Y)*Math.Min (c.X,c.Y));
				Point o = new Point ((xpos + c.X),(ypos + c.Y));
				BitmapData bs = b.LockBits (
					new Rectangle (Point.Empty,b.Size),
					ImageLockMode.ReadWrite,
					PixelFormat.Format32bppArgb);
				int[] os = (int[])Pointer.GetInt32 (bs.Scan0 , (w * h));
				int[] sm = new int[(w * h)];
				os.CopyTo (sm,0);
				for (int y = 0 ; y < yn ; y++)
				{
					int ys = ypos + y;
					for (int x = 0 ; x < xn ; x++)
					{
						int xs = xpos + x;
						int xp = (ys * w) + xs;
						// Every pixel in the region is replaced by an opaque colour and its old
						// value is ignored. A mode outside the three cases yields opaque black.
						int a = 255;
						int r = 0;
						int g = 0;
						int b_ = 0;
						switch (m)
						{
							case (ImagingFade.Vertical):
								// The step divides by the requested ysize, not the clipped height.
								// With ysize 4 and red fading from 0 to 255, the rows get 0, 63,
								// 127, 191, so the last row stops short of c_to. Clipping cuts the
								// ramp off earlier still.
								r = c_from.R + (((c_to.R - c_from.R) * y) / ysize); 
								g = c_from.G + (((c_to.G - c_from.G) * y) / ysize); 
								b_ = c_from.B + (((c_to.B - c_from.B) * y) / ysize); 
							break;
							case (ImagingFade.Horizontal):
								r = c_from.R + (((c_to.R - c_from.R) * x) / xsize); 
								g = c_from.G + (((c_to.G - c_from.G) * x) / xsize); 
								b_ = c_from.B + (((c_to.B - c_from.B) * x) / xsize); 
							break;
							case (ImagingFade.Radial):
								// The squared distance from the region centre is capped at vr, so
								// everything at or beyond the radius, corners included, gets c_to.
								int vl = Math.Min (vr ,(xs - o.X)*(xs - o.X) + (ys - o.Y)*(ys - o.Y));
								r = c_from.R + (((c_to.R - c_from.R) * vl) / vr); 
								g = c_from.G + (((c_to.G - c_from.G) * vl) / vr); 
								b_ = c_from.B + (((c_to.B - c_from.B) * vl) / vr); 
							break;
						}
						sm[xp] = (a << 24) | (r << 16) | (g << 8) | b_;
					}
				}
				Pointer.PutInt32 (bs.Scan0 , (Array)sm);
				b.UnlockBits (bs);
			}
		}

		public static void AlphaFade (Bitmap b , ImagingFade m , int a_from , int a_to)
		{
			AlphaFade (b,m,a_from,a_to,0,0,b.Width,b.Height);
		}
		
		public static void AlphaFade (Bitmap b , ImagingFade m , int a_from , int a_to , Rectangle r)
		{
			AlphaFade (b,m,a_from,a_to,r.X,r.Y,r.Width,r.Height);
		}

		public static void AlphaFade (Bitmap b , ImagingFade m , int a_from , int a_to , int xpos , int ypos , int xsize , int ysize)
		{
			// Both alphas are clamped to 0..255. Each pixel keeps its RGB and only alpha is
			// replaced. A mode outside the three cases leaves the pixel as it was.
			int va = Math.Min (255,Math.Max (0,a_from));
			int vb = Math.Min (255,Math.Max (0,a_to));
			int w = b.Size.Width;
			int h = b.Size.Height;
			if ((xpos < w) & (ypos < h) & (xsize > 0) & (ysize > 0))
			{
				int xn = Math.Min (xsize,(w - xpos));
				int yn = Math.Min (ysize,(h - ypos));
				// The centre and radius are worked out as in ColorFade, so the same region and
				// mode give the same fade shape.
				Point c = new Point ((xsize/2),(ysize/2));
				int vr = Math.Max (1,Math.Min (c.X,c.Y)*Math.Min (c.X,c.Y));
				Point o = new Point ((xpos + c.X),(ypos + c.Y));
				BitmapData bs = b.LockBits (
					new Rectangle (Point.Empty,b.Size),
					ImageLockMode.ReadWrite,
					PixelFormat.Format32bppArgb);
				int[] os = (int[])Pointer.GetInt32 (bs.Scan0 , (w * h));
				int[] sm = new int[(w * h)];
				os.CopyTo (sm,0);
				for (int y = 0 ; y < yn ; y++)
				{
					int ys = ypos + y;
					for (int x = 0 ; x < xn ; x++)
					{
						int xs = xpos + x;
						int xp = (ys * w) + xs;
						int xc = os[xp];
						int a = (xc >> 24) & 255;
						int r = ( xc >> 16) & 255;
						int g = ( xc >>  8) & 255;
						int b_ = (xc      ) & 255;
						switch (m)
						{
							case (ImagingFade.Vertical):
								a = va + (((vb - va) * y) / ysize); 
							break;
							case (ImagingFade.Horizontal):
								a = va + (((vb - va) * x) / xsize); 
							break;
							case (ImagingFade.Radial):
								int vl = Math.Min (vr ,(xs - o.X)*(xs - o.X) + (ys - o.Y)*(ys - o.Y));
								a = va + (((vb - va) * vl) / vr); 
							break;
						}
						sm[xp] = (a << 24) | (r << 16) | (g << 8) | b_;
					}
				}
				Pointer.PutInt32 (bs.Scan0 , (Array)sm);
				b.UnlockBits (bs);
			}
		}
		
		public static bool IsMonochrome (Bitmap b)
		{
			bool v = true;
			int w = b.Size.Width;
			int h = b.Size.Height;
			BitmapData bs = b.LockBits (
				new Rectangle (Point.Empty,b.Size),
				ImageLockMode.ReadOnly,
				PixelFormat.Format32bppArgb);
			int[] os = (int[])Pointer.GetInt32 (bs.Scan0 , (w * h));
			for (int y = 0 ; y < h ; y++)
			{
				for (int x = 0 ; x < w ; x++)
				{
					int xp = (y * w) + x;
					int xc = os[xp];
					int a = (xc >> 24) & 255;
					int r = ( xc >> 16) & 255;
					int g = ( xc >>  8) & 255;
					int b_ = (xc      ) & 255;
					// Returns true only if every pixel is fully opaque and either pure black or
					// pure white. Any grey, coloured or partly transparent pixel ends both loops
					// at once.
					if (a == 255)
					{
						if ((((r == 0) & (g == 0) & (b_ == 0)) | 
							((r == 255) & (g == 255) & (b_ == 255))) == false)
						{
							v = false;
						}
					}
					else 
					{
						v = false;
					}
					if (v == false)
					{
						break;
					}
				}
				if (v == false)
				{
					break;
				}
			}
			b.UnlockBits (bs);
			return (v);
		}
		
		public static Bitmap AutoCrop (Bitmap b , Color c)
		{
			int w = b.Size.Width;
			int h = b.Size.Height;
			BitmapData bs = b.LockBits (
				new Rectangle (Point.Empty,b.Size),
				ImageLockMode.ReadOnly,
				PixelFormat.Format32bppArgb);
			int[] os = (int[])Pointer.GetInt32 (bs.Scan0 , (w * h));
			b.UnlockBits (bs);
			Rectangle r = Rectangle.Empty;
			bool v = false;
			for (int y = 0 ; y < h ; y++)
			{
				for (int x = 0 ; x < w ; x++)
				{
					int xp = (y * w) + x;
					// Bounds the pixels that are not fully transparent and whose RGB differs from
					// c. The alpha of c is ignored.
					int xa = ((os[xp] >> 24) & 255);
					if (xa > 0)
					{
						int xr = ( os[xp] >> 16) & 255;
						int xg = ( os[xp] >>  8) & 255;
						int xb = ( os[xp]      ) & 255;
						if ((xr != c.R) | (xg != c.G) | (xb != c.B))
						{
							// If ink is found at (3,2) and then at (1,5), the first hit gives
							// (3,2,1,1). The second widens X to 1 and Width to 3 and grows Height
							// to 4, giving (1,2,3,4).
							if (v == false)
							{
								r.X = x;
								r.Y = y;
								r.Width = 1;
								r.Height = 1;
								v = true;
							}
							else 
							{
								if (x < r.X)
								{
									r.Width += (r.X - x);
									r.X = x;
								}
								if (x > (r.X + r.Width - 1))
								{
									r.Width = x - r.X + 1;
								}
								if (y < r.Y)
								{
									r.Height += (r.Y - y);
									r.Y = y;
								}
								if (y > (r.Y + r.Height - 1))
								{
									r.Height = y - r.Y + 1;
								}
							}
						}
					}
				}
			}
			if (v == false)
			{
				// An image with no such pixel throws instead of returning an empty bitmap.
				throw (new Exception ("Library.Imaging.AutoCrop - Image empty."));
			}
			// The result keeps the source's pixel format and holds just the bounded region, copied
			// at one-to-one scale.
			Bitmap p = new Bitmap (r.Width,r.Height,b.PixelFormat);
			Graphics g = Graphics.FromImage (p);
			g.DrawImage (b,
				new Rectangle (0,0,r.Width,r.Height),
				r.X,r.Y,r.Width,r.Height,
				GraphicsUnit.Pixel);
			g.Dispose ();
			return (p);
		}
		
		public static Bitmap Signature (Bitmap b , Color c_paper , float ratio , float base_line)
		{
			// Crops the ink away from c_paper and finds the row the writing rests on. It then
			// places the ink on a new canvas whose width-to-height is ratio and whose detected
			// baseline falls at base_line of its height.
			Bitmap sb = AutoCrop (b,c_paper);
			int w = sb.Size.Width;
			int h = sb.Size.Height;
			BitmapData bs = sb.LockBits (
				new Rectangle (Point.Empty,sb.Size),
				ImageLockMode.ReadOnly,
				PixelFormat.Format32bppArgb);
			int[] os = (int[])Pointer.GetInt32 (bs.Scan0 , (w * h));
			sb.UnlockBits (bs);
			// For each column, ab ends holding the lowest row with ink, because the top-down scan
			// keeps overwriting it. A value of -1 marks a column with no ink.
			int[] ab = new int[w];
			for (int x = 0 ; x < w ; x++)
			{
				ab[x] = -1;
			}
			for (int y = 0 ; y < h ; y++)
			{
				for (int x = 0 ; x < w ; x++)
				{
					int xp = (y * w) + x;
					int xa = ((os[xp] >> 24) & 255);
					if (xa > 0)
					{
						int xr = ( os[xp] >> 16) & 255;
						int xg = ( os[xp] >>  8) & 255;
						int xb = ( os[xp]      ) & 255;
						if ((xr != c_paper.R) | (xg != c_paper.G) | (xb != c_paper.B))
						{
							ab[x] = y;
						}
					}
				}
			}
			int s = 0;
			int by = 0;
			// Each candidate row y, from the bottom up to row 1, scores how many column bottoms
			// sit just above it. Because dq = (y - ab)/2 truncates toward zero, bottoms 2 or 3
			// rows above y weigh 16, those within one row or 4 to 5 above weigh 8, and the weight
			// falls to 1 further away.
			for (int y = (h - 1) ; y > 0 ; y--)
			{
				int c = 0;
				for (int x = 0 ; x < w ; x++)
				{
					if (ab[x] != -1)
					{
						int dq = (y - ab[x])/2;
						switch (dq)
						{
							case (-3):
								c += 1;
							break;
							case (-2):
								c += 2;
							break;
							case (-1):
								c += 4;
							break;
							case (0):
								c += 8;
							break;
							case (1):
								c += 16;
							break;
							case (2):
								c += 8;
							break;
							case (3):
								c += 4;
							break;
							case (4):
								c += 2;
							break;
							case (5):
								c += 1;
							break;
						}
					}
				}
				bool tc = false;
				// Row h-1 always seeds the search, and only a strictly higher score replaces it,
				// so ties keep the lower row.
				if (y == h - 1) 
				{
					tc = true;
				}
				else if (c > s)
				{
					tc = true;
				}
				if (tc)
				{
					by = y;
					s = c;
				}
			}
			int ws = 0;
			int hs = 0;
			float rx = base_line;
			int yc = by;
			// If the baseline sits higher in the crop than base_line, the part below it decides
			// the size instead of the part above. rx is the share of the output height that part
			// must fill.
			if ((((float)by)/((float)h)) < base_line)
			{
				rx = (1f - base_line);
				yc = h - by;
			}
			float tr = ratio / rx;
			float ir = ((float)w) / ((float)yc);
			// Example: a 200x50 crop with baseline 30, ratio 4 and base_line 0.5 gives tr = 8 and
			// ir of about 6.7, so height decides. Then hs = 60, ws = 240, xd = 20 and yd = 0, and
			// row 30 lands at 60*0.5.
			if (ir > tr)
			{
				ws = w;
				hs = (int)(((float)ws) / ratio);
			}
			else 
			{
				hs = (int)(((float)yc) / rx);
				ws = (int)(((float)hs) * ratio);
			}
			int xd = (ws - w)/2; 
			int yd = (int)(((float)hs) * base_line) - by;
			Bitmap p = new Bitmap (ws,hs,b.PixelFormat);
			Graphics g = Graphics.FromImage (p);
			SolidBrush sp = new SolidBrush (c_paper);
			// The canvas is filled with the paper colour first so the margins around the ink match
			// it.
			g.FillRectangle (sp,0,0,ws,hs);
			sp.Dispose ();
			g.InterpolationMode = InterpolationMode.HighQualityBilinear;
			g.DrawImage (sb,xd,yd);
			g.Dispose ();
			sb.Dispose ();
			return p;
		}
		
		public static int CRC16 (Bitmap b)
		{
			BitmapData bs = b.LockBits (
				new Rectangle (Point.Empty,b.Size),
				ImageLockMode.ReadOnly,
				PixelFormat.Format32bppArgb);
			// Feeds width*height*4 ARGB bytes to the checksum object in the order Start, DoData,
			// Stop before reading CRC. CRC32 below follows the same order.
			int l = b.Size.Width * b.Size.Height * 4;
			byte[] d = (byte[])Pointer.GetByte (bs.Scan0 , l);
			b.UnlockBits (bs);
			CRC16 c = new CRC16 ();
			c.Start ();
			c.DoData (d , l);
			c.Stop ();
			return c.CRC;
		}

		public static long CRC32 (Bitmap b)
		{
			BitmapData bs = b.LockBits (
				new Rectangle (Point.Empty,b.Size),
				ImageLockMode.ReadOnly,
				PixelFormat.Format32bppArgb);
			int l = b.Size.Width * b.Size.Height * 4;
			byte[] d = (byte[])Pointer.GetByte (bs.Scan0 , l);
			b.UnlockBits (bs);
			CRC32 c = new CRC32 ();
			c.Start ();
			c.DoData (d , l);
			c.Stop ();
			return c.CRC;
		}
		
		public static byte[] MD5Hash (Bitmap b)
		{
			BitmapData bs = b.LockBits (
				new Rectangle (Point.Empty,b.Size),
				ImageLockMode.ReadOnly,
				PixelFormat.Format32bppArgb);
			// Hashes the same width*height*4 ARGB bytes that the checksums read.
			int l = b.Size.Width * b.Size.Height * 4;
			byte[] d = (byte[])Pointer.GetByte (bs.Scan0 , l);
			b.UnlockBits (bs);
			MD5CryptoServiceProvider m = new MD5CryptoServiceProvider ();
			return (m.ComputeHash (d));
		}

		public static string BitsToBase64 (Bitmap b)
		{
			BitmapData bs = b.LockBits (
				new Rectangle (Point.Empty,b.Size),
				ImageLockMode.ReadOnly,
				PixelFormat.Format32bppArgb);
			// Only the raw ARGB bytes are encoded. Width and height are not included, so
			// BitsFromBase64 needs a bitmap of the same size to restore them.
			byte[] d = (byte[])Pointer.GetByte (bs.Scan0 , b.Width * b.Height * 4);
			string t = Convert.ToBase64String (d);
			b.UnlockBits (bs);
			return (t);
		}

		/// <summary>
		/// The decoded byte count must equal four bytes per pixel of the bitmap; any other
		/// length throws.
		/// </summary>
		public static void BitsFromBase64 (Bitmap b , string t)
		{
			byte[] d = Convert.FromBase64String (t);
			if (d.Length != b.Width * b.Height * 4)
			{
				throw new Exception ("Library.Imaging.BitsFromBase64 - Invalid data size.");
			}
			BitmapData bs = b.LockBits (
				new Rectangle (Point.Empty,b.Size),
				ImageLockMode.WriteOnly,
				PixelFormat.Format32bppArgb);
			Pointer.PutByte (bs.Scan0 , d);
			b.UnlockBits (bs);
			return;
		}
	}

	/// <summary>
	/// Selects how a ColorFade or AlphaFade ramp runs: Vertical by row, Horizontal by column,
	/// Radial by squared distance from the region centre.
	/// </summary>
	public enum ImagingFade
	{
		Vertical = 0,
		Horizontal = 1,
		Radial = 2,
	}

}
