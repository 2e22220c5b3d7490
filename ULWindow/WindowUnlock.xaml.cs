namespace ULWindow
{
	using System;
	using System.Xml;
	using System.Windows;
	using System.Windows.Controls;
	using System.ComponentModel;
	using Library;

	/// <summary>
	/// Interaction logic for WindowUnlock.xaml
	/// </summary>
	public partial class WindowUnlock : Window
	{
		private float FontScale;
		private string MyPassword;
		private XmlDocument lang_document;
		private LangStrTable lang_table;

		public WindowUnlock(float font_scale, string my_password)
		{
			InitializeComponent();

			this.Closing += new CancelEventHandler(WindowUnlock_Closing);

			FontScale = font_scale;
			MyPassword = my_password;

			lang_document = new XmlDocument();
			lang_table = new LangStrTable();

			// Error messages
			lang_table["ErrHeading"] = "Error";
			lang_table["ErrPassEmpty"] = "Enter the password.";
			lang_table["ErrPassIncorrect"] = "Incorrect password.";
		}

		/// <summary>
		/// This happens when the window is about to be dismissed.
		/// </summary>
		/// <param name="sender">The sender by standard whatever.</param>
		/// <param name="e">Event arguments you can cancel.</param>
		private void WindowUnlock_Closing(object sender, CancelEventArgs e)
		{
			if (this.DialogResult == true)
			{
				string PW = TextPassword.Password.Trim();
				if (PW.Length == 0)
				{
					// default message if language table lookup fails.
					string ErrHeading = lang_table["ErrHeading"];
					string ErrPassEmpty = lang_table["ErrPassEmpty"];

					MyMessageBox.Show(this, ErrPassEmpty, ErrHeading,
					MessageBoxButton.OK, MessageBoxImage.Exclamation, FontScale,
					lang_document.DocumentElement);

					e.Cancel = true;
				}
				else if (string.Compare(PW,MyPassword,true) != 0)
				{
					// default message if language table lookup fails.
					string ErrHeading = lang_table["ErrHeading"];
					string ErrPassIncorrect = lang_table["ErrPassIncorrect"];

					MyMessageBox.Show(this, ErrPassIncorrect, ErrHeading,
					MessageBoxButton.OK, MessageBoxImage.Exclamation, FontScale,
					lang_document.DocumentElement);

					e.Cancel = true;
				}
			}
		}

		private void PushOK_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}
	}
}
