/*
 * Tabbed document that opens as a ShellFloatDocumentForm when floated, and exposes through
 * GetDocumentName the name that the base class keeps protected.
 */
using System.ComponentModel;

namespace Devart.Shell.Studio.ShellImpl.UI
{
  internal class TabbedDocument : DevExpress.XtraBars.Docking2010.Views.Tabbed.Document
  {
    public TabbedDocument()
    {
    }

    public TabbedDocument(IContainer container)
      : base(container)
    {
    }

    public TabbedDocument(DevExpress.XtraBars.Docking2010.Views.Tabbed.IDocumentProperties properties)
      : base(properties)
    {
    }

    internal string GetDocumentName()
    {
      return GetName();
    }

    protected override DevExpress.XtraBars.Docking2010.FloatDocumentForm CreateFloatDocumentForm()
    {
      return new ShellFloatDocumentForm(this);
    }
  }
}
