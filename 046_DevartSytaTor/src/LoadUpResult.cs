/*
 * Holds the declarations and scopes from a load; null arguments become empty lists, so neither
 * property returns null.
 */
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor
{
	public class LoadUpResult
	{
		readonly IList<DeclarationUpdateInfo> _declarations;
		readonly IList<IScope> _scopes;
		
		public IList<DeclarationUpdateInfo> Declarations
		{
			get { return _declarations; }
		}
		
		public IList<IScope> Scopes
		{
			get { return _scopes; }
		}
		
		public LoadUpResult(IList<DeclarationUpdateInfo> declarations, IList<IScope> scopes)
		{
			_declarations = declarations ?? new List<DeclarationUpdateInfo>();
			_scopes = scopes ?? new List<IScope>();
		}
	}
}
