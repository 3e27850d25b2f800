/*
 * Nameless context that lists procedures and functions, with schemas and databases as their
 * owners.
 */
using System;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.Utils;

namespace Devart.SytaTor.ZalbeLia
{
	public class ExpandRoutineContext: CodeContext
	{
		#region Constructors

		public ExpandRoutineContext()
			: base(String.Empty, DeclarationType.Procedure | DeclarationType.Function, DeclarationType.Schema | DeclarationType.Database)
		{
		}
		#endregion
	}
}
