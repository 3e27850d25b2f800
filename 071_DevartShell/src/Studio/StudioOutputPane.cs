/*
 * Holds one output pane's state for the output window: the full text buffer, a line count, the
 * caret position to restore, and errors keyed by line index for GoToError. It also carries a flag
 * saying whether new output should move the caret, which starts on.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using Devart.Shell.Common;

namespace Devart.Shell.Studio {
  internal sealed class StudioOutputPane : OutputPane {
    private int linesCount;
    private Point carriagePosition;
    private StringBuilder text;
    private Dictionary<int,IError> errors;
    private bool toScroll = true;

    public StudioOutputPane(OutputService service, string name, string caption, int iconIndex, int position, bool showTime, bool canContainErrors)
      : base(service, name, caption, iconIndex, position, showTime, canContainErrors) {
        text = new StringBuilder();
        errors = new Dictionary<int, IError>();
    }

    public StringBuilder Text {
      get { return text; }
    }

    public int LinesCount {
      get { return linesCount; }
      set { linesCount = value; }
    }

    public bool ToScroll {
      get { return toScroll; }
      set { toScroll = value; }
    }

    public Point CarriagePosition {
      get { return carriagePosition; }
      set { carriagePosition = value; }
    }

    public Dictionary<int,IError> Errors {
      get { return errors; }
    }

    /// <summary>
    /// Resets the text, line count and errors, but keeps the saved caret position and ToScroll.
    /// </summary>
    public void Clear() {
      Text.Length = 0;
      LinesCount = 0;
      Errors.Clear();
    }
  }
}
