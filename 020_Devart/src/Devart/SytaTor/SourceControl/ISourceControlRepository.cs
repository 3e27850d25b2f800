/*
 * Exposes database objects through DbObjects and a Fill method whose progress argument may be left
 * out, in which case it is null.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.Compare;
using Devart.SytaTor.Repository;

namespace Devart.SytaTor.SourceControl
{
	internal interface ISourceControlRepository
	{
		void Fill(IProgress progress = null);

		IEnumerable<IDbObject> DbObjects { get; }
	}
}
