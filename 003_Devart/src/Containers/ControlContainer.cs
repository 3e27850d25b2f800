/*
 * Holds a list of controls and a size; the width and height can be read or written either through
 * the Size property or through the separate getter and setter methods.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Containers
{
  internal class ControlContainer
  {
    private readonly List<Control> controls = new List<Control>();
    private Size size;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ControlContainer()
    {
    }

    public Size Size
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get => this.size;
      [MethodImpl(MethodImplOptions.NoInlining)] set => this.size = value;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public int GetWidth() => this.size.Width;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetWidth(int a) => this.size.Width = a;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public int GetHeight() => this.size.Height;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetHeight(int a) => this.size.Height = a;

    /// <summary>
    /// Returns the live list rather than a copy, so callers that add or remove controls change this
    /// container's contents.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public List<Control> GetControls() => this.controls;
  }
}
