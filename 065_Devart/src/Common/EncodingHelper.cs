using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using Devart.Shell.Common;
using TextLines;

namespace Devart.Common {
  /// <summary>
  /// Хелпер для определения кодировки вида файлов
  /// </summary>
  public static class EncodingHelper {
    public const int HeaderSize = 4;
    private const int guessLength = 4096;

    [SuppressMessage("Microsoft.Security", "CA3053:UriPartsShouldBeCanonicalized")]
    public static string ReadText(string filePath) {

      Encoding encoding;
      return ReadText(filePath, out encoding);
    }

    public static string ReadText(string filePath, out Encoding fileEncoding) {

      FileStream fileStream = null;
      try {
        // FileShare.ReadWrite lets the file be read while another process holds it open for
        // writing.
        fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        return ReadText(fileStream, out fileEncoding);

      }
      finally {
        if (fileStream != null)
          fileStream.Close();
      }
    }

    /// <summary>
    /// maxBytes 0 means the whole stream is read.
    /// </summary>
    public static string ReadText(Stream stream, out Encoding fileEncoding) {
      int headerSize;
      return InternalReadText(stream, 0, true, out fileEncoding, out headerSize);
    }

    /// <summary>
    /// Возвращает первые несколько байтов потока
    /// </summary>
    /// <param name="stream"> Поток</param>
    /// <param name="maxBytes">Количество читаемых байтов</param>
    /// <param name="fileEncoding">Кодировка потока</param>
    /// <returns>Первые несколько байтов потока в строковом представлении</returns>
    public static string ReadText(Stream stream, int maxBytes, out Encoding fileEncoding) {
      int headerSize;
      return InternalReadText(stream, maxBytes, true, out fileEncoding, out headerSize);
    }

    /// <summary>
    /// Получить кодировку потока
    /// </summary>
    /// <param name="stream">Поток</param>
    /// <param name="fileEncoding">Кодировка потока</param>
    /// <param name="headerSize">Размер хедера</param>
    public static void GetEncoding(Stream stream, out Encoding fileEncoding, out int headerSize) {
      // Reads at most guessLength (4096) bytes and builds no string, so detection cost stays
      // bounded on large files.
      InternalReadText(stream, guessLength, false, out fileEncoding, out headerSize);
    }

    /// <summary>
    /// Определяет кодировку потока по первым 4-м байтам
    /// </summary>
    /// <param name="stream">Поток в котором определяем кодировку</param>
    /// <returns>Кодировку потока</returns>
    public static Encoding GetEncoding(Stream stream) {
      byte[] FileHeader = null;
      if (!stream.CanSeek)
        return Encoding.Default;
      long streamPos = stream.Position;
      try {
        if (stream.CanSeek) {
          FileHeader = new byte[] { 0x7, 0x7, 0x7, 0x7 }; // ставим невозможные значения
          stream.Read(FileHeader, 0, HeaderSize);
        }
        else {
          return Encoding.Default;
        }
      }
      finally {
        // Restores the caller's position, so the probed header bytes are read again by the next
        // reader.
        stream.Position= streamPos;
      }
      return GetEncoding(FileHeader);
    }

    /// <summary>
    /// Определяет кодировку потока по первым 4-м байтам
    /// </summary>
    /// <param name="header">Хэидер первых 4 байтов</param>
    /// <returns>Кодировку потока</returns>
    public static Encoding GetEncoding(byte[] header) {
      int headerSize;
      return GetEncoding(header, out headerSize);
    }

    /// <summary>
    /// Определяет кодировку потока по первым 4-м байтам
    /// </summary>
    /// <param name="header">Хэидер первых 4 байтов</param>
    /// <returns>Кодировку потока</returns>
    public static Encoding GetEncoding(byte[] header, out int headerSize) {
      // The UTF-32 checks read header[3], so header needs at least four bytes. Callers pad short
      // reads with 0x07 so padding cannot match a mark.
      if ((header[0] == 0x2b && header[1] == 0x2f && header[2] == 0x76)) {
        headerSize = 3;
        return Encoding.UTF7;
      }

      if ((header[0] == 0xef && header[1] == 0xbb && header[2] == 0xbf)) {
        headerSize = 3;
        return Encoding.UTF8;
      }

      if (header[0] == 0x00 && header[1] == 0x00 && header[2] == 0xfe && header[3] == 0xff) {
        headerSize = 4;
        return Encoding.GetEncoding(12001); // UTF-32 BE
      }

      // This must stay before the two-byte FF FE test below. Otherwise a UTF-32 LE mark (FF FE 00
      // 00) would be reported as UTF-16 LE.
      if (header[0] == 0xff && header[1] == 0xfe && header[2] == 0 && header[3] == 0) {
        headerSize = 4;
        return Encoding.UTF32; // UTF-32 LE
      }

      if (header[0] == 0xff && header[1] == 0xfe) {
        headerSize = 2;
        return Encoding.Unicode;// UTF-16 LE
      }

      if (header[0] == 0xfe && header[1] == 0xff) {
        headerSize = 2;
        return Encoding.GetEncoding(1201);// UTF-16 BE
      }
      headerSize = 0;
      return Encoding.Default;
    }

    /// <summary>
    /// Определяет кодировку файла по первым HeaderSize байтам
    /// </summary>
    /// <param name="filePath">Путь к файлу</param>
    /// <returns>Кодировку файла</returns>
    [SuppressMessage("Microsoft.Security", "CA3053:UriPartsShouldBeCanonicalized")]
    public static Encoding GetFileEncoding(string filePath) {
      if (!File.Exists(filePath))
        return Encoding.Default;
      FileStream fs = null;
      try {
        fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        return GetEncoding(fs);
      }
      finally {
        if (fs != null)
          fs.Close();
      }
    }

    public static string[] GetText(Stream stream) {
      LineReader reader = new LineReader(stream);
      return reader.ReadLines();
    }

    /// <returns>
    ///  null - if windows 
    ///  "\r" - if mac
    ///  "\n" - if other (probably unix)
    /// </returns>
    public static string GetNewLine(string text, bool windowsByDefault) {
      if (!string.IsNullOrEmpty(text)) {
        int rIndex = text.IndexOf('\r');
        int nIndex = text.IndexOf('\n');
        if (rIndex < 0) {
          if (nIndex < 0) {
            // Если в тексте не содержатся перевод, то мы возвращаем EOL - windows
            return "\r\n";
          }
          return "\n";
        }
        if (nIndex < 0) {
          return "\r";
        }
        // Only the first \r and first \n are compared. If they are adjacent (nIndex == rIndex + 1)
        // this falls through to the Windows result. Otherwise the earlier one wins, e.g. "a\nb\r"
        // gives "\n".
        if (nIndex != rIndex + 1) {
          if (nIndex < rIndex) {
            return "\n";
          }
          return "\r";
        }
      }
      // Reached for null or empty text and for text whose first \r is directly followed by \n.
      // With windowsByDefault false both cases return null.
      if (!windowsByDefault)
        return null;

      return "\r\n";
    }

    public static string GetEncodingInfoString(Encoding encoding, string eol) {
      string encodingName;
      // ANSI is tested first, so any encoding sharing Encoding.Default's code page is named ANSI.
      if (encoding == null)
        encodingName = "Unknown";
      else if (encoding.CodePage == Encoding.Default.CodePage)
        encodingName = "ANSI";
      else if (encoding.CodePage == 65000)
        encodingName = "UTF-7";
      else if (encoding.CodePage == 65001) {
        // A UTF-8 encoding with an empty preamble, such as the UTF8Encoding(false) set for
        // BOM-less files, is labelled "w/o BOM".
        if (encoding.GetPreamble().Length == 0)
          encodingName = "UTF-8 w/o BOM";
        else
          encodingName = "UTF-8";
      }
      else if (encoding.CodePage == 65005 || encoding.CodePage == 12000)
        encodingName = "UTF-32 LE";
      else if (encoding.CodePage == 65006 || encoding.CodePage == 12001)
        encodingName = "UTF-32 BE";
      else if (encoding.CodePage == 1200)
        encodingName = "Unicode LE";
      else if (encoding.CodePage == 1201)
        encodingName = "Unicode BE";
      else
        encodingName = "cp" + encoding.CodePage;
      // Any other eol, including null, adds no line-ending suffix.
      switch (eol) {
        case "\r\n":
          encodingName += ", Win/Dos";
          break;
        case "\n":
          encodingName += ", Unix";
          break;
        case "\r":
          encodingName += ", Mac";
          break;
      }

      return encodingName;
    }

    public static bool IsUnicodeEncoding(Encoding encoding) {
      return 
        encoding is UTF8Encoding || 
        encoding is UnicodeEncoding || 
        encoding is UTF32Encoding || 
        encoding is UTF7Encoding;
    }
    /// <summary>
    /// Unicode encodings are returned unchanged. Otherwise the text is round-tripped in 10000-char
    /// chunks, e.g. 25000 chars gives 0-9999, 10000-19999 and 20000-24999. The first chunk that
    /// changes switches the result to UTF-8 without BOM. Empty text keeps the given encoding.
    /// </summary>
    public static Encoding ValidateEncoding(string savingText, Encoding encoding) {
      if (!IsUnicodeEncoding(encoding)) {
        for (int position = 0; position < savingText.Length; position += 10000) {
          string substring = savingText.Substring(position, Math.Min(10000, savingText.Length - position));
          byte[] encodedSubstring = encoding.GetBytes(substring);
          if (encoding.GetString(encodedSubstring) != substring)
            return new UTF8Encoding(false);
        }
      }
      return encoding;
    }

    /// <summary>
    /// Читает весь поток и определяет его кодировку. Кодировку возвращает напрямую.
    /// </summary>
    /// <param name="stream">Поток для чтения</param>
    /// <param name="maxBytes">Ограничить размер возвращаемых данных. 0 - не ограничивать.</param>
    /// <param name="needString">Распознанный содержимое потока в string. True </param>
    /// <param name="fileEncoding">Кодировка потока</param>
    /// <param name="headerSize">Размер хедера</param>
    /// <returns>содержимое потока преобразованное в string при необходимости</returns>
    [SuppressMessage("Microsoft.Usage", "CA2202:DoNotDisposeObjectsMultipleTimes")]
    private static string InternalReadText(Stream stream, int maxBytes, bool needString, out Encoding fileEncoding, out int headerSize) {

      string buffer = null;
      // Мы хотим вернуть начало данных, вычленив из этого BOM, пусть будет 4 байта
      byte[] FileHeader = ReadStream(stream, maxBytes);
      // Copies at most HeaderSize bytes, so a one-byte file keeps three 0x07 bytes and no mark can
      // match on missing data.
      byte[] header = new byte[] { 0x7, 0x7, 0x7, 0x7 }; // ставим невозможные значения
      Array.Copy(FileHeader, header, Math.Min(HeaderSize, FileHeader.Length));
      // With no mark, GetEncoding returns the Encoding.Default instance itself, so the reference
      // comparison below holds.
      fileEncoding = GetEncoding(header, out headerSize);

      #region Определяем кодировку. Читаем файл с использованием .NET Framework.
      // Дополнительную информацию о том, как StreamReader определяет кодировку можно узнать здесь
      // http://www.netomatix.com/APIsDemos/TextFileEncodingDetector.aspx
      if (fileEncoding == Encoding.Default) {
        // Возможно файл в UTF8 без сигнатуры (BOM).
        buffer = Encoding.UTF8.GetString(FileHeader);

        // Код символа замены (Replacement Character), используется для обозначения нераспознанного символа.
        int replacementCharIndex = buffer.IndexOf('\uFFFD');
        // A U+FFFD before the last char means the bytes are not valid UTF-8, so they are read as
        // ANSI. A U+FFFD only at the end, with maxBytes set, can be a multibyte sequence cut off
        // by the byte limit, so just that char is dropped. With maxBytes 0 the whole stream was
        // read and the ANSI path is taken.
        if (replacementCharIndex >= 0) {
          // В случае неудачи мы возвращаем ansicpg1251 (Default)
          if (replacementCharIndex < buffer.Length - 1) {
            // A null buffer makes the decode below run with the detected encoding, skipping
            // headerSize bytes so the BOM is not part of the text.
            buffer = null; // значит файл в ANSI
          }
          else if (maxBytes > 0 && buffer.Length > 0) {// если длинна строки больше 0
            buffer = buffer.Substring(0, buffer.Length - 1);
            fileEncoding = new UTF8Encoding(false);
          }
          else {
            buffer = null;
          }
        }
        else if (buffer.Length < FileHeader.Length) {
          // Fewer chars than bytes means multibyte sequences decoded cleanly, so the data is
          // treated as BOM-less UTF-8. Pure ASCII keeps ANSI, and its UTF-8 buffer is identical to
          // the ANSI result.
          fileEncoding = new UTF8Encoding(false);
        }
      }
      // в случае если сработало определение по байтовой кодировки или это в UTF8, то читаем стандартными методами .NET 
      if (buffer == null && needString) {
        // мы правильно угадали кодировку и можем преобразовать по кодировке весь байтовый массив в string
        buffer = fileEncoding.GetString(FileHeader, headerSize, FileHeader.Length - headerSize);
      }
      #endregion

      return buffer;
    }

    /// <summary>
    /// Чтение из потока spanSize символов
    /// </summary>
    /// <param name="stream">Поток чтения</param>
    /// <param name="spanSize">Количество читаемых байт. 0 - читать поток целиком</param>
    /// <returns>Массив байтов, считанных из потока</returns>
    private static byte[] ReadStream(Stream stream, int spanSize) {
      Debug.Assert(stream.CanRead);
      
      // Определяем размер потока и выбираем меньшее из размеров потока и spanSize
      long size = stream.Length;
      if (spanSize > 0) {
        size = Math.Min(size, spanSize);
      }

      // В .Net массивы не могут индексироваться большими числами
      if (size > int.MaxValue) {
        throw new IOException("File too long");
      }

      int fileSize = (int)size;
      byte[] readBuffer = new byte[fileSize];

      int index = 0;
      // Read may return fewer bytes than asked, so the loop runs until the buffer is full. A
      // stream that ends before stream.Length bytes throws instead of returning a short array.
      while (fileSize > 0) {
        int lastRead = stream.Read(readBuffer, index, fileSize);
        if (lastRead == 0) {
          throw new IOException("End of file");
        }
        index += lastRead;
        fileSize -= lastRead;
      }
      return readBuffer;
    }
  }

}

namespace TextLines {

  /// <summary>
  /// Splits a stream into lines on \r, \n, \r\n, U+2028 and U+2029. A \r\n pair counts as one
  /// break.
  /// </summary>
  internal class LineReader {

    private readonly Stream stream;
    private List<string> strings;
    private StringBuilder buffer;

    public LineReader(Stream stream) {
      this.stream = stream;
    }

    [SuppressMessage("Microsoft.Usage", "CA2202:DoNotDisposeObjectsMultipleTimes"),
    SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed")]
    public string[] ReadLines() {
      // The result is cached, so later calls return a copy of the first read without touching the
      // stream again.
      if (strings != null) {
        return strings.ToArray();
      }
      strings = new List<string>();
      buffer = new StringBuilder();
      Encoding encoding = Encoding.Default;
      // Streams under 2 bytes skip detection and are read as ANSI. Data with no mark is first
      // tried as UTF-8.
      if (stream.Length >= 2) {
        var info = new byte[] { 0x7, 0x7, 0x7, 0x7 }; // ставим невозможные значения
        stream.Read(info, 0, Devart.Common.EncodingHelper.HeaderSize);
        encoding = Devart.Common.EncodingHelper.GetEncoding(info);
        if (encoding == Encoding.Default) {
          encoding = new UTF8Encoding(false);
        }
      }
      TextReader reader = new StreamReader(stream, encoding);
      // The header read advanced the stream. Rewinding before the reader's first Read makes it
      // start at byte 0, and StreamReader's own BOM detection consumes any mark.
      stream.Position = 0;
      char last = '\0';
      while (true) {
        int c = reader.Read();
        if (c == -1) {
          // The pending buffer is always added at the end. Text ending in a break therefore gets a
          // trailing empty line, e.g. "a\r\n" gives "a" and "", and an empty stream gives one
          // empty line.
          AddBuffer();
          break;
        }
        char ch = (char)c;
        // The first U+FFFD shows the guessed encoding was wrong. Decoding restarts from byte 0 as
        // ANSI and discards the lines collected so far. It happens at most once, because ANSI is
        // excluded by the condition.
        if (ch == '\uFFFD' && encoding != Encoding.Default) {
          encoding = Encoding.Default;
          buffer.Length = 0;
          reader = new StreamReader(stream, encoding);
          stream.Position = 0;
          strings.Clear();
        } else {
          switch (ch) {
            case '\r':
            case '\u2028':
            case '\u2029':
              AddBuffer();
              break;
            case '\n':
              // A \n right after \r completes a CRLF already counted at the \r.
              if (last != '\r') {
                AddBuffer();
              }
              break;
            default:
              buffer.Append(ch);
              break;
          }
        }
        last = ch;
      }
      return strings.ToArray();
    }


    private void AddBuffer() {
      strings.Add(buffer.ToString());
      buffer.Length = 0;
    }
  }
}
