/*
 * Holds one translated caption for a WPF element and writes it onto the element only while the
 * element is visible. Setting Text stores the value, marks it pending and tries to apply it at
 * once. If the element is hidden, the value stays pending until the IsVisibleChanged handler calls
 * Refresh again. Element reads back whatever caption the control shows now.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Library
{
	public class LangTextItem
	{
		private bool dirty;
		private string text;
		private FrameworkElement control;
		private string name;

		/// <summary>
		/// Hooks IsVisibleChanged so a caption set while hidden is applied when the control
		/// appears; dirty starts false, so nothing is written before Text is first set.
		/// </summary>
		public LangTextItem(FrameworkElement control, string name)
		{
			this.dirty = false;
			this.text = string.Empty;
			this.control = control;
			this.name = name;
			control.IsVisibleChanged += control_IsVisibleChanged;
		}

		public bool Dirty {
			get {
				return dirty;
			}
		}

		public string Text {
			get {
				return text;
			}
			set {
				dirty = true;
				text = value;
				Refresh();
			}
		}

		public string Name {
			get {
				return name;
			}
		}

		/// <summary>
		/// Window and HeaderedContentControl both derive from ContentControl, so they must be
		/// tested first or their Content would be read instead of Title or Header. Other control
		/// types yield an empty string.
		/// </summary>
		public string Element {
			get {
				string str = string.Empty;
				if (control is Window) {
					Window window = (Window)control;
					str = window.Title.ToString();
				} else if (control is HeaderedContentControl) {
					HeaderedContentControl hc_control = (HeaderedContentControl)control;
					str = (hc_control.Header ?? string.Empty).ToString();
				} else if (control is ContentControl) {
					ContentControl c_control = (ContentControl)control;
					str = (c_control.Content ?? string.Empty).ToString();
				} else if (control is HeaderedItemsControl) {
					HeaderedItemsControl hi_control = (HeaderedItemsControl)control;
					str = (hi_control.Header ?? string.Empty).ToString();
				} else if (control is TextBlock) {
					TextBlock l_control = (TextBlock)control;
					str = l_control.Text.ToString();
				}
				return str;
			}
		}

		private void control_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			Refresh();
		}

		private void Refresh()
		{
			// The new text reaches the control later through BeginInvoke, but dirty is cleared as
			// soon as the call is queued, so one Text assignment gives at most one write.
			if (control.IsVisible && dirty) {
				if (control is Window) {
					Window window = (Window)control;
					window.Dispatcher.BeginInvoke(
						new Action(
							() =>
							{
								window.Title = text;
								window.Measure(new Size());
							}
						)
					);
				} else if (control is HeaderedContentControl) {
					HeaderedContentControl hc_control = (HeaderedContentControl)control;
					hc_control.Dispatcher.BeginInvoke(
						new Action(
							() =>
							{
								hc_control.Header = text;
								hc_control.Measure(new Size());
							}
						)
					);
				} else if (control is ContentControl) {
					ContentControl c_control = (ContentControl)control;
					c_control.Dispatcher.BeginInvoke(
						new Action(
							() =>
							{
								c_control.Content = text;
								c_control.Measure(new Size());
							}
						)
					);
				} else if (control is HeaderedItemsControl) {
					HeaderedItemsControl hi_control = (HeaderedItemsControl)control;
					hi_control.Dispatcher.BeginInvoke(
						new Action(
							() =>
							{
								hi_control.Header = text;
								hi_control.Measure(new Size());
							}
						)
					);
				} else if (control is TextBlock) {
					TextBlock l_control = (TextBlock)control;
					l_control.Dispatcher.BeginInvoke(
						new Action(
							() =>
							{
								l_control.Text = text;
								l_control.Measure(new Size());
							}
						)
					);
				}
				dirty = false;
			}
		}
	}
}
