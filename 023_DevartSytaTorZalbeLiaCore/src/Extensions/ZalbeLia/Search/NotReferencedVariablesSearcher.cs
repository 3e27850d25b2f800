/*
 * Lets every non-variable declaration through, and lets a variable through only the first time its
 * name is seen. Accepted variables are stored in a list that Init never clears, so each instance
 * remembers names across all calls to IsAllowed.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Search;

namespace Devart.SytaTor.ZalbeLia.Core.Extensions.ZalbeLia.Search
{
	internal class NotReferencedVariablesSearcher : IDeclarationFilter
	{
		private readonly List<IDeclaration> _allVariableDeclarations = new List<IDeclaration>();

        public bool IsSingleScopeFilter
		{
			get
			{
				return false;
			}
		}

		public void Init(IEnumerable<IDeclaration> declarations)
		{
		}

		public bool IsAllowed(IDeclaration declaration)
		{
			if (declaration.Type != DeclarationType.Variable)
			{
				return true;
			}
			// The comparison mode comes from the incoming declaration: a quoted name is compared
			// case-sensitively, and any other name ignores case.
			StringComparison compareTo = ((declaration.Properties != null && declaration.Properties.IsPropertySupported("IsQuoted") && declaration.Properties.GetProperty<bool>("IsQuoted")) ? StringComparison.InvariantCulture : StringComparison.InvariantCultureIgnoreCase);
			// The declaration is allowed when no stored variable has an equal name. Only allowed
			// variables are recorded, so a second @x (or @X when unquoted) is rejected.
			bool result = _allVariableDeclarations.FindIndex((IDeclaration decl) => string.Compare(decl.Name, declaration.Name, compareTo) == 0) < 0;
			if (result)
			{
				_allVariableDeclarations.Add(declaration);
			}
			return result;
		}
	}
}
