namespace Devart.LinqInsight
{
	/// <summary>
	/// The data context a query starts from: its variable, its type and how it is made.
	/// </summary>
	public interface IQueryProviderInfo
	{
		KnownQueryProviders Kind { get; }
		string Name { get; }
		string TypeName { get; }
		string FullTypeName { get; }
		string PossibleConnectionString { get; }

		/// <summary>
		/// The C# statement that declares the context variable for the query.
		/// </summary>
		string GetCreationCode(string connectionString);
	}
}
