namespace SqlAnalysis.Resolution
{
	/// <summary>
	/// Query analyzer that substitutes the default schema owner for omitted owner names.
	/// </summary>
	internal class DefaultOwnerQueryAnalyzer : global::Devart.SytaTor.ScriptSupport.SelectQueryAnalyzer
	{
		/// <summary>
		/// Initializes new instance of <c>DefaultOwnerQueryAnalyzer</c> class.
		/// </summary>
		/// <param name="c">Container with registered SytaTor services required for the class functioning.</param>
		public DefaultOwnerQueryAnalyzer(global::Devart.Shell.IIocContainer c) : base(c)
		{
		}

		/// <summary>
		/// Returns database object default owner for specified object type.
		/// </summary>
		/// <param name="c">Database object type to get default owner for.</param>
		/// <returns>Object owner.</returns>
		protected override string GetDefaultOwner(global::Devart.SytaTor.DbObjectType c)
		{
			// Only the Schema type uses the second defaultOwners entry; other types keep the base
			// default.
			return c == global::Devart.SytaTor.DbObjectType.Schema ? defaultOwners[1] : base.GetDefaultOwner(c);
		}

		/// <summary>
		/// Resolves default names usage (database, user, owner) in parsed reference identifiers.
		/// </summary>
		/// <param name="c">Reference identifiers extracted from a SQL statement.</param>
		/// <param name="f">Index of the identifier part that precedes the owner.</param>
		/// <param name="n">Index of the identifier part checked against the identifier count.</param>
		protected override void ResolveDefaultNames(string[] c, ref int f, ref int n)
		{
			// n is always incremented, but f is decremented only when the array is longer than the
			// original n, because && short-circuits; both changes carry into the base call.
			if (c.Length > n++ && string.IsNullOrEmpty(c[--f]))
			{
				// An empty or null owner part is replaced so later lookups see a complete name.
				c[f] = GetDefaultOwner(global::Devart.SytaTor.DbObjectType.Schema);
			}
			// The base call receives the already shifted f and n values.
			base.ResolveDefaultNames(c, ref f, ref n);
		}
	}
}
