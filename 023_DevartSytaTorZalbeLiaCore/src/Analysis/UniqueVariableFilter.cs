/*
 * Declaration filter that lets through only the first variable with a given name across all the
 * calls it receives, and passes every other declaration. It keeps the variables it has seen, so
 * one instance holds state across scopes, and Init does nothing.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Search;
using System;
using System.Collections.Generic;
namespace Devart.SytaTor.ZalbeLia.Core.Analysis
{
	internal class UniqueVariableFilter : IDeclarationFilter
	{
		private readonly List<IDeclaration> variables = new List<IDeclaration>();

		public                              UniqueVariableFilter()
		{
		}

		public bool                         IsSingleScopeFilter
		{
			get
			{
				return false;
			}
		}

		public void                         Init(IEnumerable<IDeclaration> declarations)
		{
		}

		public bool                         IsAllowed(IDeclaration declaration)
		{
			// Non-variable declarations always pass and are not recorded.
			if (declaration.Type != DeclarationType.Variable)
			{
				return true;
			}
			// The name is compared case-sensitively only when the checked declaration has a true
			// IsQuoted property. For example, an unquoted "x" followed by an unquoted "X" rejects
			// the second.
			StringComparison comparison  = ((declaration.Properties != null && declaration.Properties.IsPropertySupported("IsQuoted") && declaration.Properties.GetProperty<bool>("IsQuoted")) ? StringComparison.InvariantCulture : StringComparison.InvariantCultureIgnoreCase);
			bool flag  = this.variables.FindIndex((IDeclaration d) => string.Compare(d.Name, declaration.Name, comparison) == 0) < 0;
			if (flag)
			{
				this.variables.Add(declaration);
			}
			return flag;
		}
	}
}
