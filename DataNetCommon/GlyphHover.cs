/*
 * Clicks a hooked control for the user once the mouse has rested on it. Each new mouse position
 * restarts a 500 ms timer, so the click fires 500 ms after the last move. Leaving the control or
 * pressing a button cancels the pending click.
 */
using System;
using System.Threading;
using System.Resources;
using System.Reflection;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DataNetCommon
{
	public class GlyphHover
	{
		public GlyphHover()
		{
			TheTimer = new System.Windows.Forms.Timer();
			TheTimer.Interval = 500;
			TheTimer.Tick += new System.EventHandler(Tick);

			X = -1;
			Y = -1;
		}

		~GlyphHover()
		{
			TimerOff();
		}

		public void Hook(Control the_control)
		{
			the_control.MouseLeave += new System.EventHandler(this.MouseLeave);
			the_control.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMove);
			the_control.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseDown);
		}

		/// <summary>
		/// The control must be read from Tag before TimerOff clears it. Control's non-public
		/// InvokeOnClick is called through reflection so the control raises its own Click event,
		/// whatever kind of control it is.
		/// </summary>
		private void Tick(object sender, System.EventArgs e)
		{
			// Simulate the underlying glyph being clicked, whatever type of glyph it is

			Control our_control;

			our_control = (Control)TheTimer.Tag;

			TimerOff();

			typeof(Control).InvokeMember("InvokeOnClick",
				System.Reflection.BindingFlags.NonPublic |
				System.Reflection.BindingFlags.InvokeMethod |
				System.Reflection.BindingFlags.Instance,
				null,
				our_control,
				new object[2] { our_control, EventArgs.Empty });
		}

		private void MouseLeave(object sender, System.EventArgs e)
		{
			TimerOff();

			X = -1;
			Y = -1;
		}

		private void MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Moves repeated at the same position do not restart the countdown.
			if ((e.X != X) || (e.Y != Y))
			{
				X = e.X;
				Y = e.Y;

				TimerOff();
				TimerOn((Control)sender);
			}
		}

		private void MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			TimerOff();

			X = -1;
			Y = -1;
		}

		private void TimerOff()
		{
			TheTimer.Enabled = false;
			TheTimer.Tag = null;
		}

		/// <summary>
		/// Tag records which control the tick will click, since one GlyphHover can hook several
		/// controls.
		/// </summary>
		private void TimerOn(Control the_control)
		{
			TheTimer.Tag = the_control;
			TheTimer.Enabled = true;
		}

		private System.Windows.Forms.Timer TheTimer;
		private int X;
		private int Y;
	}
}
