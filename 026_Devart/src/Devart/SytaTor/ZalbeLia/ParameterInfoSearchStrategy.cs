/*
 * Uses the by-name search unchanged, except for what each name match adds to the result list for
 * parameter info.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	public class ParameterInfoSearchStrategy : DeclarationsByNameSearchStrategy
	{
		public ParameterInfoSearchStrategy(Shell.IIocContainer container, SearchStrategyParameters parameters)
			: base(container, parameters)
		{
		}

		/// <summary>
		/// Takes only the first applicable case. Declaration references are added as they are. A
		/// composite declaration adds its members of the same type, each with its object-level
		/// members loaded. A stored routine is loaded and added. A composite without such members
		/// falls through to the routine check.
		/// </summary>
		protected override void MatchedDeclarationHandler(List<IDeclaration> resultList, TreeBasedDeclarationSearchStrategy.DeclarationMatch match, IIncompletesStorage loader)
		{
			bool wasProcessed = false;
			var decl = match.Declaration;

			IDeclarationReference reference = decl as IDeclarationReference;
			// The assignment inside the condition records whether this branch handled the match.
			if (wasProcessed = reference != null)
				resultList.Add(reference);
			
			ICompositeDeclaration compDecl = decl as ICompositeDeclaration;
			if (!wasProcessed && compDecl != null)
			{
				var members = compDecl.Members.GetMembersOfType(decl.Type);
				if (wasProcessed = (members != null && members.Count > 0))
				{
					foreach (var member in members)
					{
						LoadMembers(member, DeclarationType.ObjectLevelMembers, loader);
						resultList.Add(member);
					}
				}
			}
			if (!wasProcessed && ((decl.Type & DeclarationType.StoredRoutine)) != 0)
			{
				LoadMembers(decl, DeclarationType.ObjectLevelMembers, loader);
				resultList.Add(decl);
			}
		}
	}
}
