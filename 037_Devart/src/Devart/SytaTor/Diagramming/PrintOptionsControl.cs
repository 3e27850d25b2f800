/*
 * A WinForms control edits a PrintOptions object: scale, fit-to-pages counts, centering, grid,
 * page markup mode and the target printer. The check boxes and page-count spinners are bound
 * through printOptionsBindingSource. Scale, markup mode and printer are copied into their editors
 * by FillControls and written back by change handlers. Assigning Options rebinds the source and
 * refills the editors; while it is null, the groups stay disabled. Picking a printer or confirming
 * the driver properties dialog replaces or updates options.PrinterSettings and raises
 * PrinterChanged or PrinterPropertiesChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;

using Devart.Common;
using Devart.Diagram;
using Devart.Shell.Controls;

namespace Devart.SytaTor.Diagramming
{
	public class PrintOptionsControl : ScalableControl
	{
		#region Fields

		/// <summary>
		/// The object being edited; the value-change handlers check it for null before writing to
		/// it.
		/// </summary>
		private PrintOptions options;
		#endregion

		#region Constructor
		public PrintOptionsControl()
		{
			InitializeComponent();
			InitializeStrings();

			if (!DesignMode)
            {
				// The item order matters: the selected index is cast straight to PageMarkupMode,
				// so position N must hold the text for enum value N.
				pageMarkupModeComboBox.Properties.Items.AddRange(pageMarkupModeValues);
			}
			
			// Options is still null here, so this call only disables the three groups.
			FillControls();
		}		
		#endregion

		#region Properties

		public PrintOptions Options
		{
			get { return options; }
			set 
			{
				// The comparison is by reference, so assigning the same instance again does not
				// refill the editors.
				if (options != value) {
					options = value;

					printOptionsBindingSource.DataSource = options;
					
					FillControls();
				}
			}
		}

		private bool allowChangePrinter = true;
		public bool AllowChangePrinter
		{
			get { return allowChangePrinter; }
			set
			{
				if (allowChangePrinter != value)
				{
					allowChangePrinter = value;

					// Hiding the group also makes FillControls skip listing printers.
					gbPrinter.Visible = value;
				}
			}
		}
		#endregion

		#region methods
		/// <summary>
		/// Once the bindings are cleared, a later Options assignment no longer updates this box, so
		/// it stays unchecked and disabled.
		/// </summary>
		public void DisablePrintGrid()
        {
			printGridCheckBox.Enabled = false;
			printGridCheckBox.Checked = false;
			printGridCheckBox.DataBindings.Clear();
        }
		#endregion

		#region Private methods

		private void FillControls()
        {
			gbScaling.Enabled = options != null;
			gbPrintElements.Enabled = options != null;
			
			if (options == null)
			{
				gbPrinter.Enabled = false;
			}

			if (options == null)
				return;

			// The list is cleared first so that each refill does not add the names a second time.
			cbPrinters.Properties.Items.Clear();
			
			if (this.allowChangePrinter)
			{
				bool printersAvailable = false;
				
				try
				{
					var printers = PrinterSettings.InstalledPrinters;
					
					if (printers.Count > 0)
					{
						printersAvailable = true;
						List<string> list = new List<string>();
						foreach(string item in printers) {
							list.Add(item);
						}
						list.Sort();
						
						cbPrinters.Properties.Items.AddRange(list.ToArray());
						
						// If this raises cbPrinters_SelectedIndexChanged, the names already match
						// there, so the settings are kept.
						cbPrinters.Text = options.PrinterSettings.PrinterName;
					}
				}
				catch (System.ComponentModel.Win32Exception)
				{
				}
				// The printer group stays disabled when no printers are installed or listing them
				// throws Win32Exception.
				gbPrinter.Enabled = printersAvailable;
			}
			
			// PrintScale is a fraction shown as a percent: for example, 1.25 becomes 125. This
			// assignment may also raise ValueChanged, which writes the rounded value back.
			printScaleNumericUpDown.Value = (int)Math.Round(options.PrintScale * 100);

			pageMarkupModeComboBox.SelectedIndex = (int)options.PageMarkupMode;
		}

		private void printScaleNumericUpDown_ValueChanged(object sender, EventArgs e)
		{
			if (options != null)
			{
				// This reverses the conversion: 125 becomes 1.25. The spinner's range of 10 to
				// 1000 limits the scale to 0.1 through 10.
				options.PrintScale = (float)printScaleNumericUpDown.Value / 100;
			}
		}

		private void pageMarkupModeComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (options != null)
			{
				options.PageMarkupMode = (PageMarkupMode)pageMarkupModeComboBox.SelectedIndex;
			}
		}

		private void fitToPagesCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// The page-count spinners bind their Enabled state to this box's Checked, so exactly
			// one of the two scaling modes is editable.
			printScaleNumericUpDown.Enabled = !fitToPagesCheckBox.Checked;
		}

		private void cbPrinters_SelectedIndexChanged(Object sender, EventArgs e)
		{
			if (options.PrinterSettings.PrinterName != cbPrinters.Text)
			{
				// A fresh PrinterSettings drops the page and driver settings of the previous
				// printer; only the name carries over.
				options.PrinterSettings = new PrinterSettings();
				options.PrinterSettings.PrinterName = cbPrinters.Text;
				if (PrinterChanged != null)
					PrinterChanged(this, EventArgs.Empty);
			}
		}

		private void btProperties_Click(object sender, EventArgs e)
		{
			var printerSettings = options.PrinterSettings;
			
			// The settings are copied into a movable global memory block, which is locked to get a
			// pointer the driver dialog edits in place.
			IntPtr hdevmode = printerSettings.GetHdevmode(printerSettings.DefaultPageSettings);

			try {
				IntPtr modeLock = UnsafeNativeMethods.GlobalLock(hdevmode);
				
				bool valid = UnsafeNativeMethods.DocumentProperties(this.Handle, IntPtr.Zero,
					printerSettings.PrinterName, modeLock, modeLock,
					14) == 1;
				
				UnsafeNativeMethods.GlobalUnlock(hdevmode);

				// The changes are copied back only when DocumentProperties returned 1; any other
				// result leaves the settings untouched.
				if (valid)
				{
					printerSettings.SetHdevmode(hdevmode);
					printerSettings.DefaultPageSettings.SetHdevmode(hdevmode);
					
					if (PrinterPropertiesChanged != null)
						PrinterPropertiesChanged(this, EventArgs.Empty);
				}
			}
			finally
			{
				// The block is freed even if the dialog call throws.
				UnsafeNativeMethods.GlobalFree(hdevmode);
			}
		}
		#endregion
		
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.BindingSource printOptionsBindingSource;
		private System.Windows.Forms.TableLayoutPanel tlpMain;
		private System.Windows.Forms.TableLayoutPanel tlpScaling;
		private System.Windows.Forms.TableLayoutPanel tlpPrintElements;
		private System.Windows.Forms.TableLayoutPanel tlpPrinter;
		private System.Windows.Forms.FlowLayoutPanel pnScaleEdit;
		private DevExpress.XtraEditors.LabelControl pageMarkupModeLabel;
		private DevExpress.XtraEditors.ComboBoxEdit pageMarkupModeComboBox;
		private DevExpress.XtraEditors.CheckEdit centerImageCheckBox;
		private DevExpress.XtraEditors.CheckEdit printGridCheckBox;
		private DevExpress.XtraEditors.LabelControl pagesToFitDownLabel;
		private DevExpress.XtraEditors.SpinEdit pagesToFitDownNumericUpDown;
		private DevExpress.XtraEditors.CheckEdit fitToPagesCheckBox;
		private DevExpress.XtraEditors.LabelControl pagesToFitAcrossLabel;
		private DevExpress.XtraEditors.SpinEdit pagesToFitAcrossNumericUpDown;
		private DevExpress.XtraEditors.LabelControl printScaleLabel;
		private DevExpress.XtraEditors.SpinEdit printScaleNumericUpDown;
		private DevExpress.XtraEditors.GroupControl gbScaling;
		private DevExpress.XtraEditors.GroupControl gbPrintElements;
		private DevExpress.XtraEditors.GroupControl gbPrinter;
		private DevExpress.XtraEditors.SimpleButton btProperties;
		private DevExpress.XtraEditors.ComboBoxEdit cbPrinters;
		private DevExpress.XtraEditors.LabelControl lbName;
		
		public event EventHandler PrinterChanged;
		public event EventHandler PrinterPropertiesChanged;
		
		/// <summary>
		/// The order of these texts must follow the PageMarkupMode values, as noted for the combo
		/// box.
		/// </summary>
		private static readonly string[] pageMarkupModeValues = new string[] {
						DiagrammingSR.NoneMarkupMode, 
						DiagrammingSR.PageMarginsMarkupMode, 
						DiagrammingSR.PageMarginsAndOverlapMarksMarkupMode
					};

		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
			tlpScaling = new System.Windows.Forms.TableLayoutPanel();
			tlpPrintElements = new System.Windows.Forms.TableLayoutPanel();
			tlpPrinter = new System.Windows.Forms.TableLayoutPanel();
			pnScaleEdit = new System.Windows.Forms.FlowLayoutPanel();
			tlpMain = new System.Windows.Forms.TableLayoutPanel();
			printOptionsBindingSource = new System.Windows.Forms.BindingSource(this.components);
			pageMarkupModeLabel = new DevExpress.XtraEditors.LabelControl();
			pageMarkupModeComboBox = new DevExpress.XtraEditors.ComboBoxEdit();
			centerImageCheckBox = new DevExpress.XtraEditors.CheckEdit();
			printGridCheckBox = new DevExpress.XtraEditors.CheckEdit();
			pagesToFitDownLabel = new DevExpress.XtraEditors.LabelControl();
			pagesToFitDownNumericUpDown = new DevExpress.XtraEditors.SpinEdit();
			fitToPagesCheckBox = new DevExpress.XtraEditors.CheckEdit();
			pagesToFitAcrossLabel = new DevExpress.XtraEditors.LabelControl();
			pagesToFitAcrossNumericUpDown = new DevExpress.XtraEditors.SpinEdit();
			printScaleLabel = new DevExpress.XtraEditors.LabelControl();
			printScaleNumericUpDown = new DevExpress.XtraEditors.SpinEdit();
			gbScaling = new DevExpress.XtraEditors.GroupControl();
			gbPrintElements = new DevExpress.XtraEditors.GroupControl();
			gbPrinter = new DevExpress.XtraEditors.GroupControl();
			lbName = new DevExpress.XtraEditors.LabelControl();
			btProperties = new DevExpress.XtraEditors.SimpleButton();
			cbPrinters = new DevExpress.XtraEditors.ComboBoxEdit();
			((System.ComponentModel.ISupportInitialize)(printOptionsBindingSource)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(pagesToFitDownNumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(pagesToFitAcrossNumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(printScaleNumericUpDown)).BeginInit();
			tlpScaling.SuspendLayout();
			tlpPrintElements.SuspendLayout();
			tlpPrinter.SuspendLayout();
			pnScaleEdit.SuspendLayout();
			tlpMain.SuspendLayout();
			gbScaling.SuspendLayout();
			gbPrintElements.SuspendLayout();
			gbPrinter.SuspendLayout();
			this.SuspendLayout();
			// 
			// tlpMain
			// 
			tlpMain.ColumnCount = 1;
			tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
			tlpMain.Controls.Add(gbPrinter, 0, 0);
			tlpMain.Controls.Add(gbScaling, 0, 1);
			tlpMain.Controls.Add(gbPrintElements, 0, 2);
			tlpMain.Margin = new System.Windows.Forms.Padding(0);
			tlpMain.Name = "tlpMain";
			tlpMain.RowCount = 4;
			tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100f));
			tlpMain.TabIndex = 1;
			// 
			// tlpPrinter
			// 
			tlpPrinter.ColumnCount = 3;
			tlpPrinter.AutoSize = true;
			tlpPrinter.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			tlpPrinter.Dock = System.Windows.Forms.DockStyle.Fill;
			tlpPrinter.Controls.Add(lbName, 0, 0);
			tlpPrinter.Controls.Add(cbPrinters, 1, 0);
			tlpPrinter.Controls.Add(btProperties, 2, 0);
			tlpPrinter.Name = "tlpPrinter";
			tlpPrinter.RowCount = 2;
			tlpPrinter.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpPrinter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100f));
			tlpPrinter.ColumnCount = 3;
			tlpPrinter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tlpPrinter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
			tlpPrinter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tlpPrinter.TabIndex = 1;
			// 
			// tlpPrintElements
			// 
			tlpPrintElements.ColumnCount = 3;
			tlpPrintElements.AutoSize = true;
			tlpPrintElements.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			tlpPrintElements.Dock = System.Windows.Forms.DockStyle.Fill;
			tlpPrintElements.Controls.Add(printGridCheckBox, 0, 0);
			tlpPrintElements.Controls.Add(pageMarkupModeLabel, 1, 0);
			tlpPrintElements.Controls.Add(pageMarkupModeComboBox, 2, 0);
			tlpPrintElements.Name = "tlpPrintElements";
			tlpPrintElements.RowCount = 1;
			tlpPrintElements.ColumnCount = 3;
			tlpPrintElements.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 35f));
			tlpPrintElements.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 35f));
			tlpPrintElements.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 30f));
			tlpPrintElements.TabIndex = 1;
			// 
			// pnScaleEdit
			// 
			pnScaleEdit.Name = "pnScaleEdit";
			pnScaleEdit.Margin = new System.Windows.Forms.Padding(0);
			pnScaleEdit.AutoSize = true;
			pnScaleEdit.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			pnScaleEdit.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			pnScaleEdit.Margin = new System.Windows.Forms.Padding(0);
			pnScaleEdit.Controls.Add(printScaleNumericUpDown);
			pnScaleEdit.Controls.Add(printScaleLabel);
			// 
			// tlpScaling
			// 
			tlpScaling.ColumnCount = 4;
			tlpScaling.AutoSize = true;
			tlpScaling.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			tlpScaling.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tlpScaling.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tlpScaling.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
			tlpScaling.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tlpScaling.Dock = System.Windows.Forms.DockStyle.Fill;
			tlpScaling.Controls.Add(centerImageCheckBox, 0, 0);
			tlpScaling.Controls.Add(fitToPagesCheckBox, 1, 0);
			tlpScaling.SetColumnSpan(pnScaleEdit, 2);
			tlpScaling.Controls.Add(pnScaleEdit, 0, 1);
			tlpScaling.Controls.Add(pagesToFitAcrossNumericUpDown, 2, 0);
			tlpScaling.Controls.Add(pagesToFitAcrossLabel, 3, 0);
			tlpScaling.Controls.Add(pagesToFitDownNumericUpDown, 2, 1);
			tlpScaling.Controls.Add(pagesToFitDownLabel, 3, 1);
			tlpScaling.Dock = System.Windows.Forms.DockStyle.Fill;
			tlpScaling.Name = "tlpScaling";
			tlpScaling.RowCount = 3;
			tlpScaling.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpScaling.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpScaling.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100f));
			tlpScaling.TabIndex = 1;
			// 
			// printOptionsBindingSource
			// 
			printOptionsBindingSource.DataSource = typeof(Devart.Diagram.PrintOptions);
			// 
			// pageMarkupModeLabel
			// 
			pageMarkupModeLabel.Anchor = System.Windows.Forms.AnchorStyles.Right;
			pageMarkupModeLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			pageMarkupModeLabel.Name = "pageMarkupModeLabel";
			pageMarkupModeLabel.Size = new System.Drawing.Size(0, 13);
			pageMarkupModeLabel.Margin = new System.Windows.Forms.Padding(0, 0, 8, 0);
			pageMarkupModeLabel.TabIndex = 1;
			pageMarkupModeLabel.Text = "Page &Markup Mode:";
			// 
			// pageMarkupModeComboBox
			// 
			pageMarkupModeComboBox.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			pageMarkupModeComboBox.Margin = new System.Windows.Forms.Padding(0);
			pageMarkupModeComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			pageMarkupModeComboBox.Name = "pageMarkupModeComboBox";
			pageMarkupModeComboBox.Size = new System.Drawing.Size(80, 21);
			pageMarkupModeComboBox.TabIndex = 2;
			pageMarkupModeComboBox.SelectedIndexChanged += new System.EventHandler(this.pageMarkupModeComboBox_SelectedIndexChanged);
			// 
			// centerImageCheckBox
			// 
			centerImageCheckBox.Margin = new System.Windows.Forms.Padding(0);
			centerImageCheckBox.Properties.AutoWidth = true;
			centerImageCheckBox.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
			centerImageCheckBox.Text = "&Center Image";
			centerImageCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("CheckState", printOptionsBindingSource, "CenterImage", true));
			centerImageCheckBox.Name = "centerImageCheckBox";
			centerImageCheckBox.Size = new System.Drawing.Size(169, 18);
			centerImageCheckBox.TabIndex = 0;
			// 
			// printGridCheckBox
			// 
			printGridCheckBox.Properties.AutoWidth = true;
			printGridCheckBox.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
			printGridCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("CheckState", printOptionsBindingSource, "PrintGrid", true));
			printGridCheckBox.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left);
			printGridCheckBox.Name = "printGridCheckBox";
			printGridCheckBox.Size = new System.Drawing.Size(195, 18);
			printGridCheckBox.Margin = new System.Windows.Forms.Padding(0);
			printGridCheckBox.TabIndex = 0;
			printGridCheckBox.Text = "Print &Grid";
			// 
			// pagesToFitDownLabel
			// 
			pagesToFitDownLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			pagesToFitDownLabel.Margin = new System.Windows.Forms.Padding(0);
			pagesToFitDownLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			pagesToFitDownLabel.Name = "pagesToFitDownLabel";
			pagesToFitDownLabel.TabIndex = 6;
			pagesToFitDownLabel.Text = "Pages Do&wn";
			// 
			// pagesToFitDownNumericUpDown
			// 
			pagesToFitDownNumericUpDown.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			pagesToFitDownNumericUpDown.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
			pagesToFitDownNumericUpDown.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.printOptionsBindingSource, "PagesToFitDown", true));
			pagesToFitDownNumericUpDown.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", fitToPagesCheckBox, "Checked", true));
			pagesToFitDownNumericUpDown.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
			pagesToFitDownNumericUpDown.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
				new DevExpress.XtraEditors.Controls.EditorButton()});
			pagesToFitDownNumericUpDown.Properties.IsFloatValue = false;
			pagesToFitDownNumericUpDown.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
			pagesToFitDownNumericUpDown.Properties.Mask.EditMask = "\\d{1,5}";
			pagesToFitDownNumericUpDown.Properties.MaxValue = new decimal(new int[] {
						50,
						0,
						0,
						0});
			pagesToFitDownNumericUpDown.Properties.MinValue = new decimal(new int[] {
						1,
						0,
						0,
						0});
			pagesToFitDownNumericUpDown.Name = "pagesToFitDownNumericUpDown";
			pagesToFitDownNumericUpDown.Size = new System.Drawing.Size(50, 21);
			pagesToFitDownNumericUpDown.TabIndex = 7;
			pagesToFitDownNumericUpDown.Value = new decimal(new int[] {
						1,
						0,
						0,
						0});
			// 
			// fitToPagesCheckBox
			// 
			fitToPagesCheckBox.Margin = new System.Windows.Forms.Padding(2, 0, 0, 8);
			fitToPagesCheckBox.Properties.AutoWidth = true;
			fitToPagesCheckBox.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
			fitToPagesCheckBox.Text = "&Fit To Pages";
			fitToPagesCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("CheckState", printOptionsBindingSource, "FitToPages", true));
			fitToPagesCheckBox.Name = "fitToPagesCheckBox";
			fitToPagesCheckBox.Size = new System.Drawing.Size(100, 15);
			fitToPagesCheckBox.TabIndex = 3;
			fitToPagesCheckBox.CheckedChanged += new System.EventHandler(this.fitToPagesCheckBox_CheckedChanged);
			// 
			// pagesToFitAcrossLabel
			// 
			pagesToFitAcrossLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			pagesToFitAcrossLabel.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
			pagesToFitAcrossLabel.AutoEllipsis = true;
			pagesToFitAcrossLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			pagesToFitAcrossLabel.Name = "pagesToFitAcrossLabel";
			pagesToFitAcrossLabel.Size = new System.Drawing.Size(0, 13);
			pagesToFitAcrossLabel.TabIndex = 4;
			pagesToFitAcrossLabel.Text = "Pages &Across";
			// 
			// pagesToFitAcrossNumericUpDown
			// 
			pagesToFitAcrossNumericUpDown.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			pagesToFitAcrossNumericUpDown.Margin = new System.Windows.Forms.Padding(0, 0, 4, 8);
			pagesToFitAcrossNumericUpDown.DataBindings.Add(new System.Windows.Forms.Binding("Value", printOptionsBindingSource, "PagesToFitAcross", true));
			pagesToFitAcrossNumericUpDown.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", fitToPagesCheckBox, "Checked", true));
			pagesToFitAcrossNumericUpDown.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
			pagesToFitAcrossNumericUpDown.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
				new DevExpress.XtraEditors.Controls.EditorButton()});
			pagesToFitAcrossNumericUpDown.Properties.IsFloatValue = false;
			pagesToFitAcrossNumericUpDown.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
			pagesToFitAcrossNumericUpDown.Properties.Mask.EditMask = "\\d{1,5}";
			pagesToFitAcrossNumericUpDown.Properties.MaxValue = new decimal(new int[] {
						50,
						0,
						0,
						0});
			pagesToFitAcrossNumericUpDown.Properties.MinValue = new decimal(new int[] {
						1,
						0,
						0,
						0});
			pagesToFitAcrossNumericUpDown.Name = "pagesToFitAcrossNumericUpDown";
			pagesToFitAcrossNumericUpDown.Size = new System.Drawing.Size(50, 21);
			pagesToFitAcrossNumericUpDown.TabIndex = 5;
			pagesToFitAcrossNumericUpDown.Value = new decimal(new int[] {
						1,
						0,
						0,
						0});
			// 
			// printScaleLabel
			// 
			printScaleLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			printScaleLabel.Name = "printScaleLabel";
			printScaleLabel.Size = new System.Drawing.Size(0, 13);
			printScaleLabel.TabIndex = 1;
			printScaleLabel.Text = "&Scale (%)";
			// 
			// printScaleNumericUpDown
			// 
			printScaleNumericUpDown.Margin = new System.Windows.Forms.Padding(0);
			printScaleNumericUpDown.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
			printScaleNumericUpDown.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
				new DevExpress.XtraEditors.Controls.EditorButton()});
			printScaleNumericUpDown.Properties.IsFloatValue = false;
			printScaleNumericUpDown.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
			printScaleNumericUpDown.Properties.Mask.EditMask = "\\d{1,5}";
			printScaleNumericUpDown.Properties.MaxValue = new decimal(new int[] {
						1000,
						0,
						0,
						0});
			printScaleNumericUpDown.Properties.MinValue = new decimal(new int[] {
						10,
						0,
						0,
						0});
			printScaleNumericUpDown.Name = "printScaleNumericUpDown";
			printScaleNumericUpDown.Size = new System.Drawing.Size(50, 21);
			printScaleNumericUpDown.TabIndex = 2;
			printScaleNumericUpDown.Value = new decimal(new int[] {
						10,
						0,
						0,
						0});
			printScaleNumericUpDown.ValueChanged += new System.EventHandler(this.printScaleNumericUpDown_ValueChanged);
			// 
			// gbScaling
			// 
			gbScaling.Controls.Add(tlpScaling);
			gbScaling.Name = "gbScaling";
			gbScaling.AutoSize = true;
			gbScaling.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			gbScaling.Padding = new System.Windows.Forms.Padding(4, 0, 4, 4);
			gbScaling.Anchor = (System.Windows.Forms.AnchorStyles) (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			gbScaling.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
			gbScaling.TabIndex = 0;
			gbScaling.Text = "Scaling";
			gbScaling.TabStop = false;
			// 
			// gbPrintElements
			// 
			gbPrintElements.Controls.Add(tlpPrintElements);
			gbPrintElements.Margin = new System.Windows.Forms.Padding(0, 4, 0, 4);
			gbPrintElements.Name = "gbPrintElements";
			gbPrintElements.AutoSize = true;
			gbPrintElements.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			gbPrintElements.Padding = new System.Windows.Forms.Padding(4);
			gbPrintElements.Anchor = (System.Windows.Forms.AnchorStyles) (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			gbPrintElements.TabIndex = 1;
			gbPrintElements.Text = "Print Elements";
			gbPrintElements.TabStop = false;
			// 
			// gbPrinter
			// 
			gbPrinter.AutoSize = true;
			gbPrinter.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			gbPrinter.Anchor = (System.Windows.Forms.AnchorStyles) (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			gbPrinter.Padding = new System.Windows.Forms.Padding(4);			
			gbPrinter.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
			gbPrinter.Controls.Add(tlpPrinter);
			gbPrinter.Name = "gbPrinter";
			gbPrinter.Visible = true;
			gbPrinter.TabIndex = 0;
			gbPrinter.Text = "Printer";
			gbPrinter.TabStop = false;
			// 
			// lbName
			// 
			lbName.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
			lbName.Anchor = System.Windows.Forms.AnchorStyles.Left;
			lbName.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			lbName.Name = "lbName";
			lbName.TabIndex = 0;
			lbName.Text = "&Name:";
			// 
			// btProperties
			// 
			btProperties.Margin = new System.Windows.Forms.Padding(0);
			btProperties.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			btProperties.Name = "btProperties";
			btProperties.Size = new System.Drawing.Size(84, 23);
			btProperties.TabIndex = 2;
			btProperties.Text = "&Properties...";
			btProperties.Click += new System.EventHandler(this.btProperties_Click);
			// 
			// cbPrinters
			// 
			cbPrinters.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			cbPrinters.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			cbPrinters.Name = "cbPrinters";
			cbPrinters.TabIndex = 1;
			cbPrinters.SelectedIndexChanged += new System.EventHandler(this.cbPrinters_SelectedIndexChanged);
			// 
			// PrintOptionsControl
			// 
			this.Controls.Add(tlpMain);
			this.AutoScaleDimensions = new System.Drawing.SizeF(5F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "PrintOptionsControl";
			this.Size = new System.Drawing.Size(428, 246);
			((System.ComponentModel.ISupportInitialize)(printOptionsBindingSource)).EndInit();
			((System.ComponentModel.ISupportInitialize)(pagesToFitDownNumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(pagesToFitAcrossNumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(printScaleNumericUpDown)).EndInit();
			tlpScaling.ResumeLayout(false);
			tlpScaling.PerformLayout();
			tlpPrintElements.ResumeLayout(false);
			tlpPrintElements.PerformLayout();
			tlpPrinter.ResumeLayout(false);
			tlpPrinter.PerformLayout();
			pnScaleEdit.ResumeLayout(false);
			pnScaleEdit.PerformLayout();
			gbScaling.ResumeLayout(false);
			gbScaling.PerformLayout();
			gbPrintElements.ResumeLayout(false);
			gbPrintElements.PerformLayout();
			gbPrinter.ResumeLayout(false);
			gbPrinter.PerformLayout();
			tlpMain.ResumeLayout(false);
			tlpMain.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
		/// <summary>
		/// This runs after InitializeComponent, so these resource texts replace the literal texts
		/// set there.
		/// </summary>
		private void InitializeStrings()
		{
			pagesToFitDownLabel.Text = DiagrammingDesignRes.PrintOptionsControl_pagesToFitDownLabel_Text;
			pageMarkupModeLabel.Text = DiagrammingDesignRes.PrintOptionsControl_pageMarkupModeLabel_Text;
			centerImageCheckBox.Text = DiagrammingDesignRes.PrintOptionsControl_centerImageCheckBox_Text;
			printGridCheckBox.Text = DiagrammingDesignRes.PrintOptionsControl_printGridCheckBox_Text;
			fitToPagesCheckBox.Text = DiagrammingDesignRes.PrintOptionsControl_fitToPagesCheckBox_Text;
			pagesToFitAcrossLabel.Text = DiagrammingDesignRes.PrintOptionsControl_pagesToFitAcrossLabel_Text;
			printScaleLabel.Text = DiagrammingDesignRes.PrintOptionsControl_printScaleLabel_Text;
			gbScaling.Text = DiagrammingDesignRes.PrintOptionsControl_gbScaling_Text;
			gbPrintElements.Text = DiagrammingDesignRes.PrintOptionsControl_gbPrintElements_Text;
			gbPrinter.Text = DiagrammingDesignRes.PrintOptionsControl_gbPrinter_Text;
			lbName.Text = DiagrammingDesignRes.PrintOptionsControl_lbName_Text;
			btProperties.Text = DiagrammingDesignRes.PrintOptionsControl_btProperties_Text;
		}		

		#endregion
	}
}
