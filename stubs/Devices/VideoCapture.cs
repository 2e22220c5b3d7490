/*
 * Stand-in for the video capture device (the camera FormCapture takes a photo from). It lists one
 * device, "Test Pattern Camera", whose picture is drawn here: colour bars with a moving sweep and
 * the time, refreshed ten times a second. Open shows that live picture in a rectangle of the given
 * window, Frame saves the picture shown at that moment to a file (format from its extension),
 * Close ends the preview. Built into the Library assembly in place of the device driver.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace Library
{
	public class VideoCapture
	{
		public ArrayList ListDevice;
		private PictureBox preview;
		private Timer clock;
		private Bitmap frame;
		private int tick;

		public VideoCapture()
		{
			ListDevice = new ArrayList();
			ListDevice.Add("Test Pattern Camera");
		}

		/// <summary>
		/// Starts the preview of device dev in the rectangle (x, y, w, h) of the window handle.
		/// </summary>
		public void Open(int dev, int x, int y, int w, int h, IntPtr handle)
		{
			Close();
			Control owner = Control.FromHandle(handle);
			if (dev < 0 || dev >= ListDevice.Count || owner == null)
				throw new Exception("Library.VideoCapture.Open - Cannot open device " + dev.ToString());
			frame = new Bitmap(w, h);
			tick = 0;
			Draw();
			preview = new PictureBox();
			preview.SetBounds(x, y, w, h);
			preview.Image = frame;
			owner.Controls.Add(preview);
			clock = new Timer();
			clock.Interval = 100;
			clock.Tick += delegate { tick++; Draw(); preview.Invalidate(); };
			clock.Start();
		}

		/// <summary>
		/// Saves the picture now shown: .jpg/.jpeg as JPEG, .png as PNG, .gif as GIF, else BMP.
		/// </summary>
		public void Frame(string file)
		{
			if (frame == null)
				throw new Exception("Library.VideoCapture.Frame - No device is open");
			ImageFormat f = ImageFormat.Bmp;
			switch (Path.GetExtension(file).ToLowerInvariant())
			{
				case ".jpg": case ".jpeg": f = ImageFormat.Jpeg; break;
				case ".png": f = ImageFormat.Png; break;
				case ".gif": f = ImageFormat.Gif; break;
			}
			lock (frame)
			{
				using (Bitmap copy = new Bitmap(frame))
					copy.Save(file, f);
			}
		}

		public void Close()
		{
			if (clock != null)
			{
				clock.Stop();
				clock.Dispose();
				clock = null;
			}
			if (preview != null)
			{
				if (preview.Parent != null)
					preview.Parent.Controls.Remove(preview);
				preview.Dispose();
				preview = null;
			}
			if (frame != null)
			{
				frame.Dispose();
				frame = null;
			}
		}

		private void Draw()
		{
			Color[] bars = { Color.White, Color.Yellow, Color.Cyan, Color.Lime, Color.Magenta, Color.Red, Color.Blue };
			lock (frame)
			using (Graphics g = Graphics.FromImage(frame))
			{
				int w = frame.Width, h = frame.Height;
				for (int i = 0; i < bars.Length; i++)
					using (Brush b = new SolidBrush(bars[i]))
						g.FillRectangle(b, i * w / bars.Length, 0, w / bars.Length + 1, h * 3 / 4);
				g.FillRectangle(Brushes.Black, 0, h * 3 / 4, w, h - h * 3 / 4);
				int sweep = (tick * 4) % Math.Max(1, w);
				g.FillRectangle(Brushes.Gray, sweep, 0, 3, h * 3 / 4);
				g.DrawString(DateTime.Now.ToString("HH:mm:ss"), SystemFonts.DefaultFont, Brushes.White, 4, h * 3 / 4 + 4);
			}
		}
	}
}
