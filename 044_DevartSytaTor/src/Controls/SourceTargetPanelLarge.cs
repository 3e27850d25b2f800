/*
 * Shows a source and a target side by side, each as stacked server, database and category labels
 * in its own nested table, with the source image, arrow and target image in fixed columns between
 * them. Text setters write a label and hide it when the value is null or empty. Category setters
 * look up an image through the category service and keep it in the picture box's Tag. The Paint
 * handler then draws that image centred in the box, level with the matching category label.
 * InitializeComponent must run before any label is touched.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell;
using PureDrawing = System.Drawing;
using Devart.SytaTor.Controls;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using Devart.Shell.Controls;

namespace Devart.SytaTor.Controls
{
  public class SourceTargetPanelLarge: ScalableControl
  {
    private IContainer components;
    private LabelControl lbSourceDb;
    private LabelControl lbSourceServer;
    private LabelControl lbTargetDb;
    private LabelControl lbTargetServer;
	private LabelControl lbTargetCategory;
    private TableLayoutPanel pnLayout;
    private PictureBox pbSource;
    private PictureBox pbTarget;
    private PictureBox pbArrow;
    private TableLayoutPanel tlpTarget;
    private TableLayoutPanel tlpSource;
    private LabelControl lbSourceCategory;
	private SourceTargetPanelCategoryPainter categoryPainter;

    public SourceTargetPanelLarge()
    {
      this.InitializeComponent();
      AppearanceObject appearance = this.lbSourceDb.Appearance;
      AppearanceObject appearanceObject = this.lbTargetDb.Appearance;
      Font fontUiBold;
      Font font1;
      // The chained assignment gives both category labels the bold UI font, and the next two lines
      // give the same font to both database labels.
      this.lbSourceCategory.Appearance.Font = font1 = this.lbTargetCategory.Appearance.Font = fontUiBold = VisualStyleConstants.FontUIBold;
      appearanceObject.Font = font1;
      appearance.Font = font1;
      base.ScaleControls = false;
	  categoryPainter = new SourceTargetPanelCategoryPainter();
    }

	public bool SynchronizationDirection
	{
		set
		{
			// True and false pick two different 32×32 images from the shared image service.
			this.pbArrow.Image = ServiceManager.Images.GetImage(value ? 837 : 838, 32, 32);
		}
	}

    public Image ArrowImage
    {
      set { this.pbArrow.Image = value; }
    }

    public string SourceDatabase
    {
      get { return this.lbSourceDb.Text; }
      set { 
        this.lbSourceDb.Text = value;
        // An empty value hides the label rather than leaving a blank line.
        this.lbSourceDb.Visible = !string.IsNullOrEmpty(value);
      }
    }

    public string SourceServer
    {
      get { return this.lbSourceServer.Text; }
      set
      {
        this.lbSourceServer.Text = value;
        this.lbSourceServer.Visible = !string.IsNullOrEmpty(value);
      }
    }

    public ICategory SourceCategory
    {
      set { UpdateCategoryLabelAndImage(value, lbSourceCategory, pbSource); }
    }

    public Image SourceImage
    {
      set { this.pbSource.Image = value; }
    }

    public string TargetDatabase
    {
      get { return this.lbTargetDb.Text; }
      set {
        this.lbTargetDb.Text = value;
        this.lbTargetDb.Visible = !string.IsNullOrEmpty(value);
      }
    }

    public string TargetServer
    {
      get { return this.lbTargetServer.Text; }
      set {
        this.lbTargetServer.Text = value;
        this.lbTargetServer.Visible = !string.IsNullOrEmpty(value);
      }
    }

    public ICategory TargetCategory
    {
      set { UpdateCategoryLabelAndImage(value, lbTargetCategory, pbTarget); }      
    }

    public Image TargetImage
    {
      set { this.pbTarget.Image = value; }
    }

    /// <summary>
    /// If the category service is missing or the category is null, this clears the label text and
    /// the Tag; otherwise the label becomes "(Name)", e.g. "(X)". The image goes in Tag, not Image,
    /// so the PictureBox never draws it itself. Invalidate makes Category_Paint redraw it.
    /// </summary>
    private void UpdateCategoryLabelAndImage(ICategory category, LabelControl label, PictureBox imageBox)
    {
      ICategoryService categoryService = ServiceManager.TryGetService<ICategoryService>();

      if (categoryService != null && category != null)
      {
        ICategoryImageProvider provider = categoryService.GetCategoryImageProviderByCategory(category.Id);
        imageBox.Tag = provider.GetImage(category);
        label.Text = "(" + category.Name + ")";
      }
      else
      {
        label.Text = string.Empty;
        imageBox.Tag = null;
      }
      label.Visible = !string.IsNullOrEmpty(label.Text);
      imageBox.Invalidate();
    }

    private void Category_Paint(object sender, PaintEventArgs e)
    {
      bool isSourceCategory = sender == pbSource;
      PictureBox box = sender as PictureBox;
      // A Tag that is null or not a Bitmap draws nothing.
      PureDrawing.Bitmap categoryImage = box.Tag as PureDrawing.Bitmap;
      if (categoryImage != null)
      {
        int y = 0;
        if (isSourceCategory)
        {
          // The nested table and the picture box share pnLayout as parent, and the box sits at top
          // 0, so this is already in box coordinates. Example: 5 + 40 + (20 − 16) / 2 = 47.
          y = tlpSource.Top + lbSourceCategory.Top + (lbSourceCategory.Height - categoryImage.Height) / 2;
        }
        else
        {
          y = tlpTarget.Top + lbTargetCategory.Top + (lbTargetCategory.Height - categoryImage.Height) / 2;
        }
        categoryPainter.DrawCategory(e.Graphics, categoryImage, box.Bounds, y);
      }

    }

    protected override void Dispose(bool disposing)
    {
      // Disposes the designer container only on an explicit dispose, then lets the base class
      // clean up.
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    public class SourceTargetPanelCategoryPainter
    {
      public void DrawCategory(Graphics g, PureDrawing.Bitmap categoryImage, Rectangle bounds, int categoryY)
      {
        if (categoryImage != null)
        {
          // Only the width of bounds is used. Example: a 60-wide box and a 16-wide image give x =
          // 22.
          int x = (bounds.Width - categoryImage.Width) / 2;
          int y = categoryY;
          g.DrawImage(categoryImage, x, y);
        }
      }
    }


    /// <summary>
    /// The outer table has two 50% text columns around fixed 60/50/60 columns for source image,
    /// arrow and target image. Both category boxes route their Paint event to Category_Paint.
    /// </summary>
    private void InitializeComponent()
    {
      this.lbSourceDb = new LabelControl();
      this.lbSourceServer = new LabelControl();
      this.lbTargetDb = new LabelControl();
      this.lbTargetServer = new LabelControl();
      this.lbTargetCategory = new DevExpress.XtraEditors.LabelControl();
      this.pnLayout = new System.Windows.Forms.TableLayoutPanel();
      this.tlpTarget = new System.Windows.Forms.TableLayoutPanel();
      this.tlpSource = new System.Windows.Forms.TableLayoutPanel();
      this.lbSourceCategory = new DevExpress.XtraEditors.LabelControl();
      this.pbTarget = new System.Windows.Forms.PictureBox();
      this.pbSource = new System.Windows.Forms.PictureBox();
      this.pbArrow = new System.Windows.Forms.PictureBox();
      this.pnLayout.SuspendLayout();
      this.tlpTarget.SuspendLayout();
      this.tlpSource.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pbTarget)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pbSource)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pbArrow)).BeginInit();
      this.SuspendLayout();
      // 
      // lbSourceDb
      // 
      this.lbSourceDb.Anchor = ((AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.lbSourceDb.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
      this.lbSourceDb.AutoEllipsis = true;
      this.lbSourceDb.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
      this.lbSourceDb.Location = new System.Drawing.Point(0, 20);
      this.lbSourceDb.Margin = new Padding(0);
      this.lbSourceDb.Name = "lbSourceDb";
      this.lbSourceDb.Size = new System.Drawing.Size(185, 20);
      this.lbSourceDb.TabIndex = 0;
      // 
      // lbSourceServer
      // 
      this.lbSourceServer.AllowHtmlString = true;
      this.lbSourceServer.Anchor = ((AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.lbSourceServer.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
      this.lbSourceServer.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
      this.lbSourceServer.AutoEllipsis = true;
      this.lbSourceServer.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
      this.lbSourceServer.Location = new System.Drawing.Point(0, 0);
      this.lbSourceServer.Margin = new Padding(0);
      this.lbSourceServer.Name = "lbSourceServer";
      this.lbSourceServer.Size = new System.Drawing.Size(185, 20);
      this.lbSourceServer.TabIndex = 1;
      // 
      // lbTargetDb
      // 
      this.lbTargetDb.Anchor = ((AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.lbTargetDb.AutoEllipsis = true;
      this.lbTargetDb.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
      this.lbTargetDb.Location = new System.Drawing.Point(0, 20);
      this.lbTargetDb.Margin = new Padding(0);
      this.lbTargetDb.Name = "lbTargetDb";
      this.lbTargetDb.Size = new System.Drawing.Size(186, 20);
      this.lbTargetDb.TabIndex = 0;
      // 
      // lbTargetServer
      // 
      this.lbTargetServer.AllowHtmlString = true;
      this.lbTargetServer.Anchor = ((AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.lbTargetServer.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
      this.lbTargetServer.AutoEllipsis = true;
      this.lbTargetServer.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
      this.lbTargetServer.Location = new System.Drawing.Point(0, 0);
      this.lbTargetServer.Margin = new Padding(0);
      this.lbTargetServer.Name = "lbTargetServer";
      this.lbTargetServer.Size = new System.Drawing.Size(186, 20);
      this.lbTargetServer.TabIndex = 1;
      // 
      // lbTargetCategory
      // 
      this.lbTargetCategory.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right)));
      this.lbTargetCategory.Appearance.ImageAlign = ContentAlignment.MiddleLeft;
      this.lbTargetCategory.AutoEllipsis = true;
      this.lbTargetCategory.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
      this.lbTargetCategory.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
      this.lbTargetCategory.Location = new System.Drawing.Point(0, 40);
      this.lbTargetCategory.Margin = new Padding(0);
      this.lbTargetCategory.Name = "lbTargetCategory";
      this.lbTargetCategory.Size = new System.Drawing.Size(186, 20);
      this.lbTargetCategory.TabIndex = 2;
      // 
      // pnLayout
      // 
      this.pnLayout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.pnLayout.ColumnCount = 5;
      this.pnLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.pnLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 60F));
      this.pnLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 50F));
      this.pnLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 60F));
      this.pnLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.pnLayout.Controls.Add(this.tlpSource, 0, 0);
      this.pnLayout.Controls.Add(this.pbTarget, 3, 0);
      this.pnLayout.Controls.Add(this.pbSource, 1, 0);
      this.pnLayout.Controls.Add(this.pbArrow, 2, 0);
      this.pnLayout.Controls.Add(this.tlpTarget, 4, 0);
      this.pnLayout.Dock = DockStyle.Fill;
      this.pnLayout.Location = new System.Drawing.Point(0, 0);
      this.pnLayout.Margin = new Padding(0);
      this.pnLayout.Name = "pnLayout";
      this.pnLayout.RowCount = 1;
      this.pnLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.pnLayout.Size = new System.Drawing.Size(573, 70);
      this.pnLayout.TabIndex = 0;
      // 
      // tlpTarget
      // 
      this.tlpTarget.Anchor = ((AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.tlpTarget.AutoSize = true;
      this.tlpTarget.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.tlpTarget.ColumnCount = 1;
      this.tlpTarget.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tlpTarget.Controls.Add(this.lbTargetCategory, 0, 2);
      this.tlpTarget.Controls.Add(this.lbTargetServer, 0, 0);
      this.tlpTarget.Controls.Add(this.lbTargetDb, 0, 1);
      this.tlpTarget.Location = new System.Drawing.Point(379, 5);
      this.tlpTarget.Margin = new Padding(8, 0, 8, 0);
      this.tlpTarget.Name = "tlpTarget";
      this.tlpTarget.RowCount = 3;
      this.tlpTarget.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tlpTarget.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tlpTarget.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tlpTarget.Size = new System.Drawing.Size(186, 60);
      this.tlpTarget.TabIndex = 3;
      // 
      // tlpSource
      // 
      this.tlpSource.Anchor = ((AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.tlpSource.AutoSize = true;
      this.tlpSource.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.tlpSource.ColumnCount = 1;
      this.tlpSource.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tlpSource.Controls.Add(this.lbSourceDb, 0, 1);
      this.tlpSource.Controls.Add(this.lbSourceServer, 0, 0);
      this.tlpSource.Controls.Add(this.lbSourceCategory, 0, 2);
      this.tlpSource.Location = new System.Drawing.Point(8, 5);
      this.tlpSource.Margin = new Padding(8, 0, 8, 0);
      this.tlpSource.Name = "tlpSource";
      this.tlpSource.RowCount = 3;
      this.tlpSource.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tlpSource.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tlpSource.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tlpSource.Size = new System.Drawing.Size(185, 60);
      this.tlpSource.TabIndex = 4;
      // 
      // lbSourceCategory
      // 
      this.lbSourceCategory.Anchor = ((AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.lbSourceCategory.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
      this.lbSourceCategory.AutoEllipsis = true;
      this.lbSourceCategory.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
      this.lbSourceCategory.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.RightCenter;
      this.lbSourceCategory.Location = new System.Drawing.Point(0, 40);
      this.lbSourceCategory.Margin = new Padding(0);
      this.lbSourceCategory.Name = "lbSourceCategory";
      this.lbSourceCategory.Size = new System.Drawing.Size(185, 20);
      this.lbSourceCategory.TabIndex = 2;
      // 
      // pbTarget
      // 
      this.pbTarget.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pbTarget.Enabled = false;
      this.pbTarget.Location = new System.Drawing.Point(311, 0);
      this.pbTarget.Margin = new Padding(0);
      this.pbTarget.Name = "pbTarget";
      this.pbTarget.Size = new System.Drawing.Size(60, 70);
      this.pbTarget.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
      this.pbTarget.TabIndex = 3;
      this.pbTarget.TabStop = false;
      this.pbTarget.Paint += new PaintEventHandler(Category_Paint);
      // 
      // pbSource
      // 
      this.pbSource.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pbSource.Enabled = false;
      this.pbSource.Location = new System.Drawing.Point(201, 0);
      this.pbSource.Margin = new Padding(0);
      this.pbSource.Name = "pbSource";
      this.pbSource.Size = new System.Drawing.Size(60, 70);
      this.pbSource.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
      this.pbSource.TabIndex = 2;
      this.pbSource.TabStop = false;
      this.pbSource.Paint += new PaintEventHandler(Category_Paint);
      // 
      // pbArrow
      // 
      this.pbArrow.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pbArrow.Enabled = false;
      this.pbArrow.ImageLocation = "";
      this.pbArrow.Location = new System.Drawing.Point(261, 0);
      this.pbArrow.Margin = new Padding(0);
      this.pbArrow.Name = "pbArrow";
      this.pbArrow.Size = new System.Drawing.Size(50, 70);
      this.pbArrow.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
      this.pbArrow.TabIndex = 4;
      this.pbArrow.TabStop = false;
      // 
      // SourceTargetPanelLarge
      // 
      this.Controls.Add(this.pnLayout);
      this.Margin = new Padding(4);
      this.Name = "SourceTargetPanelLarge";
      this.Size = new System.Drawing.Size(573, 70);
      this.pnLayout.ResumeLayout(false);
      this.pnLayout.PerformLayout();
      this.tlpTarget.ResumeLayout(false);
      this.tlpSource.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.pbTarget)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pbSource)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pbArrow)).EndInit();
      this.ResumeLayout(false);
    }
  }
}
