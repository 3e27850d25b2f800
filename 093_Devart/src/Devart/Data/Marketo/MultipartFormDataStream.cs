/*
 * Presents a multipart/form-data request body as a read-only stream. The constructor builds the
 * opening text (leading boundary, one part per custom form field, then the file part's headers)
 * and the closing boundary in memory. Read then serves the opening bytes, then the file bytes,
 * then the closing bytes, moving through ReadState as each source runs dry. The file content is
 * never copied into the opening or closing buffers, so a large stream is passed through as it is
 * read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace Devart.Data.Marketo
{

#region MultipartFormDataStream
  internal class MultipartFormDataStream : Stream
  {
    const string FORM_ITEM = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"";
    const string FORM_TEXT_KEY_ONLY = "Content-Disposition: form-data; name=\"{0}\"";
    const string FORM_TYPE = "Content-Type: {0}";
    const string FORM_NEWLINE = "\r\n";
    const string FORM_BOUNDARY = "--{0}";

    private enum ReadState
    {
      Header, Body, Footer
    }

    private Stream varg_m_fileStream;
    /// <summary>
    /// Non-null only when the byte-array constructor was used. It marks that this object created
    /// the MemoryStream around the array and must dispose it.
    /// </summary>
    private Byte[] varg_m_fileBlock;

    private MemoryStream varg_m_mStartHeaderStream;
    private MemoryStream varg_m_mEndHeaderStream;
    private ReadState varg_m_State;

    public MultipartFormDataStream(Byte[] file, string fileKey, string fileName, string boundary, IEnumerable<KeyValuePair<string, string>> customFormData, string FileContentType = "text/html")
      : this(new MemoryStream(file), fileKey, fileName, boundary, customFormData, FileContentType)
    {
      varg_m_fileBlock = file;
    }

    /// <summary>
    /// Custom form fields are written before the file part. Each field is followed by a boundary
    /// line, so the file part always starts right after a boundary.
    /// </summary>
    public MultipartFormDataStream(Stream fileStream, string fileKey, string fileName, string boundary, IEnumerable<KeyValuePair<string, string>> customFormData, string FileContentType = "text/html")
    {
      varg_m_State = ReadState.Header;

      varg_m_fileStream = fileStream;
      StringBuilder sb = new StringBuilder();

      sb.AppendFormat(FORM_BOUNDARY, boundary);
      sb.Append(FORM_NEWLINE);

      foreach (KeyValuePair<string, string> data in customFormData)
      {
        sb.AppendFormat(FORM_TEXT_KEY_ONLY, data.Key);
        sb.Append(FORM_NEWLINE);
        sb.Append(FORM_NEWLINE);
        sb.Append(data.Value);
        sb.Append(FORM_NEWLINE);
        sb.AppendFormat(FORM_BOUNDARY, boundary);
        sb.Append(FORM_NEWLINE);
      }

      // The file part's header ends with a blank line, so the file bytes begin the part body
      // directly.
      sb.AppendFormat(FORM_ITEM, fileKey, fileName);
      sb.Append(FORM_NEWLINE);
      sb.AppendFormat(FORM_TYPE, FileContentType);
      sb.Append(FORM_NEWLINE);
      sb.Append(FORM_NEWLINE);
      varg_m_mStartHeaderStream = new MemoryStream(Encoding.UTF8.GetBytes(sb.ToString()), false);

      // Closing text: a CRLF ends the file body, then the boundary with a trailing "--" marks the
      // end of the form.
      sb = new StringBuilder();
      sb.Append(FORM_NEWLINE);
      sb.AppendFormat(FORM_BOUNDARY, boundary);
      sb.Append("--");
      sb.Append(FORM_NEWLINE);
      sb.Append(FORM_NEWLINE);
      varg_m_mEndHeaderStream = new MemoryStream(Encoding.UTF8.GetBytes(sb.ToString()), false);
    }

    /// <summary>
    /// A single call returns bytes from one section only. For example, with a 150-byte opening and
    /// count 4096, the first call returns 150 and the next call starts on the file.
    /// </summary>
    public override int Read(byte[] buffer, int offset, int count)
    {

      int readCount = 0;
      if (varg_m_State == ReadState.Header)
      {
        readCount = varg_m_mStartHeaderStream.Read(buffer, offset, count);
        if (readCount != 0)
          return readCount;
        // The state moves on only after a section returns 0, so an empty file stream moves
        // straight to the footer within the same call.
        varg_m_State = ReadState.Body;
      }
      if (varg_m_State == ReadState.Body)
      {
        readCount = varg_m_fileStream.Read(buffer, offset, count);
        if (readCount != 0)
          return readCount;
        varg_m_State = ReadState.Footer;
      }
      if (varg_m_State == ReadState.Footer)
        readCount = varg_m_mEndHeaderStream.Read(buffer, offset, count);
      return readCount;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (varg_m_mStartHeaderStream != null)
          varg_m_mStartHeaderStream.Dispose();
        if (varg_m_mEndHeaderStream != null)
          varg_m_mEndHeaderStream.Dispose();

        // A caller-supplied file stream is left open for its owner. Only the stream wrapped around
        // a byte array is disposed here.
        if (varg_m_fileBlock != null)
        {
          varg_m_fileBlock = null;
          varg_m_fileStream.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    public override bool CanRead => true;

    public override bool CanSeek => false;

    public override bool CanWrite => false;

    /// <summary>
    /// The total size of all three sections. It reads the file stream's Length, so that stream must
    /// support it.
    /// </summary>
    public override long Length => varg_m_fileStream.Length + varg_m_mStartHeaderStream.Length + varg_m_mEndHeaderStream.Length;

    public override long Position
    {
      get => throw new NotImplementedException();
      set => throw new NotImplementedException();
    }

    public override void Flush() => throw new NotImplementedException();

    public override long Seek(long offset, SeekOrigin origin) => throw new NotImplementedException();

    public override void SetLength(long value)
    {
    }

    public override void Write(byte[] buffer, int offset, int count) => throw new NotImplementedException();
  }
#endregion

}
