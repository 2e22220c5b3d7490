namespace ULWindow
{
	using System;
	using System.IO;
	using System.Collections;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media.Imaging;
	using Library;

	/// <summary>
	/// Interaction logic for WindowAbout.xaml
	/// </summary>
	public partial class WindowAbout : Window
	{
		/// <summary>
		/// This is the usual About window with the Unified 2.0
		/// theme and artwork. The only thing that is special is
		/// that there is a status string at the bottom that shows
		/// archive information.
		/// </summary>
		/// <param name="rname">The resource filename.</param>
		/// <param name="company_code">
		/// A code that selects which variant of the artwork to show.
		/// </param>
		/// <param name="update_text">
		/// The update status or archive status.
		/// </param>
		public WindowAbout(Tracer do_trace,
		string rname,string company_code,string update_text,ArrayList comp_link)
		{
			do_trace.In();
			do_trace.Tag("WindowAbout()");
			InitializeComponent();

			if (File.Exists(rname))
			{
				ResLoad rres = new ResLoad();
	
				string res_name = "About";
				if (company_code.Length > 0)
				{
				res_name += "_" + company_code;
				}

				string im_path = rname + "|" + res_name + ".bmp";
				do_trace.Tag("WindowAbout() - load resource \"" + im_path + "\"");
				BitmapImage rimage = rres.LoadWindowsImage(im_path);
				ImageAbout.Source = rimage;
				ImageAbout.Width = rimage.PixelWidth;
				ImageAbout.Height = rimage.PixelHeight;
			}
			else
			{
				throw(new Exception("Cannot find file \"" + rname + "\"."));
			}

			do_trace.Tag("WindowAbout() - status line \"" + update_text + "\"");
			TextStatus.Text = update_text;

			do_trace.Out();
		}

		private void PushOK_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}
	}
}
