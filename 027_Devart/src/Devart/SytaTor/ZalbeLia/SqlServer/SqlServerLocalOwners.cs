/*
 * Keeps local owners with SQL Server hiding: an alias added with the same name as a different
 * alias already present is recorded as hidden, and IsHidden reports it. The hidden list is created
 * on first use and copied on Clone.
 */
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SqlServerLocalOwners : LocalOwners
	{
		private IList<IDeclaration> hiddenOwners;

		public SqlServerLocalOwners()
		{
		}

		private SqlServerLocalOwners(LocalOwners owners) : base(owners)
		{
		}

		public override object Clone()
		{
			var clone = new SqlServerLocalOwners(this);
			if (hiddenOwners != null)
			{
				// A new list, so later hidden entries on the clone do not change the original's
				// list.
				clone.hiddenOwners = new List<IDeclaration>(hiddenOwners);
			}
			return clone;
		}

		public override bool IsHidden(IDeclaration owner)
		{
			return hiddenOwners != null && hiddenOwners.Contains(owner);
		}

		protected override void AddCorrelatedOwner(IDeclaration declaration)
		{
			if (!IsEmpty)
			{
				if (declaration.Type == DeclarationType.Alias)
				{
					foreach (IDeclaration owner in GetAllOwners())
					{
						// A name match with a different alias declaration marks the incoming
						// declaration hidden. It is still passed to the base method below.
						if (owner.Type == declaration.Type && owner != declaration && owner.Name == declaration.Name)
						{
							AddHiddenOwner(declaration);
							break;
						}
					}
				}
			}
			base.AddCorrelatedOwner(declaration);
		}

		private void AddHiddenOwner(IDeclaration declaration)
		{
			if (hiddenOwners == null)
			{
				hiddenOwners = new List<IDeclaration>(1);
			}
			hiddenOwners.Add(declaration);
		}
	}
}
