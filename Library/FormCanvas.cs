/*
 * A fixed, captionless window with three labels: a bold title, the document text and the printer
 * text. Start centres it on a parent or the primary working area and shows it; Stop only hides it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Library
{
// The window Canvas.Print shows while a document goes to the printer.
public class FormCanvas : Form
	{
	private Label LabelTitle;
	private Label LabelDocument;
	private Label LabelPrinter;

	private void InitializeComponent()
		{
		this.LabelTitle = new Label();
		this.LabelDocument = new Label();
		this.LabelPrinter = new Label();
		this.SuspendLayout();
		//
		// LabelTitle
		//
		this.LabelTitle.Font = new Font("Tahoma", 9.75f, FontStyle.Bold);
		this.LabelTitle.Location = new Point(12, 12);
		this.LabelTitle.Name = "LabelTitle";
		this.LabelTitle.Size = new Size(296, 20);
		this.LabelTitle.Text = "Printing...";
		//
		// LabelDocument
		//
		this.LabelDocument.Location = new Point(12, 40);
		this.LabelDocument.Name = "LabelDocument";
		this.LabelDocument.Size = new Size(296, 18);
		//
		// LabelPrinter
		//
		this.LabelPrinter.Location = new Point(12, 62);
		this.LabelPrinter.Name = "LabelPrinter";
		this.LabelPrinter.Size = new Size(296, 18);
		//
		// FormCanvas
		//
		this.AutoScaleMode = AutoScaleMode.None;
		this.ClientSize = new Size(320, 92);
		this.Controls.Add(this.LabelTitle);
		this.Controls.Add(this.LabelDocument);
		this.Controls.Add(this.LabelPrinter);
		this.ControlBox = false;
		this.FormBorderStyle = FormBorderStyle.FixedSingle;
		this.Name = "FormCanvas";
		this.ShowInTaskbar = false;
		this.StartPosition = FormStartPosition.Manual;
		this.Text = "Print";
		this.ResumeLayout(false);
		}

	/// <summary>
	/// Language constructor: writes the form's texts into the language element.
	/// </summary>
	public FormCanvas(XmlElement e)
		{
		InitializeComponent();
		LangManager.PushControl(e, this);
		}

	public FormCanvas(string document, string printer)
		{
		InitializeComponent();
		this.LabelDocument.Text = document;
		this.LabelPrinter.Text = printer;
		}

	// Show over the middle of parent (or of the screen)
	public void Start(Form parent)
		{
		Rectangle r = parent != null ? parent.Bounds : Screen.PrimaryScreen.WorkingArea;
		this.Location = new Point(r.X + (r.Width - Width) / 2, r.Y + (r.Height - Height) / 2);
		this.Opacity = 0.0;
		if (parent != null) this.Owner = parent;
		Show();
		// Processes pending messages so the window is created before control returns to the
		// printing code.
		Application.DoEvents();
		}

	public void Stop()
		{
		Hide();
		}
	}
}
