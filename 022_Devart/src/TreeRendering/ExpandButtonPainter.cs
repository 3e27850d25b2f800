/*
 * Draws the tree's expand and collapse button as a fixed 11-pixel image centered in the cell, and
 * inherits key and click handling from ExpandCollapseBehavior. The static constructor loads one
 * bitmap strip from an embedded resource. It splits the strip into 11-by-11 images, with magenta
 * drawn as transparent. The first image is drawn for expanded nodes, the second for collapsed
 * ones.
 */
using Devart.Shell;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using emfZ4HcY7ZkaWqBkaqa;
using y4sLqmcalHENWi6F8YU;
using TreeInteraction;

namespace TreeRendering
{
  internal class ExpandButtonPainter : ExpandCollapseBehavior
  {
    private const int TREE_BUTTON_SIZE = 11;

    private static System.Windows.Forms.ImageList treeButtonImageList;

    static ExpandButtonPainter()
    {
      System.Reflection.Assembly asm = System.Reflection.Assembly.GetAssembly(typeof(ExpandButtonPainter));
      // The resource name must match the embedded bitmap, or the type fails to initialize and no
      // button can be painted.
      System.IO.Stream stream = asm.GetManifestResourceStream("Controls.TreeTableControl.Images.GroupButtons.bmp");
      System.Drawing.Image treeButtons = System.Drawing.Image.FromStream(stream);
      treeButtonImageList = new System.Windows.Forms.ImageList();
      treeButtonImageList.ImageSize = new System.Drawing.Size(TREE_BUTTON_SIZE, TREE_BUTTON_SIZE);
      treeButtonImageList.TransparentColor = System.Drawing.Color.Magenta;
      // AddStrip cuts the strip into images of the width set above, so the order inside the bitmap
      // decides the image indexes.
      treeButtonImageList.Images.AddStrip(treeButtons);
    }

    public override int GetWidth(System.Drawing.Graphics graphics, CellMeasureArgs args)
    {
      return TREE_BUTTON_SIZE;
    }

    public override void Paint(CellPaintArgs args)
    {
      System.Drawing.Point location = GetCenteredLocation(args.Bounds, TREE_BUTTON_SIZE, TREE_BUTTON_SIZE);
      // Index 0 is used when the node is expanded, and index 1 when it is collapsed.
      System.Drawing.Image image = treeButtonImageList.Images[args.Node.IsExpanded ? 0 : 1];
      args.Graphics.DrawImage(image, location);
    }
  }
}
