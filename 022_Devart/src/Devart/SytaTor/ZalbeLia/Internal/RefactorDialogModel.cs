/*
 * Internal contracts used by UI parts: a command handler with an availability flag plus update and
 * invoke steps, a disposable host attachment that attaches to and detaches from an IHostManager, a
 * provider of a text-colour list, a node cloner, a filter handler, and a data source describing a
 * tree table's rows, columns, cells and child nodes. The interfaces do not reference one another
 * and share no state, so each can be implemented separately.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Devart.Common;
using Devart.SytaTor.Interfaces;
using Devart.Shell;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Refactor;
using Devart.SytaTor.Utils;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.Resources;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;

namespace Devart.SytaTor.ZalbeLia.Internal
{
  internal interface ICommandHandler : ICommandTarget
  {
    bool IsAvaliable
    {
      get;
    }

    /// <summary>
    /// UpdateCommand and InvokeCommand take the status by ref, so an implementation reports the
    /// resulting command status back to its caller through that argument.
    /// </summary>
    void UpdateCommand(ICommand targetCommand, ref CommandStatus status, object args);

    void InvokeCommand(ICommand targetCommand, ref CommandStatus targetStatus, object parametersToIgnore);

  }

  internal interface IHostAttachment : IDisposable
  {
    void Attach(IHostManager host);
    void Detach(IHostManager host);
  }

  internal interface ITextColorsProvider
  {
    List<TextColor> TextColors
    {
      get;
    }

  }

  internal interface INodeCloner
  {
    /// <summary>
    /// Clone receives the parent the copy will belong to, so the copy can sit under a different
    /// hierarchy than the source node.
    /// </summary>
    INode Clone(INode target, IHierarchy parent);
  }

  internal interface IFilterHandler
  {
    void BeforeFiltration(string value);

    bool AfterFiltration();

    bool CanFilterPrevious(string previousFilter, string currentFilter);

    FilterAction GetFilterAction(object node, out bool cache);
  }

  internal interface ITreeTableSource
  {
    TreeTable GetTable();
    TreeTable GetChildTable(object node);
    IList GetChildren(object node);

    int GetColumnCount();

    int GetRowCount();

    TreeCellControl GetCell(object node, TreeTableColumn column);

    int GetCellWidth(object node, TreeTableColumn column);

    bool HasChildren(object node);

    bool IsExpanded(object node);

    T GetCellValue<T>(object node, TreeTableColumn column);

  }
}
