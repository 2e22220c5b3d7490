using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Library
{
// A dark, half transparent borderless window that lies under a small window (the print window of
// Canvas.Print) as its drop shadow, and fades that window in and out.
public class FormShadow : Form
	{
	private const int offset = 6;
	private const int steps = 8;

	public FormShadow()
		{
		FormBorderStyle = FormBorderStyle.None;
		ShowInTaskbar = false;
		StartPosition = FormStartPosition.Manual;
		BackColor = Color.Black;
		Opacity = 0.3;
		}

	public void Start(Form parent)
		{
		if (parent != null) Owner = parent;
		Show();
		Application.DoEvents();
		}

	// Put the shadow just below and to the right of form, and behind it
	public void ShadowTo(Form form)
		{
		Bounds = new Rectangle(form.Left + offset, form.Top + offset, form.Width, form.Height);
		form.BringToFront();
		Application.DoEvents();
		}

	public void FadeIn(Form form)
		{
		Fade(form, 0.0, 1.0);
		}

	public void FadeOut(Form form)
		{
		Fade(form, 1.0, 0.0);
		}

	public void Stop()
		{
		Hide();
		}

	private void Fade(Form form, double from, double to)
		{
		for (int i = 0; i <= steps; i++)
			{
			form.Opacity = from + (to - from) * i / steps;
			Application.DoEvents();
			Thread.Sleep(15);
			}
		}
	}
}
