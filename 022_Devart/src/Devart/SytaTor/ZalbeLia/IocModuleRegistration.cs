/*
 * Registers implementation-to-interface mappings with the IoC container builder. Most are unnamed
 * single mappings, while eight view model providers share IZalbeLiaViewModelProvider and differ
 * only by a name string. Changing one of those strings changes the name under which that provider
 * is registered.
 */
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia.Internal;
using Devart.Shell;

#nullable enable
namespace Devart.SytaTor.ZalbeLia
{
  [IocRegistration]
  internal class IocModuleRegistration : IIocModuleRegistration
  {
    public void Register(IIocContainerBuilder builder)
    {
      builder.Register<Core.Features.DefaultNameMap, IDefaultNameMap>();
      builder.Register<DeclarationRepository.DeclarationRenderer, DeclarationRepository.IDeclarationRenderer>();
      builder.Register<Refactor.RefactoringHelper, Refactor.IRefactoringHelper>();
      builder.Register<Core.Features.Refactoring.RefactoringEngine, Core.Features.Refactoring.IRefactoringEngine>();
      // The view model providers of a window's controllers, by the names ZalbeLiaControllersViewModelProvider asks for.
      builder.Register<Core.Features.SmartTag.SmartTagViewModelProvider, Core.Features.Common.Interfaces.IZalbeLiaViewModelProvider>("SmartTagViewModelProvider");
      builder.Register<Core.Features.Navigation.NavigationViewModelProvider, Core.Features.Common.Interfaces.IZalbeLiaViewModelProvider>("NavigationViewModelProvider");
      builder.Register<Core.Features.ParameterInfo.ParameterInfoViewModelProvider, Core.Features.Common.Interfaces.IZalbeLiaViewModelProvider>("ParameterInfoViewModelProvider");
      builder.Register<Core.Features.MemberList.MemberListViewModelProvider, Core.Features.Common.Interfaces.IZalbeLiaViewModelProvider>("MemberListViewModelProvider");
      builder.Register<Core.Features.Highlight.HighlightViewModelProvider, Core.Features.Common.Interfaces.IZalbeLiaViewModelProvider>("HighlightViewModelProvider");
      builder.Register<Core.Features.AutoFormat.AutoFormatViewModelProvider, Core.Features.Common.Interfaces.IZalbeLiaViewModelProvider>("AutoFormatViewModelProvider");
      builder.Register<Core.Features.QuickInfo.QuickInfoViewModelProvider, Core.Features.Common.Interfaces.IZalbeLiaViewModelProvider>("QuickInfoViewModelProvider");
      builder.Register<Core.Features.Navigation.NavigateToBeginEndViewModelProvider, Core.Features.Common.Interfaces.IZalbeLiaViewModelProvider>("NavigateToBeginEndViewModelProvider");
      builder.Register<Core.Features.Highlight.InsertMarkersDataProvider, Core.Features.Highlight.IInsertMarkersDataProvider>();
      // QuickInfoViewModelProvider is registered twice: once by name as a view model provider and
      // once unnamed as IQuickInfoDataProvider.
      builder.Register<Core.Features.QuickInfo.QuickInfoViewModelProvider, Core.Features.QuickInfo.IQuickInfoDataProvider>(); // the member list's and tips' quick info
    }
  }
}
