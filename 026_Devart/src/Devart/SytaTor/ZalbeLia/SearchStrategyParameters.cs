/*
 * Holds the inputs of a declaration search, where most properties fall back to values from the
 * environment, code context or syntax context when not set explicitly. Those fallbacks are read
 * again on every get, except EnteredName and DefaultOwners, which are computed on first read and
 * then cached. Environment and SyntaxContext must therefore be assigned before any property that
 * falls back to them is read.
 */
namespace Devart.SytaTor.ZalbeLia
{
	using System.Collections.Generic;
	using System.Drawing;
	using Devart.SytaTor;
	using Devart.SytaTor.DeclarationRepository;
	using Devart.Shell.Common;

	public class SearchStrategyParameters
	{
		private string activeScriptMoniker;
		private BitSet allowedResultTypes;
		private BitSet allowedOwnersTypes;
		private IDefaultNameMap defaultOwners;
		private Point? location;
		private List<CriteriaInfo> enteredName;
		private ICodeContext codeContext;
		private IZalbeLiaEnvironmentDescriptor environment;
		private ISyntaxContext syntaxContext;

		public string ActiveScriptMoniker
		{
			get
			{
				// A null or empty moniker counts as unset, so the environment's ActiveScope is
				// returned instead.
				if (!string.IsNullOrEmpty(activeScriptMoniker))
					return this.activeScriptMoniker;
				return this.Environment.ActiveScope;
			}
			set
			{
				this.activeScriptMoniker = value;
			}
		}

		public BitSet AllowedResultTypes
		{
			get
			{
				if (this.allowedResultTypes != null)
					return this.allowedResultTypes;
				return this.CodeContext.TypeFilter;
			}
			set
			{
				this.allowedResultTypes = value;
			}
		}

		public BitSet AllowedOwnersTypes
		{
			get
			{
				if (this.allowedOwnersTypes != null)
					return this.allowedOwnersTypes;
				return this.CodeContext.OwnersTypeFilter;
			}
			set
			{
				this.allowedOwnersTypes = value;
			}
		}

		public ICodeContext CodeContext
		{
			get
			{
				return this.codeContext;
			}
			set
			{
				this.codeContext = value;
			}
		}

		public List<CriteriaInfo> EnteredName
		{
			get
			{
				// Copied once from the syntax context's search criteria. While SyntaxContext is
				// null the result is null and the copy is tried again on the next read.
				if (this.enteredName == null && this.SyntaxContext != null)
					this.enteredName = new List<CriteriaInfo>(this.SyntaxContext.SearchCriteria);
				return this.enteredName;
			}
		}

		public IZalbeLiaEnvironmentDescriptor Environment
		{
			get
			{
				return this.environment;
			}
			set
			{
				this.environment = value;
			}
		}

		public bool IsNameEmpty
		{
			get
			{
				return this.EnteredName == null || this.EnteredName.Count == 0;
			}
		}

		public Point Location
		{
			get
			{
				// Without an explicit location the syntax context start is used.
				if (!this.location.HasValue)
					return this.SyntaxContext.Start;
				return this.location.Value;
			}
			set
			{
				this.location = new Point?(value);
			}
		}

		public ISyntaxContext SyntaxContext
		{
			get
			{
				return this.syntaxContext;
			}
			set
			{
				this.syntaxContext = value;
			}
		}

		public IDefaultNameMap DefaultOwners
		{
			get
			{
				if (this.defaultOwners == null)
					this.defaultOwners = this.Environment.GetDefaultOwners(this.SyntaxContext.Start);
				return this.defaultOwners;
			}
			set
			{
				this.defaultOwners = value;
			}
		}
	}
}
