/*
 * Gathers internal callback signatures, layout arranger contracts and plain data structs for
 * native interop. The two delegates work on hierarchy nodes under an async UI operation: one loads
 * a parent's children and returns them as a list, the other refreshes a single node. The structs
 * hold no logic, and C# lays out struct fields sequentially by default, so their field order and
 * widths must stay as declared to match the native memory they map.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Devart.Shell;

namespace Devart.SytaTor.UI.Internal
{
    /// <summary>
    /// Returns the loaded child list; because errorAction is passed by ref, a handler can change it
    /// and the caller sees the new value after the call.
    /// </summary>
    internal delegate IList LoadChildNodesHandler(IAsyncUIOperation operation, INode parentNode, bool recursive, bool rootBranch, ref HierarchyErrorAction errorAction);

    internal delegate void RefreshNodeHandler(IAsyncUIOperation operation, INode node, bool force);

    internal interface ITableLayoutPanelArranger
    {
        void Arrange(TableLayoutPanel panel, int column, int row);
    }

    internal interface IFlowLayoutPanelArranger
    {
        void Arrange(FlowLayoutPanel panel);
    }

    internal struct WINDOWPOS
    {
        public IntPtr hwnd;
        public IntPtr hwndInsertAfter;
        public int x;
        public int y;
        public int cx;
        public int cy;
        public uint flags;
    }

    internal struct SIZE
    {
        public int cx;
        public int cy;
    }

    internal struct POINT
    {
        public int x;
        public int y;
    }

    internal struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    internal struct NCCALCSIZE_PARAMS
    {
        public RECT rect0;
        public RECT rect1;
        public RECT rect2;
        public int lppos;
    }

    internal struct MSG
    {
        public IntPtr hwnd;
        public int message;
        public IntPtr wParam;
        public IntPtr lParam;
        public int time;
        public int ptX;
        public int ptY;
    }

    internal struct TRACKMOUSEEVENT
    {
        public uint cbSize;
        public uint dwFlags;
        public IntPtr hwndTrack;
        public uint dwHoverTime;
    }

    /// <summary>
    /// Pack = 1 keeps the four byte fields with no padding, giving a 4-byte struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct BLENDFUNCTION
    {
        public byte BlendOp;
        public byte BlendFlags;
        public byte SourceConstantAlpha;
        public byte AlphaFormat;
    }

    internal struct ColorMasks
    {
        public uint Red;
        public uint Green;
        public uint Blue;
    }

    internal struct DrawItemInfo
    {
        public IntPtr Handle;
        public int State;
        public Rectangle Bounds;
        public int Index;
        public int Level;
        public int Indent;
        public int Offset;
        public int Width;
        public int Height;
        public int Spacing;
        public int Padding;
        public int Margin;
        public int Style;
    }
}
