/*
 * Context listing tables, views, procedures, functions, table-valued functions, synonyms and
 * queues, with Database and Schema passed to the base as its second set.
 */
using System.Collections.Generic;
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public class SecurableCommonObjectContext : CodeContext
	{
		/// <summary>
		/// Static set shared by every instance.
		/// </summary>
		static BitSet types = DeclarationType.Table | DeclarationType.View | DeclarationType.Procedure | DeclarationType.Function | 
            DeclarationType.TableValuedFunction | DeclarationType.Synonym | DeclarationType.Queue;
		
		public SecurableCommonObjectContext(string name) : base(name, types, DeclarationType.Database | DeclarationType.Schema)
		{
		}
	}
}
