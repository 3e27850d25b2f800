/*
 * Dialog that fills its client area with a WindowListBoxView and exposes that view's IWindow
 * through View. The designer-style layout is built first, and the localized title from ShellRes
 * then replaces the placeholder caption.
 */
#region Using Directives

using System.ComponentModel;
using System.Windows.Forms;
using Devart.Shell.UI;
using DevExpress.XtraEditors;
using Devart.Shell.Common.Utils;

#endregion Using Directives

namespace Devart.Shell.Studio.ShellImpl.UI
{
   #region Internal Types

   #region WindowsDialog

   internal class WindowsDialog : XtraForm
   {
      #region Fields

      private System.ComponentModel.Container _components;

      private WindowListBoxView _view;

      #endregion Fields

      #region Constructors

      public WindowsDialog()
      {
         InitializeComponent();
         InitializeStrings();
      }

      #endregion Constructors

      #region Properties

      /// <summary>
      /// Reads straight from the list view on each access, so it reflects the view's current state.
      /// </summary>
      public IWindow View
      {
         get { return _view.View; }
      }
      #endregion Properties

      #region Methods

      #region InitializeComponent

      /// <summary>
      /// The list view docks to fill the client area inside 8 pixels of padding, and the form
      /// cannot shrink below 600 by 350.
      /// </summary>
      private void InitializeComponent()
      {
         this._view = new WindowListBoxView();
         this.SuspendLayout();
         // 
         // _view
         // 
         this._view.Dock = System.Windows.Forms.DockStyle.Fill;
         this._view.Location = new System.Drawing.Point(0, 0);
         this._view.MinimumSize = new System.Drawing.Size(400, 200);
         this._view.Name = "View";
         this._view.Size = new System.Drawing.Size(584, 311);
         this._view.TabIndex = 0;
         // 
         // WindowsDialog
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.ClientSize = new System.Drawing.Size(584, 311);
         this.Padding = new Padding(8);
         this.Controls.Add(this._view);
         this.MinimumSize = new System.Drawing.Size(600, 350);
         this.Name = "OpenWindowDialog";
         this.ShowIcon = false;
         this.Text = "Windows";
         this.ResumeLayout(false);

      }

      #endregion InitializeComponent

      #region InitializeStrings

      /// <summary>
      /// Must run after InitializeComponent, whose literal caption it overwrites.
      /// </summary>
      private void InitializeStrings()
      {
         Text = ShellRes.WindowsForm_this_Text;
      }

      #endregion InitializeStrings

      #region Utils

      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            if (_components != null)
               _components.Dispose();
         }

         base.Dispose(disposing);
      }
      #endregion Utils

      #endregion Methods
   }

   #endregion WindowsDialog

   #endregion Internal Types
}
