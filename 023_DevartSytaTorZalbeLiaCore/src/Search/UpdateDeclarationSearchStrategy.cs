/*
 * A variant of OriginalDeclarationSearchStrategy that skips the source-text step and queues member
 * loads as Update requests of type Members instead of on-demand requests.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core;

namespace Devart.SytaTor.ZalbeLia.Core.Search
{
  public class UpdateDeclarationSearchStrategy : OriginalDeclarationSearchStrategy
  {
    public UpdateDeclarationSearchStrategy(IDeclaration declaration, SearchStrategyParameters parameters) : base(declaration, parameters)
    {
    }

    protected override bool LoadSourceText
    {
      get { return false; }
    }

    protected override void LoadMembers(IIncompletesStorage loader, ICompositeDeclaration composite)
    {
      var updateInfo = new DeclarationUpdateInfo(composite, DeclarationUpdateReason.Update, DeclarationUpdateType.Members, composite.Members.LoadUpMask);

      loader.AddUpdateInfo(updateInfo);
    }
  }
}
