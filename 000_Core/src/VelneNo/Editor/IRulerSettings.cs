using System;
using System.Drawing;
using System.Windows.Forms;

namespace VelneNo.Editor
{
  /// <summary>
  /// A ruler bar of the page layout (RulerControl): its orientation, the lengths and offsets it
  /// measures, its unit, options and colour, and the control members the page list sets when it
  /// places the bar on the editor.
  /// </summary>
  internal interface IRulerSettings
  {
    bool Visible { get; set; }
    Control Parent { get; set; }
    Point Location { get; set; }
    int Left { get; set; }
    int Top { get; set; }
    int Width { get; set; }
    int Height { get; set; }
    Color BackColor { get; set; }

    void Update();

    bool GetIsVertical();

    void SetIsVertical(bool value);

    int GetContentStart();

    void SetContentStart(int value);

    int GetContentLength();

    void SetContentLength(int value);

    int GetStartOffset();

    void SetStartOffset(int value);

    int GetTotalLength();

    void SetTotalLength(int value);

    int GetDefaultSpacing();

    void SetDefaultSpacing(int defaultSize);

    ValueSplit GetUnit();

    void SetUnit(ValueSplit value);

    ControlSplit GetOptions();

    void SetOptions(ControlSplit value);

    Color GetRulerColor();

    void SetRulerColor(Color value);

    void EndDrag();

    void AddActivated(EventHandler value);

    void RemoveActivated(EventHandler value);
  }
}
