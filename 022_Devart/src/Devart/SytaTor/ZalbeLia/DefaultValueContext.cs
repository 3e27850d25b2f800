using Devart.SytaTor.ZalbeLia.Core.Contexts;
namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents a class that processes an expression that can be used as 
	/// the default value of a table column or database parameter.
	/// </summary>
	public class DefaultValueContext : ExpressionContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DefaultValueContext" /> class.
		/// </summary>
		/// <param name="id">An ID of a code context.</param>
		public DefaultValueContext(CodeContexts id) : base(id)
		{
		}
	}
}
