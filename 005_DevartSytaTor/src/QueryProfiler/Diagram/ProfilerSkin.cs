/*
 * Holds the profiler diagram's colours and font and a cache of link pens keyed by width. The
 * colours stay at their defaults until UpdateFromVisualService copies them from the visual style
 * service. That call also disposes and drops the cached pens.
 */
using System.Collections.Generic;
using System.Drawing;
using Devart.Shell;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.QueryProfiler.Diagram
{
  public sealed class ProfilerSkin
  {
    private readonly Dictionary<int, Pen> linkPenCache;

    public ProfilerSkin()
    {
      linkPenCache = new Dictionary<int, Pen>();
      WinUtils.FixFPU();
      ItemFont = new Font("Tahoma", 8f);
    }

    public Color BackColor { get; private set; }

    public Color ModelBackColor { get; private set; }

    public Color ModelForeColor { get; private set; }

    public Color LinkColor { get; private set; }

    public Font ItemFont { get; private set; }

    /// <summary>
    /// Cached pens keep the colour they were made with; UpdateFromVisualService clears the cache,
    /// so pens asked for after it take the new LinkColor.
    /// </summary>
    public Pen GetLinkPen(int width)
    {
      if (linkPenCache.TryGetValue(width, out var linkPen))
        return linkPen;
      // Pens are shared, so a caller that changes a returned pen changes it for every later caller
      // asking for that width.
      linkPen = new Pen(LinkColor, width);
      linkPenCache[width] = linkPen;
      return linkPen;
    }

    public void UpdateFromVisualService(IVisualStyleService visualService)
    {
      // The diagram background and the node background use the same window colour.
      BackColor = ModelBackColor = visualService.GetColor(SkinColors.Window);
      ModelForeColor = visualService.GetColor(SkinColors.MainWindowText);
      // The link colour is the menu highlight-text colour at alpha 180 of 255.
      LinkColor = Color.FromArgb(180, visualService.GetColor(SkinColors.HighlightTextMenu));
      foreach (var pen in linkPenCache.Values)
        pen.Dispose();
      linkPenCache.Clear();
    }
  }
}
