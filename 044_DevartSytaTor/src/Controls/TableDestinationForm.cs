/*
 * Wraps a factory-created table destination control in a resizable OK/Cancel dialog that lets the
 * user pick a table or view from the supplied data connection. The constructor lays out the
 * controls, configures the destination through SetProperty and subscribes to its property changes.
 * OK stays disabled until the destination reports a selected item, and a double-click in the list
 * acts as clicking OK. Callers show the dialog and read the choice through the IDestination
 * property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Wizard;
using Devart.SytaTor;
using Devart.SytaTor.Utils;
using DevExpress.XtraEditors;

namespace Devart.SytaTor.Controls
{
	public class TableDestinationForm : SizeableDialog
	{
		private PanelControl panel;
		private TableDestinationControl destinationControl;
		private IDestination destination;
		private DevExpress.XtraEditors.SimpleButton btOk;
		private DevExpress.XtraEditors.SimpleButton btCancel;

		public TableDestinationForm(string caption, IDataConnectionSupport connectionSupport, bool hideConnection)
		{
			this.panel = new PanelControl();
			this.btOk = new DevExpress.XtraEditors.SimpleButton();
			this.btCancel = new DevExpress.XtraEditors.SimpleButton();
			// The control is created by name through the connection's factory, so its concrete
			// type comes from that factory; the cast throws if the returned object is not a
			// TableDestinationControl.
			this.destinationControl = (TableDestinationControl)((Devart.SytaTor.IFactory)connectionSupport.Factory).CreateObject("TableDestinationControlBase");
			// The same object is kept as IDestination for setting and reading its properties.
			this.destination = destinationControl;
			this.SuspendLayout();
			// 
			// panel
			// 
			this.panel.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right);
			this.panel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.panel.Controls.Add(this.destinationControl);
			this.panel.Location = new System.Drawing.Point(8, 8);
			this.panel.Padding = new System.Windows.Forms.Padding(0);
			// Placed at x 8 with width 484, the panel ends at 492 in the 500-wide client area,
			// leaving 8-pixel margins and room below for the buttons at y 468.
			this.panel.Size = new System.Drawing.Size(484, 459);
			// 
			// destinationControl
			// 
			this.destinationControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.destinationControl.ShowConnections = !hideConnection;
            // 
            // destination
            // 
            this.destination.SetProperty(DestinationProperty.CheckAllVisible, false);
            this.destination.SetProperty(DestinationProperty.ContentType, ListContentTypes.Tables | ListContentTypes.Views);
            this.destination.SetProperty(DestinationProperty.DataConnection, connectionSupport.DataConnection);
			// The double-click goes through the OK button, so it has the same effect as clicking
			// it, including its OK DialogResult.
			this.destination.SetProperty(DestinationProperty.DoubleClickAction, new MethodInvoker(delegate() { this.btOk.PerformClick(); }));
			this.destination.PropertyChanged += new EventHandler<PropertyChangedEventArgs<DestinationProperty>>(destination_PropertyChanged);
			// 
			// btOk			
			// 
			this.btOk.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOk.Location = new System.Drawing.Point(334, 468);
			this.btOk.Name = "btOk";
			this.btOk.Size = new System.Drawing.Size(75, 25);
			this.btOk.Text = Shell.GlossaryRes.OkButton;
			// Nothing is selected yet; destination_PropertyChanged enables the button once an item
			// is chosen.
			this.btOk.Enabled = false;
			// 
			// btCancel
			// 
			this.btCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			// OK at 334 and Cancel at 417, each 75 wide, leave an 8-pixel gap and end at 492, in
			// line with the panel's right edge.
			this.btCancel.Location = new System.Drawing.Point(417, 468);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(75, 25);
			this.btCancel.Text = Shell.GlossaryRes.CancelButtonText;
			// 
			// TableDestinationForm
			// 
			this.AcceptButton = this.btOk;
			this.CancelButton = this.btCancel;
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.panel, this.btOk, this.btCancel });
			this.HelpButton = true;
			this.Name = "TableDestinationForm";
			this.MinimumSize = new Size(300, 370);
			this.ClientSize = new System.Drawing.Size(500, 500);
			this.Text = caption;
			this.ResumeLayout(false);
			this.destinationControl.Select();
			this.HelpKeyword = DbHelpKeywords.TableDestinationForm;

		}

		public IDestination IDestination
		{
			get { return this.destination; }
		}

    	protected override bool SuppressCustomScaleProcessing
    	{
			get { return true;}
    	}

		void destination_PropertyChanged(object sender, PropertyChangedEventArgs<DestinationProperty> e)
		{
			// Every property change re-evaluates the button, so OK is enabled exactly while
			// SelectedItem is non-null.
			this.btOk.Enabled = destination.GetProperty(DestinationProperty.SelectedItem) != null;
		}
	}
}
