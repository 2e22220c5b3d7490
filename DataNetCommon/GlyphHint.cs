/*
 * Shows a TipPopup hint near the cursor while the mouse moves over any control passed to Hook, and
 * hides it on leave or button press. X and Y hold the last mouse position, with -1 meaning none.
 */
using System;
using System.Resources;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Library;

namespace DataNetCommon
{
	public class GlyphHint
	{
		public float Scale;
		public string Hint;
		public TipPopup Popup;
		public int Offset;
		public int On;
		public int Off;

		public GlyphHint()
		{
			Scale = 1.0f;
			Hint = string.Empty;
			Popup = new TipPopup();
			Offset = 16;
			On = 10;
			Off = 200;
			// The -1 sentinel makes the first move over a control always show the hint.
			X = -1;
			Y = -1;
		}

		public void Hook(Control the_control)
		{
			the_control.MouseLeave += new System.EventHandler(this.MouseLeave);
			the_control.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMove);
			the_control.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseDown);
		}

		private void MouseLeave(object sender, System.EventArgs e)
		{
			Popup.DisplayOff();

			X = -1;
			Y = -1;
		}

		/// <summary>
		/// Repeated events at the same position are ignored. The popup text is the Hint with scale
		/// and font directives in front of it. It is placed at the screen cursor plus Offset
		/// pixels, 16 by default, and On and Off are passed to DisplayTimer unchanged.
		/// </summary>
		private void MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if ((e.X != X) || (e.Y != Y))
			{
				string our_message;
				Form our_form;

				X = e.X;
				Y = e.Y;

				our_form = ((Control)sender).FindForm();

				// Tell TheTip about the extra font and scaling
				our_message = "~Scale," + MyConvert.ToString(Scale);
				our_message = our_message + "~~Font,Microsoft Sans Serif,12,false,false,false~";
				our_message = our_message + Hint;

				// Bring us up where the mouse is plus an offset
				Popup.DisplayTimer(true, our_form, our_message, Cursor.Position.X + Offset, Cursor.Position.Y + Offset, On, Off);
			}
		}

		private void MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			Popup.DisplayOff();

			// Resetting the position means a later move at the same spot shows the hint again.
			X = -1;
			Y = -1;
		}

		private int X;
		private int Y;
	}
}
