/*
 * Loads database objects, with optional progress reporting, and exposes the loaded objects.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.Repository;

internal interface IObjectLoader
{
	void Execute(IProgress progress = null);
	IEnumerable<IDbObject> GetDbObjects { get; }
}
