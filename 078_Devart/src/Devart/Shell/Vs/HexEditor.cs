/*
 * A read-only hex viewer built on SCE shows a byte array as lines of address, hex digits and
 * characters produced by HexFormatter on a worker thread. Assigning Data resets the caret and
 * starts formatting. Partial and final text then replace Text through the formatter's events. The
 * caret struct holds a byte offset, a side (hex or character) and a digit. CalculatePositions
 * turns that state into text indexes, CalculateOffset does the reverse, and MoveTo writes the
 * result into GfI(). Copy is the only Standard/Edit command that can be enabled.
 */
namespace Devart.Shell.Vs {
using System;
using System.Text;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Utils;

internal sealed class HexEditor : SCE, IHexEditor {
  private string dataText;
  private byte[] data;
  private HexFormatter formatter = new HexFormatter();
  private bool pageScrolled;
  private CaretPosition caret;
  private int dataLength;
  public HexEditor() {
    WinUtils.FixFPU();
    // Courier is fixed-width, so each character of the formatted text takes one column, which the
    // column arithmetic below relies on.
    this.Font = new System.Drawing.Font("courier", 10);
    this.dgP = VelneNo.Common.EditBorderStyle.None;
    this.ReadOnly = true;
    formatter.AddFormatCompleted(new EventHandler(OnFormatCompleted));
    formatter.AddPartFormatted(new EventHandler(OnPartFormatted));
    base.TextChanged += new EventHandler<TextChangedEventArgs>(OnEditorTextChanged);
  }

  public bool IsEmpty {
    get {
      Devart.Shell.LanguageService.IStringListEx lines = this.XgR;
      return lines == null || lines.IsEmpty;
    }
  }

  public int Offset {
    get {
      return caret.Offset;
    }
    set {
      MoveTo(value);
    }
  }

  public object Data {
    get {
      return data;
    }
    set {
      byte[] bytes = value as byte[];
      dataText = bytes == null ? string.Empty : System.Text.Encoding.Default.GetString(bytes);
      data = bytes;

      // Reset puts the caret on the high hex digit of byte 0 with a one-byte selection before the
      // new text arrives.
      caret.Reset();
      if (bytes != null) {
        dataLength = bytes.Length;
      } else {
        dataLength = 0;
      }
      formatter.Format(bytes);
    }
  }

  public event EventHandler<TextChangedEventArgs> TextChanged;

  public override Devart.Shell.CommandStatus UpdateCommand(ICommand
      command, object parameter) {
    if (command.Group == "Standard" && command.Category ==
        "Edit") {
      switch (command.Name) {
      case "Copy":
        command.Enabled = !GfI().udX();
        break;
      case "Cut":
        command.Enabled = false;
        command.Visible = false;
        break;
      case "Delete":
        command.Enabled = false;
        command.Visible = false;
        break;
      case "Paste":
        command.Enabled = false;
        command.Visible = false;
        break;
      case "SelectAll":
        command.Enabled = false;
        command.Visible = false;
        break;
      default:
        command.Enabled = command.Visible = false;
        break;
      }
      return Devart.Shell.CommandStatus.Handled;
    }
    return Devart.Shell.CommandStatus.NotSupported;
  }

  public override Devart.Shell.CommandStatus InvokeCommand(ICommand command,
      object parameter) {
    if (command.Name == "Copy" && command.Group == "Standard") {
      GfI().Copy();
      return CommandStatus.Handled;
    }
    return Devart.Shell.CommandStatus.NotSupported;
  }

  protected override void
      Dispose(bool disposing) {
    if (disposing) {
      // A new delegate for the same instance and method compares equal, so these calls remove the
      // handlers added in the constructor.
      formatter.RemoveFormatCompleted(new EventHandler(OnFormatCompleted));
      formatter.RemovePartFormatted(new EventHandler(OnPartFormatted));
      formatter.Dispose();
    }
    base.Dispose(disposing);
  }

  private void SetCaretPosition(int position) {
    GfI().Vde();
    GfI().td8 = position;
    GfI().Kdx = 0;
  }

  private void CalculatePositions() {
    byte lineWidth = formatter.GetLineWidth();
    caret.Line = (int)Math.Floor
      ((double)caret.Offset/formatter.GetBytesPerLine());
    int column = caret.Offset%formatter.GetBytesPerLine();
    caret.HexColumn = formatter.GetAddressWidth() + formatter.GetAddressGap();
    byte index = 0;
    while (index < column) {
      caret.HexColumn += 2 + formatter.GetByteGap();
      if ((index = (byte)(index + 1))%formatter.GetBytesPerGroup() == 0) {
        caret.HexColumn += formatter.GetGroupGap() - formatter.GetByteGap();
      }
    }
    caret.CharColumn = formatter.GetAddressWidth() + formatter.GetAddressGap() + formatter.GetHexWidth() + column;

    caret.HexPosition = lineWidth*caret.Line + caret.HexColumn + (caret.HighDigit?0:1);
    caret.CharPosition = lineWidth*caret.Line + caret.CharColumn;
  }

  /// <summary>
  /// This inverts CalculatePositions starting from GfI().td8. A column in the address lands on the
  /// line's first byte. A hex column is walked one character at a time: 3 per byte plus the extra
  /// group gap. A character column is reduced by the address and hex widths. Under the default
  /// layout, column 7 gives byte 1's high digit, and column 28, the group gap, gives byte 8.
  /// </summary>
  private void CalculateOffset() {
    byte lineWidth = formatter.GetLineWidth();
    caret.Line = (int)Math.Floor((double)GfI().td8/lineWidth);
    int column = GfI().td8%lineWidth;

    if (column < formatter.GetAddressWidth() + formatter.GetAddressGap()) {
      caret.Offset = caret.Line*formatter.GetBytesPerLine();
      caret.InHexPart = true;
      caret.HighDigit = true;
      return;
    }

    if (column < lineWidth - formatter.GetCharsWidth()) {
      caret.Offset = caret.Line*formatter.GetBytesPerLine();
      byte position = (byte)(formatter.GetAddressWidth() + formatter.GetAddressGap());
      byte count = 0;
      int digit = -1;
      while (position <= column) {
        if ((digit = digit + 1) == 2 + formatter.GetByteGap()) {
          count++;
          digit = 0;
        }
        caret.HighDigit = digit == 0;
        if (count == formatter.GetBytesPerGroup()) {
          position += (byte)(formatter.GetGroupGap() - formatter.GetByteGap());
          caret.Offset += count;
          count = 0;
          digit = -1;
        } else {
          position++;
        }
      }
      caret.Offset += count;
      caret.InHexPart = true;
      return;
    }

    caret.Offset = caret.Line*formatter.GetBytesPerLine() + column;
    caret.Offset -= formatter.GetAddressWidth() + formatter.GetAddressGap() + formatter.GetHexWidth();
    caret.InHexPart = false;
  }

  /// <summary>
  /// Offsets outside 0 to dataLength - 1 are ignored, so with no data nothing moves. The caret's
  /// side picks which text index goes into GfI().td8.
  /// </summary>
  private void MoveTo(int offset) {
    if (offset < 0 || offset >= this.dataLength) {
      return;
    }
    caret.Offset = offset;
    this.CalculatePositions();
    this.Select();
    GfI().Vde();
    GfI().td8 = caret.InHexPart ? caret.HexPosition : caret.CharPosition;
    GfI().Kdx = caret.SelectionLength;
  }

  private void HandleKeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
    e.Handled = true;
    switch (e.KeyData) {
    case System.Windows.Forms.Keys.Up:
      MoveTo(caret.Offset - formatter.GetBytesPerLine());
      break;
    case System.Windows.Forms.Keys.Down:
      MoveTo(caret.Offset + formatter.GetBytesPerLine());
      break;
    case System.Windows.Forms.Keys.Left:
    case System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Left:
      // Without Ctrl, the hex side steps one digit: from a low digit to the same byte's high
      // digit, or from a high digit to the previous byte's low digit. At byte 0's high digit the
      // caret stays put. Ctrl+Left, or the character side, steps a whole byte.
      if (caret.InHexPart && !e.Control) {
        if (!caret.HighDigit || caret.Offset > 0) {
          caret.HighDigit = !caret.HighDigit;
        }
        MoveTo(caret.Offset - (caret.HighDigit?0:1));
      } else {
        if (caret.InHexPart) {
          caret.HighDigit = true;
        }
        MoveTo(caret.Offset - 1);
      }
      break;
    case System.Windows.Forms.Keys.Right:
    case System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Right:
      // This mirrors Left: from a high digit to the same byte's low digit, or from a low digit to
      // the next byte's high digit, except on the last byte.
      if (caret.InHexPart && !e.Control) {
        if (caret.HighDigit || caret.Offset + 1 < this.dataLength) {
          caret.HighDigit = !caret.HighDigit;
        }
        MoveTo(caret.Offset + (caret.HighDigit?1:0));
      } else {
        if (caret.InHexPart) {
          caret.HighDigit = true;
        }
        MoveTo(caret.Offset + 1);
      }
      break;
    case System.Windows.Forms.Keys.Tab:
      caret.InHexPart = !caret.InHexPart;
      MoveTo(caret.Offset);
      break;
    case System.Windows.Forms.Keys.Home:
      caret.Offset -= (caret.Offset%formatter.GetBytesPerLine());
      MoveTo(caret.Offset);
      break;
    case System.Windows.Forms.Keys.End:
      // Moves to the last byte of the line, clamped to the data: offset 5 with 10 bytes gives 15,
      // which is clamped to 9.
      caret.Offset += (formatter.GetBytesPerLine() - caret.Offset%formatter.GetBytesPerLine() - 1);
      if (caret.Offset >= dataLength) {
        caret.Offset = Math.Max(dataLength - 1, 0);
      }
      MoveTo(caret.Offset);
      break;
    case System.Windows.Forms.Keys.PageUp:
    case System.Windows.Forms.Keys.PageDown:
      // The caret's text position is written back first. The key is then left unhandled so the
      // base control scrolls, and pageScrolled tells HandleCaretMoved to map the new position back
      // to a byte.
      this.SetCaretPosition(caret.InHexPart?caret.HexPosition:caret.CharPosition);
      pageScrolled = true;
      e.Handled = false;
      break;
    default:
      e.Handled = false;
      break;
    }
  }

  private void HandleCaretMoved(object sender, System.EventArgs e) {
    if (pageScrolled) {
      pageScrolled = false;
      bool inHexPart = caret.InHexPart;
      int position = GfI().td8;
      // A position at the end of Text is moved back one so it is read on the last line. InHexPart
      // is saved because CalculateOffset overwrites it.
      if (position == this.Text.Length && position > 0) {
        GfI().td8--;
      }
      CalculateOffset();
      caret.InHexPart = inHexPart;
      MoveTo(caret.Offset);
    }
  }

  private void OnFormatCompleted(object sender, EventArgs e) {
    // IsCompleted reads true only inside this handler, because the formatter clears its flag after
    // raising the event.
    if (formatter.IsCompleted()) {
      Text = formatter.GetText();
      if (this.Focused) {
        this.MoveTo(0);
        this.Focus();
      }
    }
  }

  private void OnPartFormatted(object sender, EventArgs e) {
    Text = formatter.GetText();
  }

  private void OnEditorTextChanged(object sender, TextChangedEventArgs e) {
    if (TextChanged != null) {
      TextChanged(sender, e);
    }
  }

  private void HandleMouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
    // When GfI().udX() is true, the position in GfI().td8 is mapped to a byte and digit and
    // written back through MoveTo.
    if (GfI().udX()) {
      this.CalculateOffset();
      this.MoveTo(caret.Offset);
    }
  }

  /// <summary>
  /// Offset is a byte index, while HexPosition and CharPosition are indexes into Text.
  /// </summary>
  internal struct CaretPosition {
    public int Offset;
    public int Line;
    public int HexColumn;
    public int CharColumn;
    public int HexPosition;
    public int CharPosition;
    public int SelectionLength;
    public bool HighDigit;
    public bool InHexPart;

    public void Reset() {
      Offset = 0;
      Line = 0;
      HexColumn = 0;
      CharColumn = 0;
      HexPosition = 0;
      CharPosition = 0;
      SelectionLength = 1;
      HighDigit = true;
      InHexPart = true;
    }
  }
}
}
