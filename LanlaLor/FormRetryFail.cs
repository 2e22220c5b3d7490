/*
 * Shows a fixed warning dialog whose buttons close it with DialogResult.Retry or
 * DialogResult.Abort. Enter picks Retry and Escape picks Fail, and with no control box the user
 * must pick one of them.
 */
namespace LanlaLor {
  using System.Drawing;
  using System.ComponentModel;
  using System.Windows.Forms;
  
  public class FormRetryFail: System.Windows.Forms.Form {
    
    private System.ComponentModel.IContainer components;
    
    private System.Windows.Forms.Button PushFail;
    
    private System.Windows.Forms.Button PushRetry;
    
    private System.Windows.Forms.Label LabelMessage;
    
    private System.Windows.Forms.PictureBox PictureIcon;
    
    private System.Windows.Forms.Label LabelReason;
    
    private System.Windows.Forms.Label LabelCorrect;
    
    private System.Windows.Forms.Label LabelHelpPrompt;
    
    private System.Windows.Forms.Label LabelHelpOpt1;
    
    private System.Windows.Forms.Label LabelHelpOpt2;
    
    protected override void Dispose(bool disposing) {
      if ((disposing && (components != null))) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    
    /// <summary>
    /// AutoScaleMode None means these pixel positions are not rescaled for other fonts or DPI
    /// settings.
    /// </summary>
    private void InitializeComponent() {
      this.PushFail = new System.Windows.Forms.Button();
      this.PushRetry = new System.Windows.Forms.Button();
      this.LabelMessage = new System.Windows.Forms.Label();
      this.PictureIcon = new System.Windows.Forms.PictureBox();
      this.LabelReason = new System.Windows.Forms.Label();
      this.LabelCorrect = new System.Windows.Forms.Label();
      this.LabelHelpPrompt = new System.Windows.Forms.Label();
      this.LabelHelpOpt1 = new System.Windows.Forms.Label();
      this.LabelHelpOpt2 = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.PictureIcon)).BeginInit();
      this.SuspendLayout();
      // PushFail
      this.PushFail.DialogResult = System.Windows.Forms.DialogResult.Abort;
      this.PushFail.Location = new System.Drawing.Point(176, 188);
      this.PushFail.Name = "PushFail";
      this.PushFail.Size = new System.Drawing.Size(75, 23);
      this.PushFail.TabIndex = 7;
      this.PushFail.Text = "Fail";
      this.PushFail.UseVisualStyleBackColor = true;
      // PushRetry
      this.PushRetry.DialogResult = System.Windows.Forms.DialogResult.Retry;
      this.PushRetry.Location = new System.Drawing.Point(96, 188);
      this.PushRetry.Name = "PushRetry";
      this.PushRetry.Size = new System.Drawing.Size(75, 23);
      this.PushRetry.TabIndex = 6;
      this.PushRetry.Text = "Retry";
      this.PushRetry.UseVisualStyleBackColor = true;
      // LabelMessage
      this.LabelMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.LabelMessage.Location = new System.Drawing.Point(56, 16);
      this.LabelMessage.Name = "LabelMessage";
      this.LabelMessage.Size = new System.Drawing.Size(268, 28);
      this.LabelMessage.TabIndex = 0;
      this.LabelMessage.Text = "Cannot access web services";
      // PictureIcon
      this.PictureIcon.Location = new System.Drawing.Point(12, 12);
      this.PictureIcon.Name = "PictureIcon";
      this.PictureIcon.Size = new System.Drawing.Size(32, 32);
      this.PictureIcon.TabIndex = 10;
      this.PictureIcon.TabStop = false;
      // LabelReason
      this.LabelReason.Location = new System.Drawing.Point(56, 52);
      this.LabelReason.Name = "LabelReason";
      this.LabelReason.Size = new System.Drawing.Size(244, 44);
      this.LabelReason.TabIndex = 1;
      this.LabelReason.Text = "This probably occured because the internet is not available, the service timed out" +
          ", or the server encountered an error.";
      // LabelCorrect
      this.LabelCorrect.Location = new System.Drawing.Point(56, 100);
      this.LabelCorrect.Name = "LabelCorrect";
      this.LabelCorrect.Size = new System.Drawing.Size(244, 16);
      this.LabelCorrect.TabIndex = 2;
      this.LabelCorrect.Text = "If possible, please correct the problem.";
      // LabelHelpPrompt
      this.LabelHelpPrompt.Location = new System.Drawing.Point(96, 128);
      this.LabelHelpPrompt.Name = "LabelHelpPrompt";
      this.LabelHelpPrompt.Size = new System.Drawing.Size(160, 16);
      this.LabelHelpPrompt.TabIndex = 3;
      this.LabelHelpPrompt.Text = "You can:";
      // LabelHelpOpt1
      this.LabelHelpOpt1.Location = new System.Drawing.Point(108, 148);
      this.LabelHelpOpt1.Name = "LabelHelpOpt1";
      this.LabelHelpOpt1.Size = new System.Drawing.Size(136, 16);
      this.LabelHelpOpt1.TabIndex = 4;
      this.LabelHelpOpt1.Text = "• Retry (recommended)";
      // LabelHelpOpt2
      this.LabelHelpOpt2.Location = new System.Drawing.Point(108, 164);
      this.LabelHelpOpt2.Name = "LabelHelpOpt2";
      this.LabelHelpOpt2.Size = new System.Drawing.Size(136, 16);
      this.LabelHelpOpt2.TabIndex = 5;
      this.LabelHelpOpt2.Text = "• Fail with an error";
      // FormRetryFail
      this.AcceptButton = this.PushRetry;
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.CancelButton = this.PushFail;
      this.ClientSize = new System.Drawing.Size(354, 216);
      this.ControlBox = false;
      this.Controls.Add(this.LabelHelpOpt2);
      this.Controls.Add(this.LabelHelpOpt1);
      this.Controls.Add(this.LabelHelpPrompt);
      this.Controls.Add(this.LabelCorrect);
      this.Controls.Add(this.LabelReason);
      this.Controls.Add(this.LabelMessage);
      this.Controls.Add(this.PictureIcon);
      this.Controls.Add(this.PushFail);
      this.Controls.Add(this.PushRetry);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "FormRetryFail";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Unexpected Problem";
      ((System.ComponentModel.ISupportInitialize)(this.PictureIcon)).EndInit();
      this.ResumeLayout(false);
    }
    
    public FormRetryFail() {
      this.InitializeComponent();
      // PictureIcon exists only after InitializeComponent, so the warning icon is set here.
      PictureIcon.Image = SystemIcons.Warning.ToBitmap();
    }
  }
}
