/*
 * Specializes the quick-info controller by supplying a SqlContextHelper built from this controller
 * and its NameConverter; the constructor passes every dependency unchanged to the base
 * QuickInfoController.
 */
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.SqlServer;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;

namespace ZalbeLiaQuickInfo
{
  internal class DatabaseQuickInfoController : QuickInfoController
  {
    public DatabaseQuickInfoController(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager)
      : base(container, host, environment, hostManager, layoutManager)
    {
    }

    protected override IContextHelper CreateContextHelper()
    {
      // Each call constructs a new helper instance rather than reusing one.
      return new YPspbCIJWPw8fiVL79D.SqlContextHelper(this, NameConverter);
    }
  }
}
