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
      // Binds IDefaultNameMap to DefaultNameMap in the container.
      builder.Register<DefaultNameMap, IDefaultNameMap>();
      builder.Register<Refactor.RefactoringHelper, Refactor.IRefactoringHelper>();
      builder.Register<Core.Features.Refactoring.RefactoringEngine, Core.Features.Refactoring.IRefactoringEngine>();
    }
  }
}
