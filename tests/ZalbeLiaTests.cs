using System;
using System.ComponentModel;
using System.Linq;
using Devart.Shell;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Moq;
using Xunit;

namespace Tests
{
  // 024's product (the ZalbeLia add-in's ProductInfo) asks the licence manager when its type starts: with no
  // licence the user gets no product, and every use of the class fails with the licence's refusal inside.
  public class ZalbeLiaTests
  {
    [Fact]
    public void TheAddInsProductRefusesToStartWithoutALicence()
    {
      Type productInfo = typeof(IProductInfo).Assembly.GetType("FeHu5oNhTblWR1qqeq.ProductInfo", true);
      Exception error = Record.Exception(() => Activator.CreateInstance(productInfo, true));
      bool typeRefused = false;
      for (; error != null && !(error is LicenseException); error = error.InnerException)
        typeRefused |= error is TypeInitializationException;
      Assert.True(typeRefused);
      Assert.IsType<LicenseException>(error);
    }

    // The add-in's module attached as the shell's loader attaches it, with the studio's features (none of
    // CodeSnippets, GoToDefinition, RefactorRename): Clear Suggestions, its own handler, empties the
    // declaration repository and, the completion being off, sends it no further; Rename gets no handler.
    [Fact]
    public void ClearSuggestionsEmptiesTheDeclarationRepository()
    {
      var repository = new Mock<IDeclarationRepository>();
      Guid[] ids = { typeof(IFeaturesService).GUID, typeof(IOptionService).GUID, typeof(IAnalyticsService).GUID, typeof(IDeclarationRepository).GUID };
      object[] services = { new Mock<IFeaturesService>().Object, new Mock<IOptionService>().Object, new Mock<IAnalyticsService>().Object, repository.Object };
      object[] previous = ids.Select(id => ServiceManager.TryGetService(id)).ToArray();
      try
      {
        for (int i = 0; i < ids.Length; i++)
          ServiceManager.AddService(ids[i], services[i]);
        var module = new ZalbeLiaModule();
        module.Attach(null);
        Func<string, ICommand> command = name => Mock.Of<ICommand>(c => c.Name == name && c.Group == "ZalbeLia");

        Assert.Equal(CommandStatus.StatusNotSupported, ((ICommandTarget)module).InvokeCommand(command("RefactorRename"), null));
        ((ICommandTarget)module).InvokeCommand(command("ClearSuggestions"), null);
        repository.Verify(r => r.Clear(), Times.Once());
      }
      finally
      {
        for (int i = 0; i < ids.Length; i++)
        {
          object service = previous[i];
          ServiceManager.RegisterService(ids[i], id => service);
        }
      }
    }
  }
}
