using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.SqlServer;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;

namespace ZalbeLiaQuickInfo
{
  internal class DatabaseQuickInfoController : QuickInfoController
  {
    /// <summary>
    /// All dependencies pass straight to the base; this subclass only swaps the context helper.
    /// </summary>
    public DatabaseQuickInfoController(IIocContainer d, IZalbeLiaWindowHost e, IZalbeLiaEnvironmentDescriptor f, IHostManager i, LayoutManager m)
      : base(d, e, f, i, m)
    {
    }

    /// <summary>
    /// The helper gets this controller and its NameConverter.
    /// </summary>
    protected override IContextHelper CreateContextHelper()
    {
      return new YPspbCIJWPw8fiVL79D.SqlContextHelper(this, NameConverter);
    }
  }
}
