/*
 * The per-age value editor (a WinForms control): a grid with one row per age from the Reset range
 * and, after the age column, one column per Add. A column holds decimals shown as plain numbers
 * (format 0), money (1) or percents (2, the value itself is the percent) with the given digits,
 * and takes only values in its min..max (typed values outside are pulled to the nearer limit). A
 * column added with keys ("label\tvalue" strings) offers their labels in a drop-down and holds the
 * value of the label chosen. Cells are read and written by column and age: Get, Set, and Put for a
 * span of ages. LangTable holds the control's own texts (the age heading) for the language
 * document LangManager writes and reads.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Library
{
	public class CtrlEditOutlay : UserControl
	{
		private LangStrTable lang_table;
		private DataGridView grid;
		private ArrayList columns;				// one OutlayColumn per Add
		private int age_start;
		private int age_stop;
		private float font_scale;

		/// <summary>
		/// What Add gave for one column.
		/// </summary>
		private class OutlayColumn
		{
			public int Format;
			public int Digits;
			public decimal Min;
			public decimal Max;
			public ArrayList Keys;				// "label\tvalue", or null
		}

		/// <summary>
		/// A value cell: typed text goes through Parse where the grid turns it into the value.
		/// </summary>
		private class OutlayCell : DataGridViewTextBoxCell
		{
			public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
			{
				// Text left as it is shown keeps the value (Mono commits a cell left unchanged too).
				if (Equals(formattedValue, FormattedValue)) return Value;
				return ((CtrlEditOutlay)DataGridView.Parent).Parse(ColumnIndex - 1, RowIndex, formattedValue as string);
			}
		}

		public CtrlEditOutlay()
		{
			this.lang_table = new LangStrTable("<StringTable><HeadAge Text=\"Age\" /></StringTable>");
			this.columns = new ArrayList();
			this.font_scale = 1.0f;

			grid = new DataGridView();
			grid.Name = "GridOutlay";
			grid.Dock = DockStyle.Fill;
			grid.AllowUserToAddRows = false;
			grid.AllowUserToDeleteRows = false;
			grid.AllowUserToResizeRows = false;
			grid.RowHeadersVisible = false;
			grid.SelectionMode = DataGridViewSelectionMode.CellSelect;
			grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			grid.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.True;
			grid.CellFormatting += new DataGridViewCellFormattingEventHandler(Grid_CellFormatting);
			grid.DataError += new DataGridViewDataErrorEventHandler(Grid_DataError);
			this.Controls.Add(grid);
			this.Size = new Size(320, 240);

			Reset(0, -1);
		}

		public LangStrTable LangTable
		{
			get {
				return this.lang_table;
			}
		}

		/// <summary>
		/// Grows the grid's font from the control's own.
		/// </summary>
		public float FontScale
		{
			get {
				return this.font_scale;
			}
			set {
				this.font_scale = value;
				grid.Font = new Font(this.Font.FontFamily, this.Font.Size * value, this.Font.Style);
			}
		}

		/// <summary>
		/// The first and the last age (both shown).
		/// </summary>
		public int YMin
		{
			get {
				return this.age_start;
			}
		}

		public int YMax
		{
			get {
				return this.age_stop;
			}
		}

		/// <summary>
		/// Starts over with one row per age from age_start to age_stop and no value columns.
		/// </summary>
		public void Reset(int age_start, int age_stop)
		{
			this.age_start = age_start;
			this.age_stop = age_stop;
			this.columns.Clear();
			grid.Rows.Clear();
			grid.Columns.Clear();
			grid.ColumnHeadersHeight = grid.Font.Height + 8;

			DataGridViewTextBoxColumn c = new DataGridViewTextBoxColumn();
			c.Name = "Age";
			c.HeaderText = lang_table["HeadAge"];
			c.ReadOnly = true;
			c.SortMode = DataGridViewColumnSortMode.NotSortable;
			c.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
			c.DefaultCellStyle.BackColor = SystemColors.Control;
			c.FillWeight = 40;
			grid.Columns.Add(c);
			for (int age = age_start; age <= age_stop; age++) {
				grid.Rows.Add(new object[] { age });
			}
		}

		public void Add(string heading, int format, int digits, decimal min, decimal max)
		{
			Add(new string[] { heading }, format, digits, min, max, null);
		}

		public void Add(string heading, int format, int digits, decimal min, decimal max, ArrayList keys)
		{
			Add(new string[] { heading }, format, digits, min, max, keys);
		}

		public void Add(string[] heading, int format, int digits, decimal min, decimal max)
		{
			Add(heading, format, digits, min, max, null);
		}

		/// <summary>
		/// Adds a value column; the lines of heading stand one under the other. Every age starts at
		/// the value nearest to zero that the column takes.
		/// </summary>
		public void Add(string[] heading, int format, int digits, decimal min, decimal max, ArrayList keys)
		{
			OutlayColumn oc = new OutlayColumn();
			oc.Format = format;
			oc.Digits = digits;
			oc.Min = min;
			oc.Max = max;
			oc.Keys = keys;

			DataGridViewColumn c;
			if (keys != null) {
				DataGridViewComboBoxColumn cb = new DataGridViewComboBoxColumn();
				foreach (string k in keys) {
					cb.Items.Add(KeyLabel(k));
				}
				cb.DisplayStyle = DataGridViewComboBoxDisplayStyle.DropDownButton;
				c = cb;
			} else {
				c = new DataGridViewTextBoxColumn();
				c.CellTemplate = new OutlayCell();
				c.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
			}
			c.Name = "Value" + columns.Count.ToString();
			c.HeaderText = String.Join("\n", heading);
			c.SortMode = DataGridViewColumnSortMode.NotSortable;
			columns.Add(oc);
			grid.Columns.Add(c);
			// The headings stand one line under the other; the header row is as high as the most.
			grid.ColumnHeadersHeight = Math.Max(grid.ColumnHeadersHeight, heading.Length * grid.Font.Height + 8);
			for (int age = age_start; age <= age_stop; age++) {
				Set(columns.Count - 1, age, 0);
			}
		}

		/// <summary>
		/// The value of column x at age y.
		/// </summary>
		public decimal Get(int x, int y)
		{
			OutlayColumn oc = (OutlayColumn)columns[x];
			object v = Cell(x, y).Value;
			if (oc.Keys != null) {
				foreach (string k in oc.Keys) {
					if (KeyLabel(k) == (string)v) {
						return KeyValue(k);
					}
				}
				return 0;
			}
			return (v is decimal) ? (decimal)v : 0;
		}

		/// <summary>
		/// Sets column x at age y, within the column's limits. In a column with keys the value
		/// shows the label of the key that holds it (or none).
		/// </summary>
		public void Set(int x, int y, decimal value)
		{
			OutlayColumn oc = (OutlayColumn)columns[x];
			value = ValidateData(x, value);
			if (oc.Keys != null) {
				object label = null;
				foreach (string k in oc.Keys) {
					if (KeyValue(k) == value) {
						label = KeyLabel(k);
						break;
					}
				}
				Cell(x, y).Value = label;
			} else {
				Cell(x, y).Value = value;
			}
		}

		/// <summary>
		/// Sets column x at every age from y_from to y_to (both taken into the age range).
		/// </summary>
		public void Put(int x, int y_from, int y_to, decimal value)
		{
			y_from = ValidateAge(y_from);
			y_to = ValidateAge(y_to);
			for (int y = y_from; y <= y_to; y++) {
				Set(x, y, value);
			}
		}

		/// <summary>
		/// The keys column x was added with (an empty list when none).
		/// </summary>
		public ArrayList GetColumnKeys(int x)
		{
			OutlayColumn oc = (OutlayColumn)columns[x];
			return (oc.Keys != null) ? oc.Keys : new ArrayList();
		}

		/// <summary>
		/// The value pulled into column x's min..max.
		/// </summary>
		public decimal ValidateData(int x, decimal value)
		{
			OutlayColumn oc = (OutlayColumn)columns[x];
			if (value < oc.Min) value = oc.Min;
			if (value > oc.Max) value = oc.Max;
			return value;
		}

		/// <summary>
		/// The age pulled into YMin..YMax.
		/// </summary>
		public int ValidateAge(int age)
		{
			if (age < age_start) age = age_start;
			if (age > age_stop) age = age_stop;
			return age;
		}

		private DataGridViewCell Cell(int x, int y)
		{
			if (y < age_start || y > age_stop) {
				throw new ArgumentOutOfRangeException("y", "Library.CtrlEditOutlay - Age " + y.ToString() + " is outside " + age_start.ToString() + ".." + age_stop.ToString());
			}
			return grid.Rows[y - age_start].Cells[x + 1];
		}

		private static string KeyLabel(string key)
		{
			int tab = key.IndexOf('\t');
			return (tab < 0) ? key : key.Substring(0, tab);
		}

		private static decimal KeyValue(string key)
		{
			int tab = key.IndexOf('\t');
			return (tab < 0) ? 0 : MyConvert.ToDecimal(key.Substring(tab + 1));
		}

		private void Grid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			if (e.ColumnIndex < 1 || !(e.Value is decimal)) return;
			OutlayColumn oc = (OutlayColumn)columns[e.ColumnIndex - 1];
			decimal v = (decimal)e.Value;
			switch (oc.Format) {
				case 1: e.Value = v.ToString("C" + oc.Digits.ToString()); break;
				case 2: e.Value = v.ToString("N" + oc.Digits.ToString()) + "%"; break;
				default: e.Value = v.ToString("N" + oc.Digits.ToString()); break;
			}
			e.FormattingApplied = true;
		}

		/// <summary>
		/// Typed text becomes a value of the column: currency signs, group separators and a percent
		/// sign are allowed; text that is no number keeps the old value.
		/// </summary>
		private decimal Parse(int x, int row, string text)
		{
			string t = (text ?? string.Empty).Replace("%", "").Trim();
			decimal v;
			if (!Decimal.TryParse(t, NumberStyles.Any, CultureInfo.CurrentCulture, out v)) {
				v = Get(x, age_start + row);
			}
			return ValidateData(x, v);
		}

		private void Grid_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			e.ThrowException = false;
		}
	}
}
