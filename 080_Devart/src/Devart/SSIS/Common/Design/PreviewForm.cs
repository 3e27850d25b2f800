/*
 * Shows a modal grid of rows fetched through a SelectStatementDialog on a given connection, with a
 * row-count box (default 100) and Refresh and Close buttons. ShowPreview loads the data first and
 * opens the form only if that load succeeded, and Refresh reloads with the current count. Load
 * failures are not thrown; they appear in a message box captioned with the component's connection
 * label.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Devart.Common;
using System.ComponentModel;
using System.Resources;
using System.Drawing;

namespace Devart.SSIS.Common.Design
{
	internal class PreviewForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// The dialog that supplies GetDataset, the icon and the caption label; this and the
		/// connection are both released when the form closes.
		/// </summary>
		private SelectStatementDialog FconnectionAdapter;
		private IDbConnection Fconnection;
		private System.Windows.Forms.DataGridView dgwPreview;
		private System.Windows.Forms.Panel pnTop;
		private System.Windows.Forms.NumericUpDown nupdNumberRows;
		private System.Windows.Forms.Button btRefresh;
		private System.Windows.Forms.Label lbNumberOfRows;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btclose;
		private Panel pnDataGrid;

		public PreviewForm(SelectStatementDialog connectionAdapter, IDbConnection conn)
		{
			FconnectionAdapter = connectionAdapter;
			this.Fconnection= conn;
			this.InitializeComponent();
			this.Icon = connectionAdapter.Icon;
		}

		public void ShowPreview()
		{
			if (Preview())
				this.ShowDialog();
		}

		private void btRefresh_Click(object sender, System.EventArgs e)
		{
			Preview();
		}

		/// <summary>
		/// Fills a new DataTable and binds it to the grid; on any exception it shows the message
		/// and returns false, so ShowPreview does not open the form.
		/// </summary>
		private bool Preview()
		{
			try
			{
				DataTable data = new DataTable();
				int numberOfRows = 0;
				// An empty box counts as 0. A positive count passes true and the count to
				// GetDataset, while 0 passes false and 0.
				if(!string.IsNullOrEmpty(this.nupdNumberRows.Text))
					numberOfRows = (int)nupdNumberRows.Value;
				Devart.Common.RowSource dataSet;
				if (numberOfRows > 0)
					dataSet = this.FconnectionAdapter.GetDataset(Fconnection, true, numberOfRows);
				else
				{
					numberOfRows = 0;
					dataSet = FconnectionAdapter.GetDataset(this.Fconnection, false, numberOfRows);
				}
				dataSet.GetData(data, 0, numberOfRows);
				// Clearing DataSource first drops the previous binding before the new table is
				// bound.
				this.dgwPreview.DataSource = null;
				this.dgwPreview.DataSource = data;
				return true;
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message, ComponentBase.FormatMessage(@"Devart {0} Source Editor", this.FconnectionAdapter.Component.GetConnectionLabel()), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}
		}

		/// <summary>
		/// Only drops the references; the connection is neither closed nor disposed here.
		/// </summary>
		private void PreviewForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			FconnectionAdapter = null;
			this.Fconnection = null;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PreviewForm));
            this.dgwPreview = new DataGridView();
            this.pnTop = new Panel();
            this.lbNumberOfRows = new Label();
            this.btclose = new Button();
            this.nupdNumberRows = new NumericUpDown();
            this.btRefresh = new Button();
            this.pnDataGrid = new Panel();
            ((ISupportInitialize)(this.dgwPreview)).BeginInit();
            this.pnTop.SuspendLayout();
            ((ISupportInitialize)(this.nupdNumberRows)).BeginInit();
            this.pnDataGrid.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgwPreview
            // 
            this.dgwPreview.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgwPreview.Dock = DockStyle.Fill;
            this.dgwPreview.Location = new Point(0, 0);
            this.dgwPreview.Name = "dgwPreview";
            this.dgwPreview.Size = new Size(642, 253);
            this.dgwPreview.TabIndex = 0;
            // 
            // pnTop
            // 
            this.pnTop.Controls.Add(this.lbNumberOfRows);
            this.pnTop.Controls.Add(this.btclose);
            this.pnTop.Controls.Add(this.nupdNumberRows);
            this.pnTop.Controls.Add(this.btRefresh);
            this.pnTop.Dock = DockStyle.Top;
            this.pnTop.Location = new Point(0, 0);
            this.pnTop.Name = "pnTop";
            this.pnTop.Size = new Size(642, 43);
            this.pnTop.TabIndex = 1;
            // 
            // lbNumberOfRows
            // 
            this.lbNumberOfRows.AutoSize = true;
            this.lbNumberOfRows.Location = new Point(13, 13);
            this.lbNumberOfRows.Name = "lbNumberOfRows";
            this.lbNumberOfRows.Size = new Size(92, 13);
            this.lbNumberOfRows.TabIndex = 1;
            this.lbNumberOfRows.Text = "&Number of Rows: ";
            // 
            // btclose
            // 
            this.btclose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btclose.DialogResult = DialogResult.Cancel;
            this.btclose.Location = new Point(553, 8);
            this.btclose.Name = "btclose";
            this.btclose.Size = new Size(75, 23);
            this.btclose.TabIndex = 4;
            this.btclose.Text = "Close";
            this.btclose.UseVisualStyleBackColor = true;
            // 
            // nupdNumberRows
            // 
            this.nupdNumberRows.Location = new Point(111, 11);
            this.nupdNumberRows.Maximum = new decimal(new int[] {
            int.MaxValue,
            0,
            0,
            0});
            this.nupdNumberRows.Name = "nupdNumberRows";
            this.nupdNumberRows.Size = new Size(72, 20);
            this.nupdNumberRows.TabIndex = 2;
            this.nupdNumberRows.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // btRefresh
            // 
            this.btRefresh.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btRefresh.Location = new Point(472, 8);
            this.btRefresh.Name = "btRefresh";
            this.btRefresh.Size = new Size(75, 23);
            this.btRefresh.TabIndex = 3;
            this.btRefresh.Text = "Refresh";
            this.btRefresh.UseVisualStyleBackColor = true;
            this.btRefresh.Click += new EventHandler(this.btRefresh_Click);
            // 
            // pnDataGrid
            // 
            this.pnDataGrid.Controls.Add(this.dgwPreview);
            this.pnDataGrid.Dock = DockStyle.Fill;
            this.pnDataGrid.Location = new Point(0, 43);
            this.pnDataGrid.Name = "pnDataGrid";
            this.pnDataGrid.Size = new Size(642, 253);
            this.pnDataGrid.TabIndex = 2;
            // 
            // PreviewForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btclose;
            this.ClientSize = new Size(642, 296);
            this.Controls.Add(this.pnDataGrid);
            this.Controls.Add(this.pnTop);
            this.MinimumSize = new Size(650, 323);
            this.Name = "PreviewForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Preview Data";
            this.FormClosed += new FormClosedEventHandler(this.PreviewForm_FormClosed);
            ((ISupportInitialize)(this.dgwPreview)).EndInit();
            this.pnTop.ResumeLayout(false);
            this.pnTop.PerformLayout();
            ((ISupportInitialize)(this.nupdNumberRows)).EndInit();
            this.pnDataGrid.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
	}
}
