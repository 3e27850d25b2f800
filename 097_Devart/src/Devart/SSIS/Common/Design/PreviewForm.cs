/*
 * A modal dialog that fills a grid with rows read over a given database connection through the
 * editor, and lets the user set the row count and reload. ShowPreview loads first and opens the
 * dialog only if that load succeeds. The Refresh button repeats the same load with the current
 * count. When the form closes it drops its editor and connection references.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.SSIS.Common.Design
{
	internal class PreviewForm : Form
	{
		public PreviewForm(ComponentDesignEditor editor, IDbConnection connection)
		{
			this.editor = editor;
			this.connection = connection;
			this.InitializeComponent();
			base.Icon = editor.Icon;
		}

		public void ShowPreview()
		{
			if (this.LoadData())
			{
				base.ShowDialog();
			}
		}

		private void OnRefreshClick(object sender, EventArgs e)
		{
			this.LoadData();
		}

		private bool LoadData()
		{
			try
			{
				DataTable table = new DataTable();
				int rowCount = 0;
				// The count stays 0 when the box is empty or set to 0. The control starts at 100
				// and allows up to int.MaxValue, so the cast to int cannot overflow.
				if (!string.IsNullOrEmpty(this.nupdNumberRows.Text) && (int)this.nupdNumberRows.Value > 0)
				{
					rowCount = (int)this.nupdNumberRows.Value;
				}
				this.editor.ft(this.connection).a(table, 0, rowCount);
				// The old table is unbound before the new one is bound.
				this.dgwPreview.DataSource = null;
				this.dgwPreview.DataSource = table;
				return true;
			}
			catch (Exception ex)
			{
				// Any failure is shown in a message box and returns false, so ShowPreview then
				// skips opening the dialog.
				MessageBox.Show(ex.Message, ComponentBase.a("Devart {0} Source Editor", this.editor.cnh.fa()), MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			return false;
		}

		private void OnFormClosed(object sender, FormClosedEventArgs e)
		{
			// The form does not close or dispose the connection; it only stops referring to it.
			this.editor = null;
			this.connection = null;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(PreviewForm));
			this.dgwPreview = new DataGridView();
			this.pnTop = new Panel();
			this.lbNumberOfRows = new Label();
			this.btClose = new Button();
			this.nupdNumberRows = new NumericUpDown();
			this.btRefresh = new Button();
			this.pnDataGrid = new Panel();
			((ISupportInitialize)this.dgwPreview).BeginInit();
			this.pnTop.SuspendLayout();
			((ISupportInitialize)this.nupdNumberRows).BeginInit();
			this.pnDataGrid.SuspendLayout();
			base.SuspendLayout();
			this.dgwPreview.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgwPreview.Dock = DockStyle.Fill;
			this.dgwPreview.Location = new Point(0, 0);
			this.dgwPreview.Name = "dgwPreview";
			this.dgwPreview.Size = new Size(642, 253);
			this.dgwPreview.TabIndex = 0;
			this.pnTop.Controls.Add(this.lbNumberOfRows);
			this.pnTop.Controls.Add(this.btClose);
			this.pnTop.Controls.Add(this.nupdNumberRows);
			this.pnTop.Controls.Add(this.btRefresh);
			this.pnTop.Dock = DockStyle.Top;
			this.pnTop.Location = new Point(0, 0);
			this.pnTop.Name = "pnTop";
			this.pnTop.Size = new Size(642, 43);
			this.pnTop.TabIndex = 1;
			this.lbNumberOfRows.AutoSize = true;
			this.lbNumberOfRows.Location = new Point(13, 13);
			this.lbNumberOfRows.Name = "lbNumberOfRows";
			this.lbNumberOfRows.Size = new Size(92, 13);
			this.lbNumberOfRows.TabIndex = 1;
			this.lbNumberOfRows.Text = "&Number of Rows: ";
			this.btClose.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.btClose.DialogResult = DialogResult.Cancel;
			this.btClose.Location = new Point(553, 8);
			this.btClose.Name = "btclose";
			this.btClose.Size = new Size(75, 23);
			this.btClose.TabIndex = 4;
			this.btClose.Text = "Close";
			this.btClose.UseVisualStyleBackColor = true;
			this.nupdNumberRows.Location = new Point(111, 11);
			this.nupdNumberRows.Maximum = new decimal(new int[]
			{
				2147483647,
				0,
				0,
				0
			});
			this.nupdNumberRows.Name = "nupdNumberRows";
			this.nupdNumberRows.Size = new Size(72, 20);
			this.nupdNumberRows.TabIndex = 2;
			this.nupdNumberRows.Value = new decimal(new int[]
			{
				100,
				0,
				0,
				0
			});
			this.btRefresh.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.btRefresh.Location = new Point(472, 8);
			this.btRefresh.Name = "btRefresh";
			this.btRefresh.Size = new Size(75, 23);
			this.btRefresh.TabIndex = 3;
			this.btRefresh.Text = "Refresh";
			this.btRefresh.UseVisualStyleBackColor = true;
			this.btRefresh.Click += this.OnRefreshClick;
			this.pnDataGrid.Controls.Add(this.dgwPreview);
			this.pnDataGrid.Dock = DockStyle.Fill;
			this.pnDataGrid.Location = new Point(0, 43);
			this.pnDataGrid.Name = "pnDataGrid";
			this.pnDataGrid.Size = new Size(642, 253);
			this.pnDataGrid.TabIndex = 2;
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			base.CancelButton = this.btClose;
			base.ClientSize = new Size(642, 296);
			base.Controls.Add(this.pnDataGrid);
			base.Controls.Add(this.pnTop);
			base.MinimumSize = new Size(650, 323);
			base.Name = "PreviewForm";
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Preview Data";
			base.FormClosed += this.OnFormClosed;
			((ISupportInitialize)this.dgwPreview).EndInit();
			this.pnTop.ResumeLayout(false);
			this.pnTop.PerformLayout();
			((ISupportInitialize)this.nupdNumberRows).EndInit();
			this.pnDataGrid.ResumeLayout(false);
			base.ResumeLayout(false);
		}

		private ComponentDesignEditor editor;

		private IDbConnection connection;

		private IContainer components;

		private DataGridView dgwPreview;

		private Panel pnTop;

		private NumericUpDown nupdNumberRows;

		private Button btRefresh;

		private Label lbNumberOfRows;

		private Button btClose;

		private Panel pnDataGrid;
	}
}
