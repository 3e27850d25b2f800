/*
 * Finds the database declaration whose name matches the one given at construction, ignoring case,
 * searching the scopes in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor
{
	public class UpdateScopeSearchStrategy
		: IDeclarationSearchStrategy<IDeclaration>
	{
		readonly string m_database;

		public UpdateScopeSearchStrategy(string database)
		{
			m_database = database;
		}


		public IDeclaration Search(IList<IScope> scopes, IIncompletesStorage loader, CancellationToken token)
		{
			if (scopes.Count > 0)
			{
				foreach (IScope scope in scopes)
				{
					// A scope that returns null counts as having no databases; the first match is
					// returned, and null if none matches.
					foreach (IDeclaration item in scope.GetDeclarations(DeclarationType.Database) ?? Enumerable.Empty<IDeclaration>())
					{
						if (String.Equals(item.Name, m_database, StringComparison.InvariantCultureIgnoreCase))
						{
							return item;
						}
					}
				}
			}
			return null;
		}

		public IDeclaration FilterResults(IDeclaration list)
		{
			return list;
		}
	}
}
