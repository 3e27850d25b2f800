/*
 * Bar whose docked control shrinks status item links when the measured links overflow the bar.
 * Before each multi-line layout the view info clears earlier overrides, measures every visible
 * link and collects the status links ordered by RealImportance. If the total is too wide, it sets
 * OverriddenWidth on the lowest-ranked links first, each no lower than its MinAutoSizeWidth, and
 * BarStatusLinkViewInfo then reports those widths.
 */
using System.Drawing;

using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Controls;
using DevExpress.XtraBars.ViewInfo;
using Wintellect.PowerCollections;

namespace Devart.Shell
{
  internal class CustomBar : Bar
  {
    protected override void ApplyDocking(BarDockInfo dockInfo)
    {
      base.ApplyDocking(dockInfo);
      // The second ApplyDocking call applies the same dock info to the replacement control.
      this.BarControl = new CustomDockedBarControl(this.Manager, this);
      base.ApplyDocking(dockInfo);
    }

    private class CustomDockedBarControl : DockedBarControl
    {
      public CustomDockedBarControl(BarManager manager, Bar bar) : base(manager, bar){ }

      protected override CustomViewInfo CreateViewInfo()
      {
          return new CustomBarViewInfo(this.Manager, this.Manager.GetController().PaintStyle.DrawParameters, this);
      }

      private class CustomBarViewInfo : SkinDockedBarControlViewInfo
      {
        /// <summary>
        /// Sorted by RealImportance ascending, so lower-importance links are shortened first; the
        /// comparer treats equal values as the same item.
        /// </summary>
        private OrderedSet<BarStatusItemLink> shortenLinks = new OrderedSet<BarStatusItemLink>((a, b) => a.RealImportance - b.RealImportance);

        public CustomBarViewInfo(BarManager manager, BarDrawParameters parameters, CustomControl bar) : base(manager, parameters, bar) { }
          
          
        protected override System.Collections.ArrayList PreCalcMultiLineSize(Graphics g, object sourceObject, int AMaxBarWidth, ref int ARestWidth)
        {
          this.ClearHash();
          // Overrides from the last pass are cleared so that links are measured at their natural
          // width below.
          shortenLinks.ForEach(l => { l.OverriddenWidth = 0; });
          shortenLinks.Clear();
          if (AMaxBarWidth > 0) {
            // Usable width is the bar width minus four indents, and minus the quick-customization
            // button when it is shown or is the last visible link.
            int width = AMaxBarWidth - (this.CalcIndent(BarIndent.Left) +
                                           this.CalcIndent(BarIndent.Right) +
                                           this.CalcIndent((BarIndent)4) +
                                           this.CalcIndent((BarIndent)5));
            bool flag = this.ReallyVisibleLinks.Count > 0 && this.ReallyVisibleLinks[this.ReallyVisibleLinks.Count - 1] is DevExpress.XtraBars.InternalItems.BarQBarCustomizationItemLink;
            if (this.IsAllowQuickCustomization(sourceObject) | flag)
              width -= this.DrawParameters.Constants.BarQuickButtonWidth;

            int reminder = width;
            foreach (BarItemLink link in this.ReallyVisibleLinks) {
              int curWidth = this.CalcLinkSize(link, g, sourceObject).Width;
              var status = link as BarStatusItemLink;
              if (status != null) {
                if (shortenLinks.Contains(status)) {
                  // A link whose RealImportance equals one already in the set would collide, so
                  // its index among the links is used as Differentiator before adding.
                  status.Differentiator = status.Links.IndexOf(status);
                }
                shortenLinks.Add(status);
                status.RealAutoSizeWidth = curWidth;
              }

              reminder -= curWidth;
              // A link that starts a group also uses up a separator's width.
              if(link.BeginGroup)
                reminder -= this.DrawParameters.Constants.BarSeparatorWidth;
            }

            if (reminder < 0) {
              foreach (var link in shortenLinks) {
                // Each link gives up at most its width above the minimum or the remaining
                // overflow: 120 wide, minimum 35, overflow 50 gives an override of 70 and ends the
                // loop.
                var toShort = System.Math.Min(link.RealAutoSizeWidth - link.MinAutoSizeWidth, -reminder);
                link.OverriddenWidth = link.RealAutoSizeWidth - toShort;
                reminder += toShort;
                if (reminder >= 0)
                  break;
              }
            }
          }

          // The base layout runs afterwards, so the overridden widths set above feed its
          // measurements.
          return base.PreCalcMultiLineSize(g, sourceObject, AMaxBarWidth, ref ARestWidth);
        }
      }
    }
  }
}
