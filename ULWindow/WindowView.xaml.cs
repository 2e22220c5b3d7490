namespace ULWindow
{
	using System;
	using System.Collections;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.ComponentModel;
	using Library;

	/// <summary>
	/// A callback to SelectDB.
	/// </summary>
	/// <param name="drop">The combobox whose items need values.</param>
	/// <param name="p">A product profile providing data.</param>
	/// <param name="the_age">The client age for which we consider qualification.</param>
	public delegate void CallbackDropFillClass(ComboBox drop,ProdProfile p,int the_age);

	/// <summary>
	/// A callback to SelectDB.
	/// </summary>
	/// <param name="drop">The combobox whose items need values.</param>
	/// <param name="p">A product profile providing data.</param>
	public delegate void CallbackDropFillTable(ComboBox drop,ProdProfile p);

	/// <summary>
	/// Provides a callback to SelectDB.
	/// </summary>
	public delegate void CallbackRadioNameTagSet(ArrayList control,string n);

	/// <summary>
	/// An override to resolve problems found.
	/// </summary>
	public delegate string CallbackRadioNameTagGet(ArrayList control);

	/// <summary>
	/// An override to resolve problems found.
	/// </summary>
	public delegate bool CallbackIsItemInList(string[] list,string item);

	/// <summary>
	/// An override to grab the right ComboBox item by ItemData lookup.
	/// </summary>
	public delegate void CallbackDropFind(ComboBox drop,object data);

	/// <summary>
	/// An override to resolve problems found.
	/// </summary>
	/// <param name="p">A product profile providing data.</param>
	/// <param name="the_class">The class whose range is wanted.</param>
	public delegate MyRange CallbackGetRangeDB(ProdProfile p,int the_class);

	/// <summary>
	/// This controls the loop actions related to changing a whole column.
	/// </summary>
	public enum LoopMode
	{
		/// <summary>
		/// No column loop editing is offered.
		/// </summary>
		None,

		/// <summary>
		/// Show the Columns and Years loop option boxes for Coverage
		/// features.
		/// </summary>
		Coverage,

		/// <summary>
		/// Show the Years box for the Outlay features.
		/// </summary>
		Outlay
	}

	/// <summary>
	/// Interaction logic for WindowView.xaml
	/// </summary>
	public partial class WindowView : Window
	{
		public string IName;
		public InitFile Init;
		private float FontScale;
		public CallbackDropFind DropFind;

		/// <summary>
		/// Constructor for this window.
		/// </summary>
		public WindowView(LoopMode loop_mode, float font_scale,string caption)
		{
			InitializeComponent();

			bool SHOW_COVERAGE = false;
			bool SHOW_OUTLAY = false;

			switch (loop_mode)
			{
			default:
			case LoopMode.None:
				break;
			case LoopMode.Coverage:
				SHOW_COVERAGE = true;
				break;
			case LoopMode.Outlay:
				SHOW_OUTLAY = true;
				break;
			};

			GroupLoopCoverage.Visibility = (SHOW_COVERAGE)
			? Visibility.Visible : Visibility.Collapsed;

			GroupLoopOutlay.Visibility = (SHOW_OUTLAY)
			? Visibility.Visible : Visibility.Collapsed;

			TitleView.Content = caption;

			this.Loaded += new RoutedEventHandler(WindowView_Loaded);
			this.Closing += new CancelEventHandler(WindowView_Closing);

			IName = "WindowView.Init";
			Init = new InitFile();

			FontScale = font_scale;
			Editor.FontScale = FontScale * 1.5f;
		}

		/// <summary>
		/// This is a public function to invoke the Editor control's Reset() method.
		/// </summary>
		/// <param name="age_start">
		/// The initial user age to use as the starting range for the view.
		/// </param>
		/// <param name="age_stop">
		/// The final user age to use as the stopping range for the view.
		/// </param>
		public void Reset(int age_start,int age_stop)
		{
			Editor.Reset(age_start,age_stop);
		}

		/// <summary>
		/// Add a column of data to the editor. A column added with ths method will
		/// not have key choices defined. Subsequent calls to Add() will fail to
		/// validate keys files if this Add() method appears in any mix.
		/// </summary>
		/// <param name="heading">Text header for the column.</param>
		/// <param name="format">The data format, 0 for Text, 1 for Money, 2 for Percent.</param>
		/// <param name="digits">
		/// The precision number.
		/// Use 2 for Dollar, and Int for Percent, or you can use other values for the 
		/// Dollar amount field if you wish. No rounding occurs, however.
		/// </param>
		/// <param name="min">Minimum column value to use as validation against typos.</param>
		/// <param name="max">Maximum column value to use as validation against typos.</param>
		public void Add(string heading,int format,int digits,decimal min,decimal max)
		{
			Editor.Add(heading,format,digits,min,max);
		}

		/// <summary>
		/// Use this when you will add keys, and want to specify a format for the data
		/// in this column.
		/// </summary>
		/// <param name="heading">Text header for the column.</param>
		/// <param name="format">The data format.</param>
		/// <param name="digits">The precision number.</param>
		/// <param name="min">Minimum column value.</param>
		/// <param name="max">Maximum column value.</param>
		/// <param name="keys">An ArrayList of key items.</param>
		public void Add(string heading,int format,int digits,decimal min,decimal max,
		ArrayList keys)
		{
			Editor.Add(heading,format,digits,min,max,keys);
		}

		/// <summary>
		/// A collateral function to the one above except that it accepts an array
		/// of headings and min and max values for validation of any data that will
		/// be placed into the box.
		/// </summary>
		/// <param name="heading">Array of 2 headings.</param>
		/// <param name="min">Minimum column value.</param>
		/// <param name="max">Maximum column value.</param>
		public void Add(string[] heading,int format,int digits,decimal min,decimal max)
		{
		Editor.Add(heading,format,digits,min,max);
		}

		/// <summary>
		/// A collateral function to the one above except that it accepts an
		/// ArrayList of keys for the column, so we get value validation for the
		/// data we find in the leftmost column of a keys file.
		/// </summary>
		/// <param name="heading">Array of 2 headings.</param>
		/// <param name="min">Minimum column value.</param>
		/// <param name="max">Maximum column value.</param>
		/// <param name="keys">An ArrayList of up to KeyLimitEditOutlay key items.</param>
		public void Add(string[] heading,int format,int digits,decimal min,decimal max,
		ArrayList keys)
		{
			Editor.Add(heading,format,digits,min,max,keys);
		}

		/// <summary>
		/// An indexer is provided to define set and get methods into the grid of data
		/// cells we manage. Unlike the row,col format you see in spreadsheets, I require
		/// the data be accessed in the same Age,Item form that we use to view things in
		/// the actual grid. I take care of converting that to grid locations.
		/// </summary>
		/// <param name="x">The horizontal (Age) co-ordinate.</param>
		/// <param name="y">The vertical (Item) co-ordinate.</param>
		public decimal this[int x,int y]
		{
			get
			{
				return(Editor.Get(x,y));
			}
			set
			{
				Editor.Set(x,y,value);
			}
		}

		/// <summary>
		/// This happens when this window loads. The visible loop boxes are filled
		/// from the first run of matching values in the editor.
		/// </summary>
		/// <param name="sender">The normal sender argument. This is our window.</param>
		/// <param name="e">The window's context information.</param>
		private void WindowView_Loaded(object sender,RoutedEventArgs e)
		{
			int LowA = Editor.YMin;
			int HighA = Editor.YMax;

			// Turn on the box corresponding to the column type if the column type is
			// compatible with this modal window.
			// In the slight chance that the column type is not one of these two known type,
			// it will remain with its default hidden state.
			if (this.GroupLoopCoverage.Visibility == Visibility.Visible)
			{
				// Column 1 choice selection
				ArrayList KeysInOrder = Editor.GetColumnKeys(1);
				foreach(string KeyAndDollar in KeysInOrder)
				{
					int TabStop = KeyAndDollar.IndexOf('\t');
					string s_Key = KeyAndDollar.Substring(0,TabStop);
					decimal d_Value = MyConvert.ToDecimal(KeyAndDollar.Substring(TabStop + 1));
					DropCoverageOption.Items.Add(new ProfileItem(s_Key,d_Value));
				}

				// Column 0 amount selection
				decimal KeyAmount = Editor.Get(0,LowA);
				decimal KeyClass = Editor.Get(1,LowA);
				int i;
				for (i=LowA;i<=HighA;i++)
				{
					if (KeyAmount != Editor.Get(0,i) || KeyClass != Editor.Get(1,i))
					{
						break;
					}
				}
				i--;

				this.TextCoverageAmount.Text = TextForm.SetDollar(KeyAmount,2);
				this.DropFind(this.DropCoverageOption,KeyClass);
				this.TextCoverageAgeFrom.Text = TextForm.SetInteger(LowA);
				this.TextCoverageAgeTo.Text = TextForm.SetInteger(i);
			}

			if (this.GroupLoopOutlay.Visibility == Visibility.Visible)
			{
				decimal KeyAmount = Editor.Get(0,LowA);
				int i;
				for (i=LowA;i<=HighA;i++)
				{
					if (KeyAmount != Editor.Get(0,i))
					{
						break;
					}
				}
				i--;

				this.TextOutlayAmount.Text = TextForm.SetDollar(KeyAmount,2);
				this.TextOutlayAgeFrom.Text = TextForm.SetInteger(LowA);
				this.TextOutlayAgeTo.Text = TextForm.SetInteger(i);
			}
		}

		/// <summary>
		/// This happens when the window is about to be dismissed.
		/// </summary>
		/// <param name="sender">The sender by standard whatever.</param>
		/// <param name="e">Event arguments you can cancel.</param>
		private void WindowView_Closing(object sender, CancelEventArgs e)
		{
			// Close the window
			if(!e.Cancel)
			{
				// Save the setup tokens
				Init.WindowSave(this);

				// Save the file on disk
				Init.FileSave(IName);
			}
		}

		/// <summary>
		/// Assure a well-formed decimal value but accept any.
		/// </summary>
		private void TextCoverageAmount_LostFocus(
		object sender,RoutedEventArgs e)
		{
			decimal Amt = Editor.ValidateData( 0,
			TextForm.GetDecimal(TextCoverageAmount.Text) );

			TextCoverageAmount.Text = TextForm.SetDollar(Amt,2);
		}

		/// <summary>
		/// Use only to affirm the value of this field with respect to
		/// the corresponding integer in the other field.
		/// </summary>
		private void TextCoverageAgeFrom_LostFocus(
		object sender,RoutedEventArgs e)
		{
			int Age = Editor.ValidateAge(
			TextForm.GetInt32(TextCoverageAgeFrom.Text) );

			TextCoverageAgeFrom.Text =
			TextForm.SetInteger(Age);

			int Stop = TextForm.GetInt32(TextCoverageAgeTo.Text);
			if (Stop < Age)
			{
			Stop = Age;
			TextCoverageAgeTo.Text =
			TextForm.SetInteger(Stop);
			}
		}

		/// <summary>
		/// Use only to affirm the value of this field with respect to
		/// the corresponding integer in the other field.
		/// </summary>
		private void TextCoverageAgeTo_LostFocus(
		object sender,RoutedEventArgs e)
		{
			int Age = Editor.ValidateAge(
			TextForm.GetInt32(TextCoverageAgeTo.Text) );

			TextCoverageAgeTo.Text =
			TextForm.SetInteger(Age);

			int Start = TextForm.GetInt32(TextCoverageAgeFrom.Text);
			if (Start > Age)
			{
			Start = Age;
			TextCoverageAgeFrom.Text =
			TextForm.SetInteger(Start);
			}
		}

		/// <summary>
		/// Use this to update the edit widget.
		/// </summary>
		/// <param name="sender">The usual suspects...</param>
		/// <param name="e">winblows...</param>
		private void PushCoverageSet_Click(
		object sender, RoutedEventArgs e)
		{
			// Get Amount
			decimal amt = TextForm.GetDecimal(
			TextCoverageAmount.Text);

			// Get Option
			decimal mtd = (decimal)
			((ProfileItem)DropCoverageOption.SelectedItem).ItemData;

			// Get Age span
			int i1 = TextForm.GetInt32(
			TextCoverageAgeFrom.Text);
			int i2 = TextForm.GetInt32(
			TextCoverageAgeTo.Text);
			Editor.Put(0,i1,i2,amt);
			Editor.Put(1,i1,i2,mtd);

			// Tell our user it's time for something else.
			TextCoverageAmount.Focus();
		}

		/// <summary>
		/// Assure a well-formed decimal value but accept any.
		/// </summary>
		private void TextOutlayAmount_LostFocus(
		object sender,RoutedEventArgs e)
		{
			decimal Amt = Editor.ValidateData(0,
			TextForm.GetDecimal(TextOutlayAmount.Text)
			);

			TextOutlayAmount.Text = TextForm.SetDollar(Amt,2);
		}

		/// <summary>
		/// Use only to affirm the value of this field with respect to
		/// the corresponding integer in the other field.
		/// </summary>
		private void TextOutlayAgeFrom_LostFocus(
		object sender,RoutedEventArgs e)
		{
			int Age = Editor.ValidateAge(
			TextForm.GetInt32(TextOutlayAgeFrom.Text) );

			TextOutlayAgeFrom.Text =
			TextForm.SetInteger(Age);

			int Stop = TextForm.GetInt32(TextOutlayAgeTo.Text);
			if (Stop < Age)
			{
			Stop = Age;
			TextOutlayAgeTo.Text =
			TextForm.SetInteger(Stop);
			}
		}

		/// <summary>
		/// Use only to affirm the value of this field with respect to
		/// the corresponding integer in the other field.
		/// </summary>
		private void TextOutlayAgeTo_LostFocus(
		object sender,RoutedEventArgs e)
		{
			int Age = Editor.ValidateAge(
			TextForm.GetInt32(
			TextOutlayAgeTo.Text) );

			TextOutlayAgeTo.Text =
			TextForm.SetInteger(Age);

			int Start = TextForm.GetInt32(
			TextOutlayAgeFrom.Text);

			if (Start > Age)
			{
			Start = Age;
			TextOutlayAgeFrom.Text =
			TextForm.SetInteger(Start);
			}
		}

		/// <summary>
		/// Use this to update the edit widget.
		/// </summary>
		/// <param name="sender">The usual suspects...</param>
		/// <param name="e">winblows...</param>
		private void PushOutlaySet_Click(
		object sender, RoutedEventArgs e)
		{
			// Get Amount
			decimal amt = TextForm.GetDecimal(
			TextOutlayAmount.Text);

			// Get Age span
			int i1 = TextForm.GetInt32(
			TextOutlayAgeFrom.Text);
			int i2 = TextForm.GetInt32(
			TextOutlayAgeTo.Text);
			Editor.Put(0,i1,i2,amt);

			// Tell our user it's time for something else.
			TextOutlayAmount.Focus();
		}

		/// <summary>
		/// This accepts the window and closes it.
		/// </summary>
		/// <param name="sender">The button. Ignored, whatever.</param>
		/// <param name="e">The event. Ignore, whatever.</param>
		private void PushOK_Click(object sender, RoutedEventArgs e)
		{
		this.DialogResult = true;
		}
	}
}
