using System;
using System.Xml;

namespace Devart.SytaTor
{
  /// <summary>
  /// The query profiler's view (resolved from the provider's container): the profiled sessions of a SQL document,
  /// their display options and their persistence in the document's file.
  /// </summary>
  public interface IQueryProfilerControl
  {
    event EventHandler Changed;

    event EventHandler InfoPanelClosed;

    IQueryProfilable Profilable { get; set; }

    bool AllowPrintQueryText { get; set; }

    bool IsBorderVisible { get; set; }

    bool IsInfoPanelVisible { get; set; }

    bool IsQueryTextVisible { get; set; }

    int MaxHistoryCapacity { get; set; }

    bool ReadOnly { get; set; }

    bool UseExtendedPropertiesView { get; set; }

    void LoadFromXml(XmlReader reader);

    void SaveToXml(XmlWriter writer, bool saveCopy = false);

    void AddItem(IQueryProfilerElement profilerElement);

    void BeginUpdate();

    void EndUpdate();

    double? GetProgressOfPlanExecution();

    void ShowItem(IQueryProfilerElement element, ProfilerElementType elementType);
  }
}
