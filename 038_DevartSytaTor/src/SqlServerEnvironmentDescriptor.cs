/*
 * Wraps another extended environment descriptor and passes connection, factory, scope and
 * script-state queries straight through to it. Only GetDefaultOwners adds anything: when the
 * wrapped map has no schema entry, it returns a new map carrying one, taken from the open
 * connection's server information, or "dbo" when there is no open connection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.DbObjects.RenamingTableEx;
using Devart.SytaTor.Structs;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Common.OptionGroup;
using Devart.Shell.Driver;
using Devart.Shell.Paths;
using Devart.Dc.Common;

namespace Devart.SytaTor {

	public class SqlServerEnvironmentDescriptor : IZalbeLiaEnvironmentDescriptorEx, ISupportRenaming {
		/// <summary>
		/// The wrapped descriptor that every member reads from; the constructor stores it without a
		/// null check.
		/// </summary>
		protected IZalbeLiaEnvironmentDescriptorEx infoProvider;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SqlServerEnvironmentDescriptor(IZalbeLiaEnvironmentDescriptorEx infoProvider) {
			this.infoProvider = infoProvider;
		}

		public IDataConnectionSupport ConnectionSupport {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return infoProvider.ConnectionSupport; }
		}

		public Guid FactoryId {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return infoProvider.FactoryId; }
		}

		public string ActiveScope {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return infoProvider.ActiveScope; }
		}

		public IList<string> LegalScopes {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return infoProvider.LegalScopes; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IDefaultNameMap GetDefaultOwners(Point position) {
			IDefaultNameMap result = infoProvider.GetDefaultOwners(position);
			// When the wrapped map already names a schema, that map is returned unchanged and the
			// connection is never queried.
			if (!result.Contains(DeclarationType.Schema)) {
				DefaultNameMap map = new DefaultNameMap(result);
				// The server is asked for its "DefaultSchema" property, passing the map's database
				// entry as the argument. A null or closed connection skips the query and falls
				// back to the literal "dbo".
				map[DeclarationType.Schema] = (infoProvider.ConnectionSupport != null && infoProvider.ConnectionSupport.IsOpen) ? infoProvider.ConnectionSupport.ServerInformation.GetProperty("DefaultSchema", new object[] { result[DeclarationType.Database] }).ToString() : "dbo";
				result = map;
			}
			return result;

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ISqlScriptState GetScriptState(Point position) {
			return infoProvider.GetScriptState(position);
		}
	}
}
