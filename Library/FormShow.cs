/*
 * Runs a modal, step-by-step slide show that reads and writes a shared DataBank packet. DoShow
 * asks TheShow for the first slide index and opens the dialog. For each slide, SlideShow builds
 * one input control per field and keeps them in Inputs in field order, and SlidePull later reads
 * them back by that same index. Next writes the inputs into DataBank, pushes the slide it leaves
 * onto History and asks the show for the next index; Back pops that stack. Window layout is
 * restored from the init file on Load and saved to it on every close.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Library {
	/// <summary>
	/// FormShow: plays a slide show (Present) over a DataBank packet. Next writes the inputs into
	/// the DataBank and moves on by the show's rules, Back returns to the slide shown before,
	/// Finish runs the slide's Leave action and closes with OK, Cancel closes with Cancel.
	/// </summary>
	public class FormShow : Form {
		#region Declarations
		private Label LabelTitle;
		private Label LabelText;
		private Panel PanelFields;
		private Button PushBack;
		private Button PushNext;
		private Button PushFinish;
		private Button PushCancel;
		/// <summary>
		/// Initialize file (its Parent is the caller's)
		/// </summary>
		public InitFile Init;
		/// <summary>
		/// Folder of the show's module
		/// </summary>
		public string RPath;
		/// <summary>
		/// The packets the show reads and writes (DataProduct, DataPerson, DataIn, ...)
		/// </summary>
		public Packet DataBank;
		/// <summary>
		/// The show
		/// </summary>
		public Present TheShow;
		private string IName;
		/// <summary>
		/// Current is the slide index handed to TheShow. History holds the indexes that Next left,
		/// and only Next pushes onto it.
		/// </summary>
		private int Current;
		private Stack History;
		/// <summary>
		/// Inputs[k] is the control for Fields[k] of the current slide; SlidePull depends on this
		/// pairing.
		/// </summary>
		private ArrayList Inputs;
		#endregion
		#region Component Designer code
		/// <summary>
		/// Constructor
		/// </summary>
		public FormShow() {
			InitializeComponent();
		}
		private void InitializeComponent() {
			this.LabelTitle = new Label();
			this.LabelText = new Label();
			this.PanelFields = new Panel();
			this.PushBack = new Button();
			this.PushNext = new Button();
			this.PushFinish = new Button();
			this.PushCancel = new Button();
			this.SuspendLayout();
			//
			// LabelTitle
			//
			this.LabelTitle.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.LabelTitle.Font = new Font(this.Font.FontFamily, 13F, FontStyle.Bold);
			this.LabelTitle.ForeColor = Color.FromArgb(0, 52, 120);
			this.LabelTitle.Location = new Point(16, 12);
			this.LabelTitle.Name = "LabelTitle";
			this.LabelTitle.Size = new Size(568, 28);
			//
			// LabelText
			//
			this.LabelText.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.LabelText.Location = new Point(16, 48);
			this.LabelText.Name = "LabelText";
			this.LabelText.Size = new Size(568, 150);
			//
			// PanelFields
			//
			this.PanelFields.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.PanelFields.AutoScroll = true;
			this.PanelFields.Location = new Point(16, 204);
			this.PanelFields.Name = "PanelFields";
			this.PanelFields.Size = new Size(568, 226);
			//
			// PushBack
			//
			this.PushBack.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.PushBack.Location = new Point(268, 442);
			this.PushBack.Name = "PushBack";
			this.PushBack.Size = new Size(75, 25);
			this.PushBack.Text = "< Back";
			this.PushBack.Click += new EventHandler(this.PushBack_Click);
			//
			// PushNext
			//
			this.PushNext.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.PushNext.Location = new Point(348, 442);
			this.PushNext.Name = "PushNext";
			this.PushNext.Size = new Size(75, 25);
			this.PushNext.Text = "Next >";
			this.PushNext.Click += new EventHandler(this.PushNext_Click);
			//
			// PushFinish
			//
			this.PushFinish.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.PushFinish.Location = new Point(428, 442);
			this.PushFinish.Name = "PushFinish";
			this.PushFinish.Size = new Size(75, 25);
			this.PushFinish.Text = "Finish";
			this.PushFinish.Click += new EventHandler(this.PushFinish_Click);
			//
			// PushCancel
			//
			this.PushCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.PushCancel.DialogResult = DialogResult.Cancel;
			this.PushCancel.Location = new Point(508, 442);
			this.PushCancel.Name = "PushCancel";
			this.PushCancel.Size = new Size(75, 25);
			this.PushCancel.Text = "Cancel";
			//
			// FormShow
			//
			this.AcceptButton = this.PushNext;
			this.CancelButton = this.PushCancel;
			this.ClientSize = new Size(600, 480);
			this.Controls.Add(this.LabelTitle);
			this.Controls.Add(this.LabelText);
			this.Controls.Add(this.PanelFields);
			this.Controls.Add(this.PushBack);
			this.Controls.Add(this.PushNext);
			this.Controls.Add(this.PushFinish);
			this.Controls.Add(this.PushCancel);
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.MinimumSize = new Size(616, 520);
			this.Name = "FormShow";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Presentation";
			this.Load += new EventHandler(this.FormShow_Load);
			this.FormClosing += new FormClosingEventHandler(this.FormShow_FormClosing);
			this.ResumeLayout(false);
			IName = "LibFormShow.Init";
			Init = new InitFile();
			RPath = string.Empty;
			DataBank = new Packet();
			TheShow = new Present();
			Current = 0;
			History = new Stack();
			Inputs = new ArrayList();
		}
		#endregion
		#region Methods
		/// <summary>
		/// Plays the show; OK when it ends by Finish
		/// </summary>
		public DialogResult DoShow() {
			TheShow.RPath = RPath;
			if (TheShow.Title.Length > 0) this.Text = TheShow.Title;
			try {
				// If Start throws, the message is shown and Cancel is returned without opening the
				// dialog, so Load never runs.
				Current = TheShow.Start(DataBank);
			} catch (Exception x) {
				MessageBox.Show(x.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return DialogResult.Cancel;
			}
			return ShowDialog();
		}

		// Builds the slide's text and inputs from the DataBank.
		private void SlideShow() {
			PresentSlide s = TheShow.Slide(Current);
			LabelTitle.Text = Present.Fill(DataBank, s.Title);
			LabelText.Text = Present.Fill(DataBank, s.Text);
			// The text height is measured with word wrap at the label's width, plus 8. The fields
			// panel then fills the space down to 12 above the buttons. Text measuring 40 gives a
			// height of 48 and a bottom of 96, so the panel top is 104 and its height at design
			// size is 442-12-104 = 326.
			LabelText.Height = TextRenderer.MeasureText(LabelText.Text, LabelText.Font, new Size(LabelText.Width, 0), TextFormatFlags.WordBreak).Height + 8;
			PanelFields.Top = LabelText.Bottom + 8;
			PanelFields.Height = PushBack.Top - 12 - PanelFields.Top;
			PanelFields.Controls.Clear();
			// Inputs is emptied with the panel so its indexes restart at the first field.
			Inputs.Clear();
			int y = 0;
			foreach (PresentField f in s.Fields) {
				Control c;
				switch (f.Kind) {
					case "Choice":
						y = LabelAdd(f.Label, y);
						Panel group = new Panel();
						group.Location = new Point(16, y);
						group.Size = new Size(460, 22 * f.Items.Length);
						// A key with no value gives -1, so no radio button starts checked. The
						// buttons share one group panel, so only one of them can be checked.
						int pick = DataBank.TestValue(f.Key) ? DataBank.GetInt32(f.Key) : -1;
						for (int k = 0; k < f.Items.Length; k++) {
							RadioButton r = new RadioButton();
							r.Text = Present.Fill(DataBank, f.Items[k]);
							r.Location = new Point(0, 22 * k);
							r.Size = new Size(440, 20);
							r.Checked = (k == pick);
							group.Controls.Add(r);
						}
						c = group;
						break;
					case "Check":
						CheckBox b = new CheckBox();
						b.Text = f.Label;
						b.Location = new Point(0, y);
						b.Size = new Size(400, 22);
						b.Checked = DataBank.GetBoolean(f.Key);
						c = b;
						break;
					// For a text field the caption label goes only into the panel and not into
					// Inputs, so each field still adds exactly one entry to Inputs.
					default:
						Label a = new Label();
						a.Text = Present.Fill(DataBank, f.Label);
						a.Location = new Point(0, y + 3);
						a.Size = new Size(270, 18);
						PanelFields.Controls.Add(a);
						TextBox t = new TextBox();
						t.Location = new Point(280, y);
						t.Size = new Size(160, 20);
						t.Text = DataBank.GetString(f.Key);
						c = t;
						break;
				}
				PanelFields.Controls.Add(c);
				Inputs.Add(c);
				// Each control pushes the next one down by its own height plus 6; a Choice with
				// three items is 66 high, so y grows by 72.
				y += c.Height + 6;
			}
			PushBack.Enabled = History.Count > 0;
			PushNext.Enabled = TheShow.HasNext(Current);
			PushFinish.Enabled = TheShow.CanFinish(Current);
			// When there is no next slide, Enter triggers Finish instead of Next.
			AcceptButton = PushNext.Enabled ? PushNext : PushFinish;
		}

		private int LabelAdd(string text, int y) {
			if (text.Length == 0) return y;
			Label a = new Label();
			a.Text = Present.Fill(DataBank, text);
			a.Location = new Point(0, y);
			a.Size = new Size(400, 18);
			PanelFields.Controls.Add(a);
			return y + 20;
		}

		// Writes the inputs into the DataBank (a Choice with nothing picked keeps its value).
		private void SlidePull() {
			PresentSlide s = TheShow.Slide(Current);
			for (int k = 0; k < s.Fields.Count; k++) {
				PresentField f = (PresentField)s.Fields[k];
				Control c = (Control)Inputs[k];
				if (c is CheckBox) {
					DataBank[f.Key] = ((CheckBox)c).Checked;
				} else if (c is TextBox) {
					DataBank[f.Key] = c.Text.Trim();
				} else {
					// Radio button n was added for item n, so the index of the checked one is
					// stored. If none is checked, nothing is written and the DataBank keeps its
					// earlier value.
					for (int n = 0; n < c.Controls.Count; n++) {
						if (((RadioButton)c.Controls[n]).Checked) DataBank[f.Key] = n;
					}
				}
			}
		}
		#endregion
		#region Event Handler
		private void FormShow_Load(object sender, EventArgs e) {
			Init.FileLoad(IName);
			Init.FormLoad(this);
			SlideShow();
		}
		private void FormShow_FormClosing(object sender, FormClosingEventArgs e) {
			Init.FormSave(this);
			Init.FileSave(IName);
		}
		private void PushBack_Click(object sender, EventArgs e) {
			// Back does not pull the inputs, so anything typed on the slide being left is dropped.
			Current = (int)History.Pop();
			SlideShow();
		}
		private void PushNext_Click(object sender, EventArgs e) {
			// Inputs are pulled first so Forward sees them. History is pushed only when Forward
			// succeeds; on an exception the same slide is rebuilt from the DataBank, which already
			// holds the pulled values.
			SlidePull();
			try {
				int n = TheShow.Forward(DataBank, Current);
				History.Push(Current);
				Current = n;
			} catch (Exception x) {
				MessageBox.Show(this, x.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			SlideShow();
		}
		private void PushFinish_Click(object sender, EventArgs e) {
			SlidePull();
			try {
				TheShow.Finish(DataBank, Current);
			} catch (Exception x) {
				MessageBox.Show(this, x.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				// When Finish throws, the dialog stays open on the current slide.
				return;
			}
			// Setting DialogResult closes the modal dialog, and FormShow_FormClosing then saves
			// the layout.
			DialogResult = DialogResult.OK;
		}
		#endregion
	}
}
