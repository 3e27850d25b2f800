/*
 * Holds the state a member list is shown with: settable flags and descriptors plus views into the
 * entire context. ContextProperties, SearchCriteria, NextWord and CanAutoCommit read through
 * Context on each access, so Context must be set first, and the last two also need its syntax
 * context to be a MemberListContext.
 */
using System.Collections.Generic;
using Antlr.Runtime;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using Devart.Shell.Common;
using Devart.SytaTor;
using BitSet = Devart.Shell.Common.BitSet;

namespace Devart.SytaTor.ZalbeLia.Core.Features.MemberList
{
	public class MemberListContextModel
	{
		private BitSet avaliableContextTypes;
		
		private bool canActivateItem;
		private EntireContext context;
		private IZalbeLiaEnvironmentDescriptor environment;
		private string forbiddenAutoCommitCharacters;
		private bool isQuoted;
		private LocalOwnersModel localOwners;
		private ListViewKind viewKind;
		public BitSet AvailableContextTypes
		{
			get { return avaliableContextTypes; }
			set { avaliableContextTypes = value; }
		}

		public bool CanActivateItem
		{
			get { return canActivateItem; }
			set { canActivateItem = value; }
		}

		public bool CanAutoCommit
		{
			get
			{
				return InternalContext.CanAutoCommit;
			}
		}

		public EntireContext Context
		{
			get { return context; }
			set { context = value; }
		}

		/// <summary>
		/// Reads the code context's properties; ColumnPickerModel takes its insert, FROM and values
		/// flags from here.
		/// </summary>
		public ContextProperties ContextProperties
		{
			get { return Context.CodeContext.Properties; }
		}

		public IZalbeLiaEnvironmentDescriptor Environment
		{
			get { return environment; }
			set { environment = value; }
		}

		public string ForbiddenAutoCommitCharacters
		{
			get { return forbiddenAutoCommitCharacters; }
			set { forbiddenAutoCommitCharacters = value; }
		}

		public bool IsQuoted
		{
			get { return isQuoted; }
			set { isQuoted = value; }
		}

		public LocalOwnersModel LocalOwners
		{
			get { return localOwners; }
			set { localOwners = value; }
		}

		public string NextWord
		{
			get { return InternalContext.NextWord; }
		}

		public List<CriteriaInfo> SearchCriteria
		{
			get { return Context.SyntaxContext.SearchCriteria; }
		}

		/// <summary>
		/// Casts on every access and throws InvalidCastException when the syntax context is of
		/// another type.
		/// </summary>
		private MemberListContext InternalContext
		{
			get { return (MemberListContext)Context.SyntaxContext; }
		}

		public ListViewKind ViewKind
		{
			get { return viewKind; }
			set { viewKind = value; }
		}
	}
}
