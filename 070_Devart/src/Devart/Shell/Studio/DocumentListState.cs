/*
 * Reads one saved document-list entry from the current element of an XML reader into a plain
 * settings holder. Restore2 maps the element's attributes onto the properties. Restore1 calls
 * Restore2 and then renumbers the image id through Convert1, so the two differ only in that
 * remapping. GetAttribute does not move the reader, so callers must position it on the element
 * first.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace Devart.Shell.Studio
{
  class DocumentListState
  {
    string FName;
    string FFile;
    Encoding FEncoding;
    bool FIsModified;
    bool FIsNew;
    string FCacheFile;
    Guid FLogicalView;
    Guid FCategory;
    int FImageId;
    bool FIsActive;
    string FToolTip;

    public string Name
    {
      get { return FName; }
      set { FName = value; }
    }

    public string File
    {
      get { return FFile; }
      set { FFile = value; }
    }

    public Encoding Encoding
    {
      get { return FEncoding; }
      set { FEncoding = value; }
    }

    public bool Modified
    {
      get { return FIsModified; }
      set { FIsModified = value; }
    }

    public bool IsNew
    {
      get { return FIsNew; }
      set { FIsNew = value; }
    }

    public string CacheFile
    {
      get { return FCacheFile; }
      set { FCacheFile = value; }
    }

    public Guid LogicalView
    {
      get { return FLogicalView; }
      set { FLogicalView = value; }
    }

    public Guid Category
    {
      get { return FCategory; }
      set { FCategory = value; }
    }

    public int ImageId
    {
      get { return FImageId; }
      set { FImageId = value; }
    }

    public bool Active
    {
      get { return FIsActive; }
      set { FIsActive = value; }
    }

    public string ToolTip
    {
      get { return FToolTip; }
      set { FToolTip = value; }
    }

    /// <summary>
    /// Use this for entries whose imageId needs the Convert1 renumbering. For example, a stored
    /// 1001 comes back as 801.
    /// </summary>
    public static DocumentListState Restore1(XmlTextReader reader)
    {
      DocumentListState snapshotItem = Restore2(reader);
      snapshotItem.ImageId =  Convert1(snapshotItem.ImageId);
      return snapshotItem;
    }

    public static DocumentListState Restore2(XmlTextReader reader)
    {
      DocumentListState snapshotItem = new DocumentListState();
      snapshotItem.Name = reader.GetAttribute("name");
      snapshotItem.File = reader.GetAttribute("file");
      // Encoding and Category start at their defaults here. They are replaced below only when
      // their optional attributes are present and non-empty.
      snapshotItem.Encoding = null;
      // Each flag is true when its attribute exists with any non-empty value, and false when the
      // attribute is missing or empty.
      snapshotItem.Modified = !string.IsNullOrEmpty(reader.GetAttribute("modified"));
      snapshotItem.IsNew = !string.IsNullOrEmpty(reader.GetAttribute("new"));
      snapshotItem.CacheFile = reader.GetAttribute("cachefile");
      // The editorFactory and imageId attributes are required. new Guid and int.Parse throw on a
      // missing attribute or malformed text, so the whole restore fails.
      snapshotItem.LogicalView = new Guid(reader.GetAttribute("editorFactory"));      
      snapshotItem.Category = Guid.Empty;
      snapshotItem.ImageId = int.Parse(reader.GetAttribute("imageId"));
      snapshotItem.Active = !string.IsNullOrEmpty(reader.GetAttribute("active"));
      snapshotItem.ToolTip = reader.GetAttribute("tooltip");

      string encodingAttr = reader.GetAttribute("encCodePage");
      string categoryAttr = reader.GetAttribute("categoryId");
      // encCodePage is parsed as a numeric code page, and Encoding.GetEncoding throws if that code
      // page is unknown.
      if (!string.IsNullOrEmpty(encodingAttr))
        snapshotItem.Encoding = Encoding.GetEncoding(int.Parse(encodingAttr));
      if (!string.IsNullOrEmpty(categoryAttr))
        snapshotItem.Category = new Guid(categoryAttr);
      return snapshotItem;
    }

    /// <summary>
    /// Renumbers an image id. Two ids have fixed results. Any other id is shifted by an offset
    /// chosen from its hundred-block, and an id in an unlisted block is returned unchanged.
    /// </summary>
    static int Convert1(int inId)
    {
      switch (inId)
      {
        case 1001: return 801;
        case 1019: return 3525;
        default: break;
      }

      // Rounds down to the hundred. For example, 1850 gives 1800, so dif is -300 and the result is
      // 1550. 950 gives 900, which matches no case, so 950 is returned.
      int t500 = 100 * (inId / 100);
      int dif = 0;
      switch (t500)
      {
        case 1000:  dif = -200;   break;
        case 1800:  dif = -300;   break;
        case 2600:  dif = -700;   break;
        case 4100:  dif = 6200;   break;
        case 4200:  dif = -1600;  break;
        case 4800:  dif = -1800;  break;
        case 10200: dif = -6700;  break;
        case 20000: dif = -16900; break;
        case 30000: dif = -26300; break;
      }

      return inId + dif;
    }
  }
}
