namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// standard search strategies constants
	/// </summary>
    internal static class SearchStrategies
	{
		/// <summary>
		/// declaration members
		/// </summary>
		public const string DeclarationMembers = "DeclarationMembers";
		/// <summary>
		/// TableSource members
		/// </summary>
		public const string TableSourceMembers = "TableSourceMembers";
	} 
}
