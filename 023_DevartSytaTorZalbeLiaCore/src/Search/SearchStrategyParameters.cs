/*
 * Gathers the inputs of one search: the active script scope, the code and syntax contexts, the
 * environment, and the type filters. When no explicit value is set, most properties fall back to a
 * value derived from those contexts. The three type filters pass through protected virtual hooks
 * both when set and on fallback, so a subclass can narrow them in one place. The lazy getters read
 * CodeContext, SyntaxContext and Environment, so those must be assigned before dependent
 * properties are read.
 */
using System.Drawing;

using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.Core.Search
{
	public class SearchStrategyParameters : ISearchStrategyParameters
	{
		#region Properties

		public string ActiveScriptMoniker
		{
			// A null or empty moniker falls back to the environment's active scope, so Environment
			// must already be set when no moniker was assigned.
			get { return string.IsNullOrEmpty(this.activeScriptMoniker) ? Environment.ActiveScope : this.activeScriptMoniker; }
			set { this.activeScriptMoniker = value; }
		}
		private string activeScriptMoniker;

		public BitSet AllowedResultTypes
		{
			// An explicit value is kept. Without one, the filter is recomputed from the code
			// context on every read. Setting null restores that fallback, because the base hook
			// returns its input unchanged.
			get { return this.allowedResultTypes ?? this.GetAllowedResultTypes(this.CodeContext.TypeFilter); }
			set { this.allowedResultTypes = this.GetAllowedResultTypes(value); }
		}
		private BitSet allowedResultTypes;

		public BitSet AllowedOwnersTypes
		{
			get { return this.allowedOwnersTypes ?? this.GetAllowedOwnersTypes(this.CodeContext.OwnersTypeFilter); }
			set { this.allowedOwnersTypes = this.GetAllowedOwnersTypes(value); }
		}
		private BitSet allowedOwnersTypes;

		public BitSet AllowedLocalOwnersTypes
		{
			get { return this.allowedLocalOwnersTypes ?? this.GetAllowedLocalOwnersTypes(this.CodeContext.LocalOwnersFilter); }
			set { this.allowedLocalOwnersTypes = this.GetAllowedLocalOwnersTypes(value); }
		}
		private BitSet allowedLocalOwnersTypes;

		public ICodeContext CodeContext
		{
			get { return this.codeContext; }
			set { this.codeContext = value; }
		}
		private ICodeContext codeContext;

		public System.Collections.Generic.List<CriteriaInfo> EnteredName
		{
			get
			{
				// The syntax context's criteria are copied once into a list kept here. Without a
				// syntax context, a new empty list is returned on each read, so changes made to it
				// are lost.
				if (this.enteredName == null && this.SyntaxContext != null)
					this.enteredName = new System.Collections.Generic.List<CriteriaInfo>(this.SyntaxContext.SearchCriteria);
				return this.enteredName ?? new System.Collections.Generic.List<CriteriaInfo>();
			}
		}
		private System.Collections.Generic.List<CriteriaInfo> enteredName;

		public IZalbeLiaEnvironmentDescriptor Environment
		{
			get { return this.environment; }
			set { this.environment = value; }
		}
		private IZalbeLiaEnvironmentDescriptor environment;

		public bool IsNameEmpty
		{
			get { return this.EnteredName == null || this.EnteredName.Count == 0; }
		}

		public Point Location
		{
			// With no explicit location, the syntax context's start position is used, so
			// SyntaxContext must be set.
			get { return this.location ?? this.SyntaxContext.Start; }
			set { this.location = value; }
		}
		private Point? location;

		public ISyntaxContext SyntaxContext
		{
			get { return this.syntaxContext; }
			set { this.syntaxContext = value; }
		}
		private ISyntaxContext syntaxContext;

		public Devart.SytaTor.IDefaultNameMap DefaultOwners
		{
			// Resolved once from the environment for the syntax context's start position and then
			// cached; an explicitly set map replaces it.
			get { return this.defaultOwners ?? (this.defaultOwners = this.Environment.GetDefaultOwners(this.SyntaxContext.Start)); }
			set { this.defaultOwners = value; }
		}
		private Devart.SytaTor.IDefaultNameMap defaultOwners;

		#endregion Properties

		#region Methods

		/// <summary>
		/// The base hook passes the filter through unchanged; subclasses can restrict it here, and
		/// the result is used both for set values and for the fallback.
		/// </summary>
		protected virtual BitSet GetAllowedResultTypes(BitSet resultTypes)
		{
			return resultTypes;
		}

		protected virtual BitSet GetAllowedOwnersTypes(BitSet ownersTypes)
		{
			return ownersTypes;
		}

		protected virtual BitSet GetAllowedLocalOwnersTypes(BitSet localOwnersTypes)
		{
			return localOwnersTypes;
		}

		#endregion Methods
	}
}
