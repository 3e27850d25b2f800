/*
 * Plain data classes describing a plan hint: a title property, a list of categories of properties,
 * and a type string. They carry no behaviour.
 */
using System.Collections.Generic;

namespace Devart.SytaTor.QueryProfiler.Diagram.Hints
{
  public class PlanHint
  {
    public HintProperty Title { get; set; }
    public IList<HintCategory> Categories { get; set; }
    public string Type { get; set; }
  }

  public class HintProperty
  {
    public string Name { get; set; }
    public string Type { get; set; }
    public string Format { get; set; }
    public string DisplayName { get; set; }
    public bool Required { get; set; }
  }

  public class HintCategory
  {
    public HintCategory(string title = null)
    {
      // Format defaults to a composite format string with two placeholders. Properties and
      // ForeColor stay null until set.
      Format = "{0}:{1}";
      Title = title;
    }

    public IList<HintProperty> Properties { get; set; }
    public string Title { get; set; }
    public string Format { get; set; }
    public string ForeColor { get; set; }
  }
}
