namespace Devart.Common
{
	/// <summary>Handles an event that carries one typed parameter.</summary>
	public delegate void ParamEventHandler<TParam>(object sender, ParamEventArgs<TParam> e);
}
