namespace ULWindow
{
	using System;
	using System.IO;
	using System.Windows;
	using System.Windows.Media.Imaging;
	using System.Windows.Controls;
	using System.Windows.Threading;
	using Library;

	/// <summary>
	/// Interaction logic for WindowSplash.xaml
	/// </summary>
	public partial class WindowSplash : Window
	{
		/// <summary>
		/// This public field is provided so that the client can wait by
		/// polling for a status change.
		/// </summary>
		public DispatcherTimer TheTimer;

		/// <summary>
		/// Constructor for the splash screen.
		/// </summary>
		/// <param name="rname">The resource filename.</param>
		/// <param name="company_code">
		/// A code that selects which variant of the artwork to show.
		/// </param>
		public WindowSplash(string rname,string company_code)
		{
			InitializeComponent();
			this.Loaded += new RoutedEventHandler(WindowSplash_Loaded);

			if (File.Exists(rname))
			{
				ResLoad rres = new ResLoad();
	
				string res_name = "Splash";
				if (company_code.Length > 0)
				{
				res_name += "_" + company_code;
				}

				BitmapImage rimage = rres.LoadWindowsImage(rname + "|" + res_name + ".bmp");
				ImageSplash.Source = rimage;
				ImageSplash.Width = rimage.PixelWidth;
				ImageSplash.Height = rimage.PixelHeight;
			}
			else
			{
				throw(new Exception("Cannot find file \"" + rname + "\"."));
			}

			// Two seconds, or whatever you'd like to set on the timer.
			TheTimer = new DispatcherTimer();
			TheTimer.Tick += new EventHandler(TheTimer_Tick);
			TheTimer.Interval = new TimeSpan(0,0,2);
		}

		/// <summary>
		/// This happens when this window has been loaded and instanced.
		/// </summary>
		/// <param name="sender">The sender object.</param>
		/// <param name="e">The window context information.</param>
		private void WindowSplash_Loaded(object sender, RoutedEventArgs e)
		{
			TheTimer.Start();
		}

		/// <summary>
		/// This happens when TheTimer hits its alarm condition.
		/// This splash screen just waits to time out.
		/// </summary>
		private void TheTimer_Tick(object sender, EventArgs e)
		{
			TheTimer.Stop();
		}
	}
}
