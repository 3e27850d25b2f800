/*
 * Builds a resizable dialog that hosts a destination-picking control made by the connection's
 * factory, with OK, Cancel and Help buttons stacked at the top right. The constructor lays out the
 * buttons and a panel. When asked, it shifts the hosted control upward and hides its upper
 * children, so the connection area is out of view. It then configures the control through
 * IDestination properties. After each property change, OK is enabled only when the control reports
 * a destination table. The control can also close the dialog through the update method, which
 * clicks OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using Devart.Shell.Controls;
using Devart.Shell;

using Devart.SytaTor;
using Devart.SytaTor.Utils;

namespace Devart.SytaTor.Controls
{
    /// <summary>
    /// Represents the form where the destination table can be set.
    /// </summary>
    public class TableDestinationForm : SizeableDialog
    {
        #region Private data

        private PanelControl panelDestination;
        private Control ctrlDestination;
        /// <summary>
        /// The same object as ctrlDestination, viewed through its interface.
        /// </summary>
        private IDestination iDestination;
        private SimpleButton btnOk;
        private SimpleButton btnCancel;
        private SimpleButton btnHelp;

        #endregion

        #region Constructors

        public TableDestinationForm(string caption, IDataConnectionSupport connectionSupport, bool hideConnection)
        {
            this.btnOk = new SimpleButton();
            this.btnCancel = new SimpleButton();
            this.btnHelp = new SimpleButton();
            this.panelDestination = new PanelControl();
            this.Size = new Size(500, 500);
            this.btnOk.Size = new Size(75, 25);
            // Buttons share one column, ClientSize.Width - 75 - 8, at tops 8, 41 and 74, 33 pixels
            // apart.
            this.btnOk.Location = new Point(this.ClientSize.Width - this.btnOk.Size.Width - 8, 8);
            this.btnOk.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnOk.Text = GlossaryRes.OkButton;
            this.btnOk.DialogResult = DialogResult.OK;
            this.AcceptButton = this.btnOk;
            this.btnCancel.Size = new Size(75, 25);
            this.btnCancel.Location = new Point(this.ClientSize.Width - this.btnCancel.Size.Width - 8, 41);
            this.btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnCancel.Text = GlossaryRes.CancelButtonText;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.CancelButton = this.btnCancel;
            this.btnHelp.Size = new Size(75, 25);
            this.btnHelp.Location = new Point(this.ClientSize.Width - this.btnCancel.Size.Width - 8, 74);
            this.btnHelp.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnHelp.Text = GlossaryRes.HelpButton;
            this.btnHelp.Click += new EventHandler(this.btnHelp_Click);
            this.panelDestination.Location = new Point(8, 8);
            this.panelDestination.Padding = new Padding(1);
            this.panelDestination.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // The panel starts at x = 8 and ends 8 pixels before the OK button's left edge.
            this.panelDestination.Size = new Size(this.btnOk.Left - 16, this.ClientSize.Height - 16);

            // The factory object must be both a Control and an IDestination, or one of these casts
            // throws InvalidCastException.
            this.ctrlDestination = (Control)connectionSupport.Factory.CreateObject("TableDestinationControlBase");
            iDestination = (IDestination)ctrlDestination;
            
            // Zero when the connection area stays visible, so the placement below leaves the
            // control at its normal position.
            int connectionPanelHeight = hideConnection ? (int)iDestination.GetProperty(DestinationProperty.ConnectionPanelHeight) : 0;

            // Moving the control up by the connection panel height puts that band above the
            // panel's visible area. For example, a height of 40 gives a top of -44.
            ctrlDestination.Location = new Point(9, -1 * connectionPanelHeight - 4);

            // Height grows by the same amount, so the bottom edge still meets the panel. With 40,
            // it is the panel's client height plus 36.
            ctrlDestination.Size = new Size(this.panelDestination.ClientSize.Width - 18, this.panelDestination.ClientSize.Height + connectionPanelHeight - 4);
            ctrlDestination.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            ctrlDestination.BackColor = Color.Transparent;

            if (hideConnection)
            {
                foreach (Control control in ctrlDestination.Controls)
                {
                    // Only direct children whose top lies inside the hidden band are hidden, so
                    // they can't be reached by tabbing.
                    if (control.Top < connectionPanelHeight)
                        control.Visible = false;
                }
            }
            this.panelDestination.Controls.Add(ctrlDestination);
            this.Text = caption;
            this.MinimumSize = new Size(300, 300);
            this.Controls.AddRange(new System.Windows.Forms.Control[]
				{
					this.btnOk,
					this.btnCancel,
					this.btnHelp,
					this.panelDestination
				});
            iDestination.SetProperty(DestinationProperty.ConnectControlPanel, false);
            iDestination.SetProperty(DestinationProperty.ShowedDestinations, ListContentTypes.Table | ListContentTypes.View);
            // Subscribing before the connection is set lets any change raised by that assignment
            // update the OK button.
            iDestination.PropertyChanged += OnDestinationPropertyChanged;
            iDestination.SetProperty(DestinationProperty.DataConnection, connectionSupport.DataConnection);
            // The control calls this delegate to confirm its choice, which closes the dialog
            // through OnUpdateData.
            iDestination.SetProperty(DestinationProperty.UpdateStructureMethod, new MethodInvoker(OnUpdateData));

            this.HelpKeyword = DbHelpKeywords.TableDestinationForm;
            this.ctrlDestination.Select();
        }

        protected override bool SuppressCustomScaleProcessing { get { return true; } }

        #endregion

        #region Event handlers

        private void OnDestinationPropertyChanged(object sender, Devart.Shell.PropertyChangedEventArgs<DestinationProperty> e)
        {
            // A null destination table disables OK, so the dialog can't be accepted without a
            // target.
            this.btnOk.Enabled = iDestination.GetProperty(DestinationProperty.DestinationTable) != null;
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            // Shows help for the HelpKeyword set in the constructor.
            base.ShowHelp();
        }

        #endregion
  
        #region Public properties

        /// <summary>
        /// Gets the destination control.
        /// </summary>
        public IDestination IDestination
        {
            // Callers read the chosen table and connection through this after the dialog closes.
            get { return this.iDestination; }
        }

        #endregion
  
        #region Private methods

        void OnUpdateData()
        {
            // Clicking OK sets DialogResult.OK, so the dialog ends as if the user had accepted it.
            this.btnOk.PerformClick();
        }

        #endregion

    }
}
