/*
 * An XML variant of the text document that uses the "Code" view, reads with UTF-8 when no encoding
 * is fixed, and puts the XML file filter first. A newly created document is seeded with an XML
 * declaration and left unmodified.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime;

using Devart.Shell;

public class XmlTextDocument : TextDocument
{
    public XmlTextDocument(string fileName, System.Text.Encoding encoding, IHierarchy hierarchyItem, INode nodePart, bool create)
        : base(fileName, encoding, hierarchyItem, nodePart, "Code")
    {
        // The editor already exists here, because the base constructor attached the view.
        if (create)
        {
            ((ITextEditor)Views["Code"].Control).Text = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + Environment.NewLine;
            // Clears the modified flag so the seeded declaration alone does not count as an edit.
            SetModified(false);
            this.CanEdit = true;
        }
    }

    protected override TextEditorType GetEditorType()
    {
        // Chooses the code editor unless the IDE is Visual Studio; this runs from the base
        // constructor before this class's constructor body.
        if (ServiceManager.Shell.IdeType != IdeType.VisualStudio)
            return TextEditorType.Code;
        return base.GetEditorType();
    }

    public override int GetFileTypeCode()
    {
        return 45;
    }

    protected override System.Text.Encoding GetDefaultEncoding()
    {
        return System.Text.Encoding.UTF8;
    }

    public override string NormalizeFormat(string key)
    {
        if (String.IsNullOrEmpty(key))
            return String.Empty;
        // Both "Text" and "Code" map to the "Code" view.
        if (key.Equals("Text", StringComparison.OrdinalIgnoreCase)
            || key.Equals("Code", StringComparison.OrdinalIgnoreCase))
            return "Code";
        return String.Empty;
    }

    public override void AddFileFilter(IList filterPatterns, ref int defaultFilterIndex)
    {
        // The base call inserts the text filter; the XML filter then goes in front of it, and
        // index 0 makes XML the default.
        base.AddFileFilter(filterPatterns, ref defaultFilterIndex);
        filterPatterns.Insert(0, GlossaryRes.XmlFileFilter);
        defaultFilterIndex = 0;
    }
}
