using System;
using System.Collections.Generic;
using System.Linq;

using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell.LanguageService;

using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.DeclarationRepository.SqlServer;

namespace LocalOwnerResolution
{
	/// <summary>
	/// Represents the local owners. 
	/// </summary>
	internal class AliasDeduplicatingOwners : Devart.SytaTor.ZalbeLia.LocalOwners
	{
		/// <summary>
		/// Created lazily on first duplicate, so null means no alias is hidden.
		/// </summary>
		private IList<IDeclaration> ignoredByOwners;

		/// <summary>
		/// Initializes a new instance of the <see cref="AliasDeduplicatingOwners"/> class.
		/// </summary>
		public AliasDeduplicatingOwners()
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="AliasDeduplicatingOwners"/> class.
		/// </summary>
		/// <param name="owners">LocalOwners object for coping</param>
		private AliasDeduplicatingOwners(Devart.SytaTor.ZalbeLia.LocalOwners owners)
			: base(owners)
		{ }

		/// <summary>
		/// Makes a copy of object.
		/// </summary>
		/// <returns>A copy of LocalOwners object</returns>
		public override object Clone()
		{
			// The copying constructor passes state to the base; the hidden list is not carried
			// into the copy.
			return new AliasDeduplicatingOwners(this);
		}

		/// <summary>
		/// Determines whether the specified object instance is a hidden object for searching (declaration).
		/// </summary>
		/// <see cref="IDeclaration"/>
		/// <param name="declaration">The declaration to check.</param>
		/// <returns>
		/// <c>true</c> if the specified declaration is hidden; otherwise, <c>false</c>.
		/// </returns>
		public override bool IsHidden(IDeclaration declaration)
		{
			// Contains uses the declarations' own equality, so a hidden alias stays hidden for
			// this owner set only.
			return this.ignoredByOwners != null && this.ignoredByOwners.Contains(declaration);
		}

		/// <summary>
		/// Adds the owner depending on the alias hierarchy. An instance which implements IDeclaration interface is added.
		/// </summary>
		/// <see cref="IDeclaration"/>
		/// <param name="owner">An instance which implements IDeclaration.</param>
		protected override void AddCorrelatedOwner(IDeclaration owner)
		{
			//added for correct processing of circuits that refer to themselves

			if (!this.IsEmpty && owner.Type == DeclarationType.Alias)
			{
				// An alias is hidden when another alias object with the same name is already an
				// owner, so a self-referencing alias is not listed twice; it is still added below.
				foreach (var curOwner in GetAllOwners())
				{
					if (curOwner.Type == owner.Type && !ReferenceEquals(curOwner, owner) && curOwner.Name == owner.Name)
					{
						AddToIgnoredByOwners(owner);
						break;
					}
				}
			}

			base.AddCorrelatedOwner(owner);
		}

		private void AddToIgnoredByOwners(IDeclaration owner)
		{
			if (this.ignoredByOwners == null)
			{
				this.ignoredByOwners = new List<IDeclaration>(1);
			}

			this.ignoredByOwners.Add(owner);
		}
	}
}
