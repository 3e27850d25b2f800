/*
 * Holds a small and a large image together as one value.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Microsoft.Win32;
using Devart.Ole.UndoManager;

namespace Devart.Shell
{
  struct ImagePair
  {
    public Image SmallImage;
    public Image LargeImage;
  }
}
