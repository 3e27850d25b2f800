/*
 * A parameter info controller that, on a typed space, asks the host manager to refresh the context
 * at ContextPosition before the base auto-show logic runs.
 */
namespace o9CP
{
    using Devart.SytaTor;
    using Devart.SytaTor.ZalbeLia;
    using Devart.Shell;

    internal sealed class SqlServerParameterInfoController : ParameterInfoController
    {
        public SqlServerParameterInfoController(IIocContainer container, IZalbeLiaWindowHost windowHost, IZalbeLiaEnvironmentDescriptor descriptor, IHostManager hostManager, LayoutManager layoutManager) : base(container, windowHost, descriptor, hostManager, layoutManager)
        {
        }

        protected override void DoAutoShow(char c)
        {
            // Only a space triggers the refresh; every character, space included, still reaches
            // base.DoAutoShow.
            if (c == ' ')
            {
                base.hostManager.StartUpdateContext(this, base.ContextPosition);
            }
            base.DoAutoShow(c);
        }
    }
}
