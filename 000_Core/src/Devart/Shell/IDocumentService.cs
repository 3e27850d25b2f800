using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Devart.Shell
{
  /// <summary>
  /// Keeps the open documents and the document factories: creates, finds, saves and closes
  /// documents and tells about each step.
  /// </summary>
  [Guid("FA5CE1CB-D78C-4E79-B2FC-6C9CD807A221")]
  public interface IDocumentService : IEnumerable
  {
    int Count { get; }

    IDocument this[int index] { get; }

    IDocument ActiveDocument { get; set; }

    int Add(IDocument document);

    int Remove(IDocument document);

    bool Contains(IDocument document);

    IDocument CreateDocument(string moniker, string view, Guid factoryId, bool createNew, Encoding encoding, IHierarchy hierarchy, INode item);

    IDocument CreateDocument(string moniker, string view, Guid factoryId, bool createNew, Encoding encoding, IHierarchy hierarchy, INode item, bool isModal);

    IDocument FindDocument(string moniker);

    /// <summary>Whether the moniker names a file (and not, for example, a database object).</summary>
    bool IsFileDocument(string moniker);

    bool IsDocumentViewSupported(Guid factoryId, string moniker, string documentView);

    bool CloseDocument(IDocument document, SaveOptions saveOptions);

    /// <summary>Closes the documents (all of them for null); false when the user cancelled.</summary>
    bool CloseDocuments(IEnumerable<IDocument> documents, SaveOptions saveOptions = SaveOptions.Default);

    bool SaveDocument(IDocument document, SaveOptions saveOptions, string newFileName);

    bool SaveDocuments(ICollection<IDocument> documents, SaveOptions saveOptions);

    void NotifyDocumentChanged(IDocument document, bool reloaded);

    void RegisterDocumentFactory(Guid factoryId, IDocumentFactory factory);

    IDocumentFactory GetFactory(Guid factoryId);

    Guid[] GetFactoryList();

    Guid[] GetFactoryList(string moniker, bool excludeUniversalFactories);

    string GetFactoryName(Guid factoryId);

    /// <summary>The file dialog filter ("Name|pattern|...") of the factories' filters that have all the usage bits.</summary>
    string GetOpenDialogFilter(FilterUsages usageMask);

    Guid GetFactoryModuleId(Guid factoryId);

    Guid GetFactoryMainModuleId(Guid factoryId);

    event DocumentEventHandler DocumentAdded;

    event EventHandler ActiveDocumentChanged;

    event DocumentClosingEventHandler DocumentClosing;

    event DocumentEventHandler DocumentClosed;

    event DocumentEventHandler DocumentActivated;

    event DocumentEventHandler DocumentDeactivated;

    event DocumentSavingEventHandler DocumentSaving;

    event DocumentSavedEventHandler DocumentSaved;

    event DocumentEventHandler DocumentChanged;

    event DocumentEventHandler DocumentReloaded;
  }
}
