using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Devart.Data.Marketo
{
  /// <summary>
  /// The multipart/form-data body of a file upload (094's MarketoStandardQuery returns it as its
  /// request stream, under the boundary its content type names): each form field as a part, then
  /// the file's bytes as the part named by the content field, with its file name and type.
  /// </summary>
  internal sealed class MarketoMultipartContent : MemoryStream
  {
    public MarketoMultipartContent(byte[] content, string contentField, string fileName, string boundary, List<KeyValuePair<string, string>> fields, string mimeType)
    {
      foreach (KeyValuePair<string, string> field in fields)
        Write(string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n", boundary, field.Key, field.Value));
      if (content != null)
      {
        Write(string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\"\r\nContent-Type: {3}\r\n\r\n", boundary, contentField, fileName, mimeType ?? "application/octet-stream"));
        Write(content, 0, content.Length);
        Write("\r\n");
      }
      Write(string.Format("--{0}--\r\n", boundary));
      Position = 0;
    }

    private void Write(string text)
    {
      byte[] bytes = Encoding.UTF8.GetBytes(text);
      Write(bytes, 0, bytes.Length);
    }
  }
}
