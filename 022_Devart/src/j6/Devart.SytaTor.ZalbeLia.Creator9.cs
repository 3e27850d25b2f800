/*
 * Builds the quick-info view model for a completion item. Items of type e4 go to the
 * IQuickInfoDataProvider resolved for the environment, along with the caret position. Other items
 * become a snippet view model, or null, without awaiting anything. The snippet models show the
 * snippet's code one line per row in the editor's "Code" text color.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;

namespace j6
{
  internal class QuickInfoLoader
  {
    private readonly IQuickInfoDataProvider dataProvider;

    public QuickInfoLoader(IIocContainer container, IZalbeLiaEnvironmentDescriptor environment)
    {
      // The provider is resolved with the environment as a key, so each environment can use its
      // own provider.
      this.dataProvider = container.Resolve<IQuickInfoDataProvider>((object) environment);
    }

    public async Task<QuickInfoViewModel> GetQuickInfoAsync(ICompletionItem item, Point position)
    {
      e4 objectItem = (object) item as e4;
      if (objectItem == null)
        return this.CreateSnippetQuickInfo(item);
      return await this.dataProvider.GetData(objectItem.O6A(), position);
    }

    private QuickInfoViewModel CreateSnippetQuickInfo(object item)
    {
      // Snippet quick info is built only while the "CodeSnippets" feature is available; otherwise
      // the result is null.
      bool flag = ServiceManager.Features.IsAvailable("CodeSnippets");
      QuickInfoViewModel viewModel = (QuickInfoViewModel) null;
      if (flag && item is CodeSnippet)
        viewModel = this.FromSnippet((CodeSnippet) item);
      else if (flag && item is lF)
        viewModel = this.FromSnippetItem((lF) item);
      return viewModel;
    }

    private QuickInfoViewModel FromSnippet(CodeSnippet snippet)
    {
      return new QuickInfoViewModel()
      {
        ImageIndex = snippet.ImageIndex,
        OverlayIndex = snippet.OverlayIndex,
        Caption = snippet.Shortcut,
        Description = snippet.Description,
        DataTable = this.CreateCodeRows(snippet, this.GetCodeColor())
      };
    }

    private QuickInfoViewModel FromSnippetItem(lF item)
    {
      return new QuickInfoViewModel()
      {
        ImageIndex = item.Snippet.ImageIndex,
        OverlayIndex = item.Snippet.OverlayIndex,
        Caption = item.Snippet.Title,
        Description = item.Snippet.Description,
        DataTable = this.CreateCodeRows(item.Snippet, this.GetCodeColor())
      };
    }

    private List<Row> CreateCodeRows(CodeSnippet snippet, Color color)
    {
      List<Row> rowList = new List<Row>();
      // Carriage returns are removed before splitting, so Windows and Unix line endings give the
      // same lines; empty lines are skipped. Example: "a\r\n\r\nb" becomes "a\n\nb", splits into
      // "a", "" and "b", and gives two rows.
      foreach (string text in snippet.Code.Replace("\r", "").Split('\n'))
      {
        if (!string.IsNullOrEmpty(text))
        {
          Row row = new Row() {
            Cells = new List<Cell>()
            {
              new Cell(text, -1, color)
            }
          };
          rowList.Add(row);
        }
      }
      return rowList;
    }

    private Color GetCodeColor()
    {
      // Reads the "Code" entry from the "Text" value of FontColorsOptions; the SortedList indexer
      // throws if that key is missing.
      return ((TextElement) ((SortedList<string, ColoredElement>) ServiceManager.Options.GetValue("Text", "FontColorsOptions"))["Code"]).ForeColor;
    }
  }
}
