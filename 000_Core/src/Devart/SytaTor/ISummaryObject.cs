using System;

namespace Devart.SytaTor
{
  public interface ISummaryObject
  {
    /// <summary>The object's name in the summary window's history and selection.</summary>
    string Caption { get; }

    /// <summary>The line the summary window shows above the object's summary.</summary>
    string Description { get; }

    /// <summary>The kinds of summary the object can show.</summary>
    SummaryTypes SupportedTypes { get; }
  }
}
