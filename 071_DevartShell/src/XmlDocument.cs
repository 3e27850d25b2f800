/*
 * Specializes the text document for XML by choosing the XML editor, a UTF-8 fallback encoding, the
 * XML icon and a "Code" primary view. A new document starts with an XML declaration but is not
 * marked modified, and the XML filter is listed ahead of the text filter.
 */
namespace Devart.Shell
{
	using System;
  using System.Collections;
  using System.Text;

  public class XmlDocument: TextDocument
  {
    public XmlDocument(string moniker, Encoding encoding, IHierarchy hierarchy, INode item, bool isNew)
      : base(moniker, encoding, hierarchy, item, "Code")
    {
      // The declaration is set and then SetModified(false) runs, so a new document with only the
      // header isn't counted as edited, while IsNew stays true.
      if (isNew)
      {
        ((ITextEditor)Views["Code"].Control).Text = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + Environment.NewLine;
        SetModified(false);
        this.IsNew = true;
      }
    }

    protected override TextEditorType EditorType
    {
      get
      {
        return TextEditorType.XmlEditor;
      }
    }

    public override int ImageId
    {
      get
      {
        return (int)ImageIndex.XmlFile;
      }
    }

    protected override Encoding DefaultEncoding
    {
      get
      {
        return Encoding.UTF8;
      }
    }

    public override string MapLogicalView(string viewName)
    {
      // Both "Text" and "Code" map to "Code", the only view registered here; any other name gives
      // an empty string.
      if (String.IsNullOrEmpty(viewName) || (!viewName.Equals("Text", StringComparison.OrdinalIgnoreCase) && !viewName.Equals("Code", StringComparison.OrdinalIgnoreCase)))
        return string.Empty;
      return "Code";
    }

    public override void GetFormatList(IList formatList, ref int currentFormatIndex)
    {
      // The base call inserts the text filter at 0, and inserting the XML filter at 0 pushes it to
      // 1, giving [XML, Text] with XML selected.
      base.GetFormatList(formatList, ref currentFormatIndex);
      formatList.Insert(0, GlossaryRes.XmlFileFilter);
      currentFormatIndex = 0;
    }
  }
}
