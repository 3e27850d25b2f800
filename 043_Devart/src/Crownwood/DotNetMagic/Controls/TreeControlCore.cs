/*
 * Declares the public delegate signatures and option enums that the tree control's events and
 * properties use. Each delegate passes the raising TreeControl first, then the event data; the
 * drag-drop delegate also passes the target Node before the DragEventArgs. No enum here sets
 * explicit values, so each member's number is its position counted from zero.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Common;
using Crownwood.DotNetMagic.Win32;
using Crownwood.DotNetMagic.Controls;


namespace Crownwood.DotNetMagic.Controls
{
    public delegate void LabelControlEventHandler(TreeControl tc, LabelControlEventArgs e);

    public delegate void LabelEditEventHandler(TreeControl tc, LabelEditEventArgs e);

    /// <summary>
    /// The Node is passed separately from the standard DragEventArgs, so handlers get the node
    /// under the drag without hit-testing.
    /// </summary>
    public delegate void NodeDragDropEventHandler(TreeControl tc, Node n, DragEventArgs e);

    public delegate void NodeEventHandler(TreeControl tc, NodeEventArgs e);

    public delegate void StartDragEventHandler(TreeControl tc, StartDragEventArgs e);

    public enum OfficeStyle
    {
        SoftWhite,
        LightWhite,
        DarkWhite,
        SoftEnhanced,
        LightEnhanced,
        DarkEnhanced,
        Light,
        Dark
    }

    public enum ScrollVisibility
    {
        Never,
        Always,
        WhenNeeded
    }

    public enum Indicators
    {
        None,
        AtRoot,
        AtGroup
    }

    public enum LineBoxVisibility
    {
        Nowhere,
        OnlyAtRoot,
        OnlyBelowRoot,
        Everywhere
    }

    public enum LineDashStyle
    {
        Solid,
        Dot,
        Dash
    }

    public enum TreeGradientColoring
    {
        VeryLightToColor,
        LightToColor,
        LightToDark,
        LightToVeryDark,
        VeryLightToVeryDark
    }

    public enum NodeCheckStates
    {
        None,
        TwoStateCheck,
        ThreeStateCheck,
        Radio,
        Inherit
    }

    public enum ViewControllers
    {
        Default,
        Group
    }

    public enum VerticalGranularity
    {
        Pixel,
        Node
    }

    /// <summary>
    /// None is the zero member, so a field of this type that is never assigned reads as None.
    /// </summary>
    public enum SelectMode
    {
        None,
        Single,
        Multiple,
        SelectCurrent
    }

    public enum TreeBorderStyle
    {
        None,
        Theme,
        Solid,
        Dashed,
        Dotted,
        Flat3D,
        Bump3D,
        Etched3D,
        Adjust3D,
        Raised3D,
        RaisedInner3D,
        RaisedOuter3D,
        Sunken3D,
        SunkenInner3D,
        SunkenOuter3D
    }

    /// <summary>
    /// Values follow declaration order: List is 7 and the blue, silver and black office pairs
    /// follow it as 8 to 13, so inserting a member earlier renumbers every later one.
    /// </summary>
    public enum TreeControlStyles
    {
        StandardPlain,
        StandardThemed,
        Explorer,
        Navigator,
        Group,
        GroupOfficeLight,
        GroupOfficeDark,
        List,
        GroupOfficeBlueLight,
        GroupOfficeBlueDark,
        GroupOfficeSilverLight,
        GroupOfficeSilverDark,
        GroupOfficeBlackLight,
        GroupOfficeBlackDark
    }
}
