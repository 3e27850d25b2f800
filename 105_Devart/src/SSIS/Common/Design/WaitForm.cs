/*
 * Shows a small modal wait dialog while a caller's action runs on a BackgroundWorker. The worker
 * starts when the form is first shown and passes itself to the action, so the action can report
 * progress and check CancellationPending. Progress messages replace the label text. The marquee
 * bar becomes a percentage bar once reports have come in for more than three seconds. When the
 * work completes, the form closes; an error that is not a cancellation is logged and sets
 * DialogResult to Abort. Closing the form by any means asks the worker to cancel.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Devart.SSIS.Common.Design
{
  internal class WaitForm : Form
  {
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Panel pnMain;
    private System.Windows.Forms.Button btCancel;
    private System.Windows.Forms.Label lbText;
    private System.Windows.Forms.ProgressBar progressBar;
    private Action<BackgroundWorker> action;
    private BackgroundWorker worker;
    private long startTime;

    /// <summary>
    /// Releases the unmanaged resources used by the <see cref="WaitForm"/> and optionally releases the managed resources.
    /// </summary>
    /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
        components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.pnMain = new System.Windows.Forms.Panel();
      this.btCancel = new System.Windows.Forms.Button();
      this.lbText = new System.Windows.Forms.Label();
      this.progressBar = new System.Windows.Forms.ProgressBar();
      this.pnMain.SuspendLayout();
      this.SuspendLayout();
      // 
      // pnMain
      // 
      this.pnMain.Controls.Add(this.btCancel);
      this.pnMain.Controls.Add(this.lbText);
      this.pnMain.Controls.Add(this.progressBar);
      this.pnMain.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pnMain.Location = new System.Drawing.Point(0, 0);
      this.pnMain.Name = "pnMain";
      this.pnMain.Size = new System.Drawing.Size(280, 79);
      this.pnMain.TabIndex = 18;
      // 
      // btCancel
      // 
      this.btCancel.Location = new System.Drawing.Point(107, 50);
      this.btCancel.Name = "btCancel";
      this.btCancel.Size = new System.Drawing.Size(75, 23);
      this.btCancel.TabIndex = 8;
      this.btCancel.Text = "Cancel";
      this.btCancel.UseVisualStyleBackColor = true;
      this.btCancel.Click += new System.EventHandler(this.BtCancel_Click);
      // 
      // lbText
      // 
      this.lbText.AutoSize = true;
      this.lbText.Location = new System.Drawing.Point(9, 10);
      this.lbText.Name = "lbText";
      this.lbText.Size = new System.Drawing.Size(213, 13);
      this.lbText.TabIndex = 7;
      this.lbText.Text = "Waiting for a background operation to finish";
      // 
      // progressBar
      // 
      this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)); //Top, Left, Right
      this.progressBar.Location = new System.Drawing.Point(9, 29);
      this.progressBar.Name = "progressBar";
      this.progressBar.Size = new System.Drawing.Size(264, 15);
      this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
      this.progressBar.TabIndex = 6;
      // 
      // WaitForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(280, 79);
      this.ControlBox = false;
      this.Controls.Add(this.pnMain);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "WaitForm";
      this.RightToLeftLayout = true;
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(WaitForm_FormClosed);
      this.Shown += new System.EventHandler(this.Form_Shown);
      this.pnMain.ResumeLayout(false);
      this.pnMain.PerformLayout();
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Only builds the controls; no worker exists, which Form_Shown guards against.
    /// </summary>
    private WaitForm()
    {
      InitializeComponent();
    }

    public WaitForm(Action<BackgroundWorker> action)
      : this()
    {
      Check.NotNull(action, "action");

      this.action = action;

      worker = new BackgroundWorker();
      worker.WorkerSupportsCancellation = true;
      worker.WorkerReportsProgress = true;
      worker.DoWork += Worker_DoWork;
      worker.ProgressChanged += Worker_ProgressChanged;
      worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
    }

    private void Form_Shown(object sender, EventArgs e)
    {
      if (worker != null)
        worker.RunWorkerAsync();
    }

    private void Worker_DoWork(object sender, DoWorkEventArgs e)
    {
      // Runs on the worker thread. The action must not touch this form's controls directly; it
      // should report through the worker instead.
      action(worker);
    }

    private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
      string text = e.UserState as string;
      
      if (text != null)
        lbText.Text = text;

      // startTime is 0 before the first report, then the tick time of that report, then -1 once
      // more than 30,000,000 ticks (3 seconds, at 100 ns per tick) have passed. Only at -1 does
      // the bar show percentages; negative percentages are ignored.
      if (e.ProgressPercentage >= 0)
      {
        if (startTime == 0)
          startTime = DateTime.Now.Ticks;
        else if (startTime > 0)
        {
          DateTime now = DateTime.Now;
          long elapsedDone = (now.Ticks - startTime);
          if (elapsedDone > 30000000)
            startTime = -1;
        }

        if (startTime == -1)
        {
          progressBar.Style = ProgressBarStyle.Continuous;
          // The bar keeps its default 0–100 range, so reported percentages should stay within it.
          progressBar.Value = e.ProgressPercentage;
        }
      }
    }

    private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      Close();

      // A cancelled run is not treated as a failure, even if the worker carries an error.
      if (!e.Cancelled && e.Error != null)
      {
        DialogResult = DialogResult.Abort;

        ErrorReporter.Log(e.Error);
      }
    }

    private void BtCancel_Click(object sender, EventArgs e)
    {
      Close();
    }

    /// <summary>
    /// Requests cancellation only once; the action has to watch CancellationPending for this to
    /// stop it.
    /// </summary>
    private void WaitForm_FormClosed(object sender, FormClosedEventArgs e)
    {
      if (worker != null && !worker.CancellationPending)
        worker.CancelAsync();
    }
  }
}
