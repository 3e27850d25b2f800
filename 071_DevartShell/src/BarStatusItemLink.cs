/*
 * Status-bar link that carries the data the custom bar uses to shrink links: a priority, a floor
 * on auto-size width, and the measured and overridden widths.
 */
using System;

using DevExpress.XtraBars;

namespace Devart.Shell {
  /// <summary>
  /// Represends is ItemLink that show specific item in status bar.
  /// </summary>
  internal class BarStatusItemLink : BarStaticItemLink {
    private short minAutosizeWidth = 35;

    public BarStatusItemLink(BarItemLinkReadOnlyCollection ALinks, BarItem AItem, object ALinkedObject) : base(ALinks, AItem, ALinkedObject, true) { }
    public short Importance { get; set; }
    public short MinAutoSizeWidth {
      get { return minAutosizeWidth; }
      // Clamped so the minimum can never be set below 10.
      set { minAutosizeWidth = Math.Max(value, (short)10); }
    }
    /// <summary>
    /// Importance dominates and Differentiator only breaks ties; Importance 2 with Differentiator 1
    /// gives 65535.
    /// </summary>
    internal int RealImportance { get { return Importance * 32767 + Differentiator; } }
    internal int Differentiator { get; set; }
    internal int RealAutoSizeWidth { get; set; }
    internal int OverriddenWidth { get; set; }
  }
}
