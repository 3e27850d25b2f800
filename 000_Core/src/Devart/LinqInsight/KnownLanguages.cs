namespace Devart.LinqInsight
{
	public enum KnownLanguages
	{
		CSharp,
		VisualBasic
	}
}
