using System.Drawing;
using System.Windows.Forms;

namespace Library {
	/// <summary>
	/// PopupMeter: a small progress window shown over its owner while a long calculation runs.
	/// CallbackProgress fits CallbackProdCalcProgress; MeterOff closes it.
	/// </summary>
	public class PopupMeter : Form {
		private ProgressBar Meter;

		/// <summary>
		/// Shows the meter over owner (null: over the screen)
		/// </summary>
		public PopupMeter(Form owner) : this(owner, 1F) {
		}

		/// <summary>
		/// Shows the meter over owner, its size scaled by scale
		/// </summary>
		public PopupMeter(Form owner, float scale) {
			this.Meter = new ProgressBar();
			this.Meter.Location = new Point(12, 12);
			this.Meter.Size = new Size((int)(260 * scale), (int)(20 * scale));
			this.Meter.Minimum = 0;
			this.Meter.Maximum = 100;
			this.ClientSize = new Size(this.Meter.Width + 24, this.Meter.Height + 24);
			this.Controls.Add(this.Meter);
			this.ControlBox = false;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Name = "PopupMeter";
			this.ShowInTaskbar = false;
			this.Text = string.Empty;
			if (owner == null) {
				this.StartPosition = FormStartPosition.CenterScreen;
				this.Show();
			} else {
				this.StartPosition = FormStartPosition.CenterParent;
				this.Show(owner);
			}
			Application.DoEvents();
		}

		/// <summary>
		/// Shows percent (0 to 100)
		/// </summary>
		public void CallbackProgress(int percent) {
			Meter.Value = (percent < 0) ? 0 : (percent > 100) ? 100 : percent;
			Application.DoEvents();
		}

		/// <summary>
		/// Closes the meter
		/// </summary>
		public void MeterOff() {
			Close();
			Dispose();
		}
	}
}
