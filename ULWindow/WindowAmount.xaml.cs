namespace ULWindow
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.ComponentModel;
	using Library;

	/// <summary>
	/// Interaction logic for WindowAmount.xaml
	/// </summary>
	public partial class WindowAmount : Window
	{
		public string IName;
		public InitFile Init;
		private float FontScale;

		public WindowAmount(float font_scale,string the_error)
		{
			InitializeComponent();
			this.BlockError.Text = the_error;

			this.Loaded += new RoutedEventHandler(WindowAIR_Loaded);
			this.Closing += new CancelEventHandler(WindowAIR_Closing);

			IName = "WindowAmount.Init";
			Init = new InitFile();
			FontScale = font_scale;

			// selected action default
			Action = 0;
		}

		/// <summary>
		/// Provide control over which Action radio button gets checked.
		/// </summary>
		public int Action
		{
			get
			{
				int RadioIndex = -1;
				// Auto Increase
				if (RadioAutoIncrease.IsChecked == true)
				{
				RadioIndex = 0;
				}
				if (RadioAutoDecrease.IsChecked == true)
				{
				RadioIndex = 1;
				}
				// Manual
				if (RadioManual.IsChecked == true)
				{
				RadioIndex = 2;
				}
				return(RadioIndex);
			}
			set
			{
				switch (value)
				{
				default:
				case 0:
					this.RadioAutoIncrease.IsChecked = true;
					break;
				case 1:
					this.RadioAutoDecrease.IsChecked = true;
					break;
				case 2:
					this.RadioManual.IsChecked = true;
					break;
				}
			}
		}

		/// <summary>
		/// This task occurs after the window has been loaded into its display
		/// structure, and is the right place to restore settings.
		/// </summary>
		private void WindowAIR_Loaded(object sender,RoutedEventArgs e)
		{
			if(Init.Exists("Action"))
			{
				Action = Init.GetInt32("Action");
			}
		}

		/// <summary>
		/// This happens when the window is about to be dismissed.
		/// </summary>
		/// <param name="sender">The sender by standard whatever.</param>
		/// <param name="e">Event arguments you can cancel.</param>
		private void WindowAIR_Closing(object sender,CancelEventArgs e)
		{
			if (this.DialogResult == true)
			{
				Init.TokenSet("Action",this.Action);
			}

			// Close the window
			if(!e.Cancel)
			{
				// Save the setup tokens
				Init.WindowSave(this);

				// Save the file on disk
				Init.FileSave(IName);
			}
		}

		private void PushOK_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}
	}
}
