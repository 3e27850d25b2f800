/*
 * Declares event handler delegates whose event arguments carry one or two typed parameters.
 */
namespace Devart.Common
{
    public delegate void ParamEventHandler<TParam>(object sender, ParamEventArgs<TParam> e);
    public delegate void ParamEventHandler<TParam1, TParam2>(object sender, ParamEventArgs<TParam1, TParam2> e);
}
