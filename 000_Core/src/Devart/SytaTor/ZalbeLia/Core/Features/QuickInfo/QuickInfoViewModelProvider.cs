using System.Drawing;
using System.Linq;
using Devart.Shell;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Interfaces;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.SytaTor.ZalbeLia.Core.Search;

namespace Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo
{
  /// <summary>
  /// The quick info of a window (no file held it; written from its callers: 023's
  /// ZalbeLiaControllersViewModelProvider asks for it by name, 022's member list and tip windows as
  /// IQuickInfoDataProvider): the declaration under the caret, a member list item or a declaration
  /// path found by 023's QuickInfoDataProvider and built into a tip by 023's QuickInfoDataBuilder,
  /// with what the tip needs to build it again once what was incomplete is loaded.
  /// </summary>
  public class QuickInfoViewModelProvider : IZalbeLiaViewModelProvider, IQuickInfoDataProvider
  {
    private readonly IZalbeLiaEnvironmentDescriptor environment;
    private readonly QuickInfoDataProvider dataProvider;
    private readonly QuickInfoDataBuilder builder;

    public QuickInfoViewModelProvider(IIocContainer container, IZalbeLiaEnvironmentDescriptor environment)
    {
      this.environment = environment;
      dataProvider = new QuickInfoDataProvider(container);
      builder = new QuickInfoDataBuilder(container);
    }

    /// <summary>Null unless the context is a quick info's with a prompt type.</summary>
    public object GetViewModel(ContextProcessData result)
    {
      var context = result.Context.SyntaxContext as IQuickInfoContext;
      if (context == null || context.Type == QuickInfoPromptType.None || result.Context.CodeContext == null)
        return null;
      return GetData(context, result.Context.CodeContext, result.Request.AbsolutePosition);
    }

    /// <summary>A declaration's tip, or a snippet's.</summary>
    public QuickInfoViewModel GetData(ICompletionItem item, Point position)
    {
      var declaration = item as IDeclaration;
      return declaration == null ? builder.BuildSnippetData(item)
        : builder.BuildData(new RepositorySearchResult<IDeclaration>(declaration, new IncompletesStorage(0), 0), position);
    }

    public QuickInfoViewModel GetData(DeclarationPath path, Point position)
    {
      IRepositorySearchResult<IDeclaration> found = DeclarationByPathSearchStrategy.SearchPath(path);
      return WithUpdateInfo(builder.BuildData(found, position), found.IncompleteInfo, position, info => info.DeclarationPath = path);
    }

    public QuickInfoViewModel GetData(IQuickInfoContext syntaxContext, ICodeContext codeContext, Point position)
    {
      var found = dataProvider.GetList(environment, syntaxContext, codeContext);
      var first = new RepositorySearchResult<IDeclaration>(found.Result?.FirstOrDefault(), found.IncompleteInfo, found.Version);
      QuickInfoViewModel model = WithUpdateInfo(builder.BuildData(first, position), found.IncompleteInfo, position, info =>
      {
        info.SyntaxContext = syntaxContext;
        info.CodeContext = codeContext;
      });
      // The tip stands at the name the context found, and stays while the pointer rests on it (022's QuickInfoController).
      if (model?.UpdateInfo != null)
      {
        model.DispayStart = syntaxContext.Start;
        model.Span = new Devart.Shell.TextSpan(syntaxContext.Start, syntaxContext.End);
      }
      return model;
    }

    private QuickInfoViewModel WithUpdateInfo(QuickInfoViewModel model, IIncompletesStorage incompleteInfo, Point position, System.Action<QuickInfoUpdateInfo> fill)
    {
      if (model == null || model == QuickInfoViewModel.Incomplete)
        return model;
      model.UpdateInfo = new QuickInfoUpdateInfo { IncompleteInfo = incompleteInfo, DataProvider = this, RequestedPosition = position };
      fill(model.UpdateInfo);
      return model;
    }
  }
}
