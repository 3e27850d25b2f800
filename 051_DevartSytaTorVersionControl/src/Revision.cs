/*
 * Immutable, serializable record of one version-control revision: its id, the list of changed
 * items, comment, timestamp and user. Only the revision id is checked in the constructor, and only
 * the changeset can be replaced later, from inside this assembly.
 */
using System;
using System.Collections.Generic;

namespace Devart.SytaTor.VersionControl
{
	[Serializable]
	internal class Revision: IRevision
	{
		#region Properties

		public string RevisionId { get; private set; }
		public IList<IRevisionItem> Changeset { get; internal set; }
		public string Comment { get; private set; }
		public DateTime DateTime { get; private set; }
		public string UserName { get; private set; }
		#endregion

		#region Ctors

		public Revision(string revisionId, IList<IRevisionItem> changeset, string comment, DateTime date, string userName)
		{
			// A null or empty id throws here; the other values are stored as given, null included.
			Devart.Guard.ArgumentNotNullOrEmpty(revisionId, "revisionId");
			RevisionId = revisionId;

			Changeset = changeset;
			Comment = comment;
			DateTime = date;
			UserName = userName;
		}

		#endregion
	}
}
