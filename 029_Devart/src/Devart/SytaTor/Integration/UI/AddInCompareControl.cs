/*
 * Hosts a WPF compare view inside a Windows Forms user control through an ElementHost, and passes
 * the view model the host assigns straight through to that view. The class is COM-visible with a
 * fixed GUID, which the data compare shell uses as the tool window key. The constructor must build
 * the view before the ViewModel setter runs, because the setter writes to it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

using Devart.SytaTor.Integration;
using Devart.SytaTor.Integration.Interfaces;

namespace Devart.SytaTor.Integration.UI
{
  [System.Runtime.InteropServices.ComVisible(true)]
  [System.Runtime.InteropServices.Guid("BC14635B-0058-444D-AEB3-E4AD0DF97CA9")]
  public class AddInCompareControl : UserControl, IAddinView
  {
    private AddInCompareControlViewModel viewModel;
    private ElementHost elementHost;
    private AddInCompareControlView view;

    #region Constructors

    public AddInCompareControl()
    {
      InitializeComponent();
    }

    #endregion

    #region IAddinView Implementation

    public INotifyPropertyChanged ViewModel
    {
      get
      {
        return viewModel;
      }

      set
      {
        // Any view model other than AddInCompareControlViewModel throws InvalidCastException here;
        // null is accepted and is also passed on to the view.
        viewModel = (AddInCompareControlViewModel)value;
        view.ViewModel = viewModel;
      }
    }

    #endregion

    internal void BeginSourceWait()
    {
    }

    internal void BeginTargetWait()
    {
    }

    internal void EndSourceWait()
    {
    }

    internal void EndTargetWait()
    {
    }

    /// <summary>
    /// Releases the unmanaged resources used by the Windows.Forms.UserControl and its child controls and optionally releases the managed resources.
    /// </summary>
    /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
    }

    void InitializeComponent()
    {
      this.elementHost = new System.Windows.Forms.Integration.ElementHost();
      this.view = new AddInCompareControlView();
      this.SuspendLayout();

      this.elementHost.AutoSize = true;
      this.elementHost.Dock = DockStyle.Fill;
      this.elementHost.Location = new System.Drawing.Point(0, 0);
      this.elementHost.Name = "elementHost";
      this.elementHost.Size = new System.Drawing.Size(998, 499);
      this.elementHost.TabIndex = 0;
      this.elementHost.Child = this.view;

      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add(this.elementHost);
      this.Name = "AddInCompareControl";
      this.Size = new System.Drawing.Size(998, 499);

      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
