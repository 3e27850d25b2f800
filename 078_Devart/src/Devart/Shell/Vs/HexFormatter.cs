/*
 * Bytes become a hex dump string on a background thread. Each line holds a padded hex address,
 * two-digit hex bytes with an extra gap after each group, and the same bytes as printable
 * characters. Format cancels any earlier run and starts a thread. That thread publishes the text
 * after 100 lines and again when done, raising the events through SyncInvoke when invoking is
 * required. The layout getters give callers the widths for mapping between offsets and text
 * positions.
 */
namespace Devart.Shell.Vs {
using System;
using System.Text;
using System.Threading;
using System.Globalization;
using Devart.Shell;

internal sealed class HexFormatter: IDisposable {
  private int addressWidth;
  private byte[] data;
  private Thread thread;
  private bool completed;
  private bool cancelling;
  private EventHandler partFormatted;
  private EventHandler formatCompleted;

  public byte GetAddressGap() {
    return addressGap;
  }

  public byte GetGroupGap() {
    return groupGap;
  }

  public byte GetCharsGap() {
    return charsGap;
  }

  public byte GetByteGap() {
    return byteGap;
  }

  public byte GetBytesPerLine() {
    return bytesPerLine;
  }

  public byte GetBytesPerGroup() {
    return bytesPerGroup;
  }

  public int GetAddressWidth() {
    return addressWidth;
  }

  public byte GetGroupCount() {
    return (byte)(GetBytesPerLine()/GetBytesPerGroup());
  }

  /// <summary>
  /// With the defaults: 32 digits, 7 byte gaps in each of 2 groups, 1 group gap and 1 chars gap
  /// give 32 + 14 + 2 + 2 = 50.
  /// </summary>
  public byte GetHexWidth() {
    return (byte)(GetBytesPerLine()*2 + GetGroupGap() + GetByteGap()*(GetBytesPerGroup()-1)*GetGroupCount() + GetCharsGap());
  }

  public byte GetCharsWidth() {
    return (byte)(GetBytesPerLine() + Environment.NewLine.Length);
  }

  /// <summary>
  /// With a 2-digit address and a two-character newline, a line is 2 + 2 + 50 + 18 = 72 characters.
  /// </summary>
  public byte GetLineWidth() {
    return (byte)(addressWidth + addressGap + GetHexWidth() + GetCharsWidth());
  }

  public string GetText() {
    return text;
  }

  public bool IsCompleted() {
    return completed && !cancelling;
  }

  private byte addressGap = 2;
  private byte groupGap = 2;
  private byte charsGap = 2;
  private byte byteGap = 1;
  private byte bytesPerLine = 16;
  private byte bytesPerGroup = 8;
  private byte linesPerPart = 100;
  private char unprintableChar = '.';
  private string text = string.Empty;

  public HexFormatter() {}

  public void Dispose() {
    Cancel();
  }

  public void Format(byte[] bytes) {
    Cancel();
    completed = false;
    text = string.Empty;
    // Null or empty input completes at once on the caller's thread with empty text, and no thread
    // is started.
    if (bytes == null || bytes.Length == 0) {
      completed = true;
      OnFormatCompleted(EventArgs.Empty);
      return;
    }
    data = bytes;
    thread = new Thread(FormatData);
    thread.Name = "HexFormatter";
    thread.CurrentCulture = ServiceManager.CultureInfo;
    thread.Start();
  }

  /// <summary>
  /// Setting cancelling stops the worker loop and suppresses both events. The method then polls
  /// until the thread leaves the Running state.
  /// </summary>
  public void Cancel() {
    cancelling = true;
    if (thread != null) {
      do {}
      while (thread.ThreadState == ThreadState.Running);
    }
    thread = null;
    cancelling = false;
  }

  public void AddPartFormatted(EventHandler handler) {
    partFormatted += handler;
  }

  public void RemovePartFormatted(EventHandler handler) {
    partFormatted -= handler;
  }

  public void AddFormatCompleted(EventHandler handler) {
    formatCompleted += handler;
  }

  public void RemoveFormatCompleted(EventHandler handler) {
    formatCompleted -= handler;
  }

  private void FormatData() {
    try {
      int length = data.Length;
      addressWidth = CalculateAddressWidth(length);

      int capacity = GetLineWidth()*(int)Math.Ceiling((double)length/GetBytesPerLine());
      // For a 2-digit address this yields {0,-4:X2}. The gap formats are one space shorter because
      // each byte's format already ends with byteGap spaces.
      string addressFormat = string.Format(CultureInfo.InvariantCulture, "{{0,-{0}:X{1}}}",
        addressWidth + addressGap, addressWidth);
      string groupGapFormat = string.Format(CultureInfo.InvariantCulture, "{{0,-{0}}}",
        groupGap - byteGap);
      string charsGapFormat = string.Format(CultureInfo.InvariantCulture, "{{0,-{0}}}",
        charsGap - byteGap);
      string byteFormat = string.Format(CultureInfo.InvariantCulture, "{{0,-{0}:X2}}",
        byteGap + 2);
      StringBuilder result = new StringBuilder(capacity);
      StringBuilder hexPart = new StringBuilder((int)GetHexWidth());
      StringBuilder charsPart = new StringBuilder((int)GetCharsWidth());
      int index = -1;
      byte lineBytes = 0;
      byte groupBytes = 0;
      int lineCount = 0; // count of formatted lines
      // Comparing against thread makes a run replaced by a later Format leave without publishing.
      while ((index = index + 1) < length && !cancelling && thread == Thread.CurrentThread) {
        hexPart.AppendFormat(byteFormat, data[index]);
        char ch = (char)data[index];
        charsPart.Append(ToPrintable(ch));
        groupBytes++;
        if ((lineBytes = (byte)(lineBytes + 1)) == bytesPerLine) {
          // index - 15 is the line's first byte, so index 31 prints address 10.
          result.AppendFormat(addressFormat, index - 15);
          hexPart.AppendFormat(charsGapFormat, "");
          result.Append(hexPart.ToString());
          hexPart.Remove(0, hexPart.Length);
          charsPart.Append(Environment.NewLine);
          result.Append(charsPart.ToString());
          charsPart.Remove(0, charsPart.Length);
          // lineCount never resets, so partial text is published exactly once, after the 100th
          // line.
          if ((lineCount = lineCount + 1) == linesPerPart) {
            text = result.ToString();
            OnPartFormatted(EventArgs.Empty);
          }
          lineBytes = 0;
          groupBytes = 0;
        } else if (groupBytes == bytesPerGroup) {
          hexPart.AppendFormat(groupGapFormat, "");
          groupBytes = 0;
        }
      }

      // build end of data part
      if (cancelling) {
        text = string.Empty;
        return;
      }
      if (thread != Thread.CurrentThread) {
        return;
      }
      if (hexPart.Length > 0) {
        // The short last line gets the address of its first byte, which is length minus the bytes
        // held in charsPart. It is space-padded up to the builder's initial hex-width capacity and
        // has no trailing newline.
        result.AppendFormat(addressFormat, length - charsPart.Length);
        string paddingFormat = string.Format(CultureInfo.InvariantCulture, "{{0,-{0}}}",
          hexPart.Capacity - hexPart.Length);
        hexPart.AppendFormat(paddingFormat, "");
        result.Append(hexPart.ToString());
        hexPart.Remove(0, hexPart.Length);
        result.Append(charsPart.ToString());
        charsPart.Remove(0, charsPart.Length);
      }

      completed = true;
      text = result.ToString();
      OnFormatCompleted(EventArgs.Empty);
    } catch (OutOfMemoryException ex) {
      // An OutOfMemoryException is raised again as a MessageException on the SyncInvoke thread,
      // not on this worker.
      ServiceManager.SyncInvoke.BeginInvoke((ThreadStart)delegate { throw new MessageException(ErrorsRes.OutOfMemoryMessage, ex); }, null);
    }
  }

  private void OnPartFormatted(EventArgs e) {
    if (!cancelling && partFormatted != null) {
      if (ServiceManager.SyncInvoke.InvokeRequired) {
        ServiceManager.SyncInvoke.Invoke(partFormatted,
          new object[] {this, e});
      }
      else {
        partFormatted(this, e);
      }
    }
  }

  private void OnFormatCompleted(EventArgs e) {
    if (!cancelling && formatCompleted != null) {
      if (ServiceManager.SyncInvoke.InvokeRequired) {
        ServiceManager.SyncInvoke.Invoke(formatCompleted, new object[] {this, e});
      } else {
        formatCompleted(this, e);
      }
    }
    completed = false;
  }

  private static byte CalculateAddressWidth(int length) {
    // Up to 255 bytes use 2 address digits, up to 65535 bytes use 4, and larger data uses 8.
    if (length <= byte.MaxValue) {
      return 2;
    }
    else if (length <= ushort.MaxValue) {
      return 4;
    }
    else {
      return 8;
    }
  }

  private char ToPrintable(char c) {
    int code = c;
    // Control codes, DEL included, and anything outside 32 through 126 are shown as the placeholder
    // character.
    if (code < 32 || code >= 127) {
      return unprintableChar;
    }
    return c;
  }
}
}
