/*
 * Runs a caller-supplied action on a BackgroundWorker while a small window shows a message and
 * progress. The worker starts when the form is first shown, reports text and percentage back
 * through ProgressChanged, and closes the form on completion. Closing the form, by Cancel or
 * otherwise, requests cancellation, which the action must check on the worker it receives.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Devart.SSIS.Common.Design
{
   internal class WaitForm : Form
   {
	  private Action<BackgroundWorker> action;
	  private System.ComponentModel.BackgroundWorker worker;
	  /// <summary>
	  /// Holds 0 before any progress report, the ticks of the first report after that, and -1 once
	  /// percentages are shown.
	  /// </summary>
	  private long progressStartTicks;
	  private System.ComponentModel.IContainer components;
	  private System.Windows.Forms.Panel mainPanel;
	  private System.Windows.Forms.Button cancelButton;
	  private System.Windows.Forms.Label messageLabel;
	  private System.Windows.Forms.ProgressBar progressBar;
	  /// <summary>
	  /// Leaves worker null, which makes OnShown and OnFormClosed do nothing.
	  /// </summary>
	  private WaitForm() => this.InitializeComponent();

	  public WaitForm(Action<BackgroundWorker> action)
		 : this()
	  {
		 Check.ThrowIfNull((object)action, "action");
		 this.action = action;
		 this.worker = new BackgroundWorker();
		 this.worker.WorkerSupportsCancellation = true;
		 this.worker.WorkerReportsProgress = true;
		 this.worker.DoWork += new DoWorkEventHandler(this.OnDoWork);
		 this.worker.ProgressChanged += new ProgressChangedEventHandler(this.OnProgressChanged);
		 this.worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.OnWorkCompleted);
	  }

	  private void OnShown(object sender, EventArgs e)
	  {
		 if (this.worker == null)
			return;
		 this.worker.RunWorkerAsync();
	  }

	  private void OnDoWork(object sender, DoWorkEventArgs e) => this.action(this.worker);

	  private void OnProgressChanged(object sender, ProgressChangedEventArgs e)
	  {
		 if (e.UserState is string text)
			this.messageLabel.Text = text;
		 // The bar stays a marquee for the first 3 seconds of reports (30,000,000 ticks of 100
		 // ns). The first report after that switches it to continuous with that percentage, and
		 // every later report updates it. Negative percentages change only the text.
		 if (e.ProgressPercentage >= 0)
		 {
			if (this.progressStartTicks == 0L)
			   this.progressStartTicks = DateTime.Now.Ticks;
			else if (this.progressStartTicks > 0L && DateTime.Now.Ticks - this.progressStartTicks > 30000000L)
			   this.progressStartTicks = -1L;
			if (this.progressStartTicks == -1L)
			{
			   this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
			   this.progressBar.Value = e.ProgressPercentage;
			}
		 }
	  }

	  private void OnWorkCompleted(object sender, RunWorkerCompletedEventArgs e)
	  {
		 this.Close();
		 // Cancelled and successful runs just close; an error marks the result Abort and is shown
		 // to the user.
		 if (e.Cancelled || e.Error == null)
			return;
		 this.DialogResult = System.Windows.Forms.DialogResult.Abort;
		 MessageLog.ShowException(e.Error);
	  }

	  private void OnCancelClick(object sender, EventArgs e) => this.Close();

	  private void OnFormClosed(object sender, FormClosedEventArgs e)
	  {
		 // Skips a second cancellation request when one is already pending.
		 if (this.worker == null || this.worker.CancellationPending)
			return;
		 this.worker.CancelAsync();
	  }

	  protected override void Dispose(bool disposing)
	  {
		 if (disposing && this.components != null)
			this.components.Dispose();
		 base.Dispose(disposing);
	  }

	  private void InitializeComponent()
	  {
		 this.mainPanel = new System.Windows.Forms.Panel();
		 this.cancelButton = new System.Windows.Forms.Button();
		 this.messageLabel = new Label();
		 this.progressBar = new ProgressBar();
		 this.mainPanel.SuspendLayout();
		 this.SuspendLayout();
		 this.mainPanel.Controls.Add((System.Windows.Forms.Control)this.cancelButton);
		 this.mainPanel.Controls.Add((System.Windows.Forms.Control)this.messageLabel);
		 this.mainPanel.Controls.Add((System.Windows.Forms.Control)this.progressBar);
		 this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
		 this.mainPanel.Location = new System.Drawing.Point(0, 0);
		 this.mainPanel.Name = "pnMain";
		 this.mainPanel.Size = new System.Drawing.Size(280, 79);
		 this.mainPanel.TabIndex = 18;
		 this.cancelButton.Location = new System.Drawing.Point(107, 50);
		 this.cancelButton.Name = "btCancel";
		 this.cancelButton.Size = new System.Drawing.Size(75, 23);
		 this.cancelButton.TabIndex = 8;
		 this.cancelButton.Text = "Cancel";
		 this.cancelButton.UseVisualStyleBackColor = true;
		 this.cancelButton.Click += new EventHandler(this.OnCancelClick);
		 this.messageLabel.AutoSize = true;
		 this.messageLabel.Location = new System.Drawing.Point(9, 10);
		 this.messageLabel.Name = "lbText";
		 this.messageLabel.Size = new System.Drawing.Size(213, 13);
		 this.messageLabel.TabIndex = 7;
		 this.messageLabel.Text = "Waiting for a background operation to finish";
		 this.progressBar.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
		 this.progressBar.Location = new System.Drawing.Point(9, 29);
		 this.progressBar.Name = "progressBar";
		 this.progressBar.Size = new System.Drawing.Size(264, 15);
		 this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
		 this.progressBar.TabIndex = 6;
		 this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
		 this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		 this.ClientSize = new System.Drawing.Size(280, 79);
		 this.ControlBox = false;
		 this.Controls.Add((System.Windows.Forms.Control)this.mainPanel);
		 this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
		 this.MaximizeBox = false;
		 this.MinimizeBox = false;
		 this.Name = "WaitForm";
		 this.RightToLeftLayout = true;
		 this.ShowIcon = false;
		 this.ShowInTaskbar = false;
		 this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		 this.FormClosed += new FormClosedEventHandler(this.OnFormClosed);
		 this.Shown += new EventHandler(this.OnShown);
		 this.mainPanel.ResumeLayout(false);
		 this.mainPanel.PerformLayout();
		 this.ResumeLayout(false);
	  }
   }
}
