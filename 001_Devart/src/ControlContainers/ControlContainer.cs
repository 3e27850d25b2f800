/*
 * Holds a list of controls and a size. Width and height are read and written separately through
 * getter/setter pairs, while the Size property reads or replaces the whole value. Both paths use
 * the same size field, so a change through one shows up in the other.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace ControlContainers
{
    class ControlContainer
    {
        private readonly List<Control> controls = new List<Control>();
        private Size size;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ControlContainer()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetWidth()
        {
            return size.Width;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetWidth(int value)
        {
            size.Width = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetHeight()
        {
            return size.Height;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetHeight(int value)
        {
            size.Height = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<Control> GetControls()
        {
            // Returns the live list, not a copy, so callers add or remove controls on it directly;
            // being readonly, the field always refers to the same list.
            return controls;
        }

        public Size Size
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Size is a struct, so this returns a copy; setting Width on the result leaves the
                // container unchanged, so use SetWidth or assign Size instead.
                return size;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                size = value;
            }
        }
    }
}
