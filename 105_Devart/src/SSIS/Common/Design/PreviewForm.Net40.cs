/*
 * Shows a dialog that previews source rows in a grid. ShowPreview fills the grid first and opens
 * the dialog only if that fill worked. Refresh fills the grid again using the current "Number of
 * Rows" value. Each fill gets an adapter from the editor for the stored connection, loads one page
 * into a new DataTable and binds it. Errors are shown in a message box. When the form closes, it
 * drops its references to the editor and the connection.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

namespace Devart.SSIS.Common.Design
{
  internal class PreviewForm : Form
  {
    private ComponentEditor designTimeHelper;
    private IDbConnection connection;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.DataGridView dgwPreview;
    private System.Windows.Forms.Panel pnTop;
    private System.Windows.Forms.NumericUpDown nupdNumberRows;
    private System.Windows.Forms.Button btRefresh;
    private System.Windows.Forms.Label lbNumberOfRows;
    private System.Windows.Forms.Button btclose;
    private System.Windows.Forms.Panel pnDataGrid;

    public PreviewForm(ComponentEditor designTimeHelper, IDbConnection connection)
    {
      this.designTimeHelper = designTimeHelper;
      this.connection = connection;

      InitializeComponent();

      Icon = designTimeHelper.Icon;
    }

    public void ShowPreview()
    {
      if (PopulateGrid())
        ShowDialog();
    }

    private void btRefresh_Click(Object sender, EventArgs e)
    {
      PopulateGrid();
    }

    /// <summary>
    /// A row count above zero asks the editor for a limited adapter with that count. An empty box
    /// or 0 asks for the other kind of adapter and passes 0 to FillPage. Returns false after any
    /// exception, once the message has been shown.
    /// </summary>
    private bool PopulateGrid()
    {
      try
      {
        DataTable dTable = new DataTable();
        int recordCount = 0;
        if (!string.IsNullOrEmpty(nupdNumberRows.Text))
          recordCount = (int)nupdNumberRows.Value;

        Devart.Common.DataAdapterCore da;

        if (recordCount > 0)
          da = designTimeHelper.GetAdapter(connection, true, recordCount);

        else
        {
          recordCount = 0;
          da = designTimeHelper.GetAdapter(connection, false, recordCount);
        }

        da.FillPage(dTable, 0, recordCount);

        // Clearing the source first drops the previous table's binding and its generated columns
        // before the new table is bound.
        dgwPreview.DataSource = null;
        dgwPreview.DataSource = dTable;

        return true;
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, ComponentDescriptor.FormatMessage("Devart {0} Source Editor", designTimeHelper.Provider.GetShortName()), 
          MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      return false;
    }

    /// <summary>
    /// Releases the editor and connection so the closed form does not keep them referenced.
    /// </summary>
    private void PreviewForm_FormClosed(object sender, FormClosedEventArgs e)
    {
      designTimeHelper = null;
      connection = null;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
        components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// The row box defaults to 100 and allows up to Int32.MaxValue. Close is the CancelButton, so
    /// Escape also dismisses the dialog.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreviewForm));
      this.dgwPreview = new System.Windows.Forms.DataGridView();
      this.pnTop = new System.Windows.Forms.Panel();
      this.lbNumberOfRows = new System.Windows.Forms.Label();
      this.btclose = new System.Windows.Forms.Button();
      this.nupdNumberRows = new System.Windows.Forms.NumericUpDown();
      this.btRefresh = new System.Windows.Forms.Button();
      this.pnDataGrid = new System.Windows.Forms.Panel();
      ((System.ComponentModel.ISupportInitialize)(this.dgwPreview)).BeginInit();
      this.pnTop.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.nupdNumberRows)).BeginInit();
      this.pnDataGrid.SuspendLayout();
      this.SuspendLayout();
      // 
      // dgwPreview
      // 
      this.dgwPreview.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dgwPreview.Dock = System.Windows.Forms.DockStyle.Fill;
      this.dgwPreview.Location = new System.Drawing.Point(0, 0);
      this.dgwPreview.Name = "dgwPreview";
      this.dgwPreview.Size = new System.Drawing.Size(642, 253);
      this.dgwPreview.TabIndex = 0;
      // 
      // pnTop
      // 
      this.pnTop.Controls.Add(this.lbNumberOfRows);
      this.pnTop.Controls.Add(this.btclose);
      this.pnTop.Controls.Add(this.nupdNumberRows);
      this.pnTop.Controls.Add(this.btRefresh);
      this.pnTop.Dock = System.Windows.Forms.DockStyle.Top;
      this.pnTop.Location = new System.Drawing.Point(0, 0);
      this.pnTop.Name = "pnTop";
      this.pnTop.Size = new System.Drawing.Size(642, 43);
      this.pnTop.TabIndex = 1;
      // 
      // lbNumberOfRows
      // 
      this.lbNumberOfRows.AutoSize = true;
      this.lbNumberOfRows.Location = new System.Drawing.Point(13, 13);
      this.lbNumberOfRows.Name = "lbNumberOfRows";
      this.lbNumberOfRows.Size = new System.Drawing.Size(92, 13);
      this.lbNumberOfRows.TabIndex = 1;
      this.lbNumberOfRows.Text = "&Number of Rows: ";
      // 
      // btclose
      // 
      this.btclose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btclose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btclose.Location = new System.Drawing.Point(553, 8);
      this.btclose.Name = "btclose";
      this.btclose.Size = new System.Drawing.Size(75, 23);
      this.btclose.TabIndex = 4;
      this.btclose.Text = "Close";
      this.btclose.UseVisualStyleBackColor = true;
      // 
      // nupdNumberRows
      // 
      this.nupdNumberRows.Location = new System.Drawing.Point(111, 11);
      this.nupdNumberRows.Maximum = new decimal(new int[] { 2147483647, 0, 0, 0 });
      this.nupdNumberRows.Name = "nupdNumberRows";
      this.nupdNumberRows.Size = new System.Drawing.Size(72, 20);
      this.nupdNumberRows.TabIndex = 2;
      this.nupdNumberRows.Value = new decimal(new int[] { 100, 0, 0, 0 });
      // 
      // btRefresh
      // 
      this.btRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btRefresh.Location = new System.Drawing.Point(472, 8);
      this.btRefresh.Name = "btRefresh";
      this.btRefresh.Size = new System.Drawing.Size(75, 23);
      this.btRefresh.TabIndex = 3;
      this.btRefresh.Text = "Refresh";
      this.btRefresh.UseVisualStyleBackColor = true;
      this.btRefresh.Click += new System.EventHandler(this.btRefresh_Click);
      // 
      // pnDataGrid
      // 
      this.pnDataGrid.Controls.Add(this.dgwPreview);
      this.pnDataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pnDataGrid.Location = new System.Drawing.Point(0, 43);
      this.pnDataGrid.Name = "pnDataGrid";
      this.pnDataGrid.Size = new System.Drawing.Size(642, 253);
      this.pnDataGrid.TabIndex = 2;
      // 
      // PreviewForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.btclose;
      this.ClientSize = new System.Drawing.Size(642, 296);
      this.Controls.Add(this.pnDataGrid);
      this.Controls.Add(this.pnTop);
      this.MinimumSize = new System.Drawing.Size(650, 323);
      this.Name = "PreviewForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Preview Data";
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.PreviewForm_FormClosed);
      ((System.ComponentModel.ISupportInitialize)(this.dgwPreview)).EndInit();
      this.pnTop.ResumeLayout(false);
      this.pnTop.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.nupdNumberRows)).EndInit();
      this.pnDataGrid.ResumeLayout(false);
      this.ResumeLayout(false);
    }
  }
}
