/*
 * Filters tree nodes by applying a list of criteria to the database object behind each node,
 * requiring either all of them or any of them to match. A node that is not a database-object node
 * always passes. A database-object node that has no database object never passes. Equals tells
 * whether an edited filter differs from the current one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Devart.Shell;

namespace Devart.SytaTor
{
	public class DbObjectNodesFilter : INodesFilter
	{
		#region Constructor

		public DbObjectNodesFilter()
		{
			// The setter is private, so the list instance stays fixed and callers add criteria to
			// it.
			Criterias = new List<DbObjectFilterCriteria>();
		}

		#endregion

		#region Private fields

		List<DbObjectFilterCriteria> _criterias;
		MatchTypes _mathType;

		#endregion

		#region Properties

		public List<DbObjectFilterCriteria> Criterias
		{
			get
			{
				return _criterias;
			}
			private set
			{
				_criterias = value;
			}
		}

		public MatchTypes MatchType
		{
			get { return _mathType; }
			set { _mathType = value; }
		}

		#endregion

		#region Public methods

		public bool Match(object node)
		{
			IDbObjectNode dbObjectNode = node as IDbObjectNode;
			if (dbObjectNode == null)
				return true;
			IDbObject dbObject = dbObjectNode.NodeObject as IDbObject;
			if (dbObject == null)
				return false;
			switch (MatchType)
			{
				case MatchTypes.All:
					// With no criteria, All returns true, so every node passes. Any returns false,
					// so every database-object node is hidden.
					return Criterias.All(dbObjectFilter => dbObjectFilter.MatchesObject(dbObject));
				case MatchTypes.Any:
					return Criterias.Any(dbObjectFilter => dbObjectFilter.MatchesObject(dbObject));
				default:
					throw new InvalidOperationException("Unknonw the type of satisfy.");
			}
		}

		#endregion

		#region INodesFilter Members

		public bool Equals(INodesFilter other)
		{
			if (this == other)
				return true;
			DbObjectNodesFilter filter = other as DbObjectNodesFilter;
			if (filter == null)
				return false;
			if (Criterias.Count != filter.Criterias.Count)
				return false;
			// Criteria are compared position by position, so the same criteria in a different
			// order count as a different filter.
			for (int i = 0; i < Criterias.Count; ++i)
			{
				if (!Criterias[i].Equals(filter.Criterias[i]))
					return false;
			}
			// With exactly one criterion, All and Any give the same result, so the match type is
			// ignored.
			if (Criterias.Count != 1)
				return MatchType == filter.MatchType;
			return true;
		}

		#endregion
	}
}
