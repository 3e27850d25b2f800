/*
 * Locates the counterpart of a given declaration in a list of scopes and queues loads for data
 * that the match still lacks. Script scopes are searched by the declaration's TextSpan. Other
 * scopes are searched by the declaration's chain of parents, matched from the root down. Search
 * stops at the first scope with a match, but returns null whenever it queued a member, SourceText
 * or RowCount load, which leaves the caller to run the loader and search again.
 */
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.ZalbeLia
{
	public class OriginalDeclarationSearchStrategy : IDeclarationSearchStrategy<IDeclaration>
	{
		private IDeclaration declaration;
		private IDefaultNameMap defaultOwners;

		public OriginalDeclarationSearchStrategy( IDeclaration declaration, IDefaultNameMap defaultOwners )
		{
			this.declaration = declaration;
			this.defaultOwners = defaultOwners;
		}

		/// <summary>
		/// When true, Search also checks the SourceText property of the match and queues a load for
		/// it.
		/// </summary>
		protected virtual bool LoadSourceText
		{
			get
			{
				return true;
			}
		}

		protected virtual void LoadMembers( IIncompletesStorage loader, ICompositeDeclaration composite )
		{
			DeclarationUpdateInfo updateInfo = ZalbeLiaUtils.GetUpdateInfo( composite, DeclarationUpdateReason.CacheMiss, composite.Members.LoadUpMask );
			loader.AddUpdateInfo( updateInfo );
		}

		private IDeclaration SearchInScriptScope( ScriptScope scope )
		{
			// Without a supported TextSpan property there is no position for finding a scope, so
			// nothing is found.
			var declarationPosition = declaration?.Properties?.IsPropertySupported( "TextSpan" ) == true
				? declaration.Properties.GetProperty<TextSpan>( "TextSpan" )
				: null;
			if ( declarationPosition is null )
			{
				return null;
			}
			else
			{
				// Looks only in the innermost scope at the span's start and returns the first
				// declaration whose name is exactly equal, with case counting.
				var parentScope = ScriptScopeSearchStrategy.FindScope( scope, declarationPosition.Start );
				foreach ( var item in parentScope.GetAllDeclarations() )
				{
					if ( string.Equals( item.Name, declaration.Name ) )
					{
						return item;
					}
				}
				return null;
			}
		}

		private IDeclaration GetDeclaration( IDeclaration parent, List<IDeclaration> path, int index )
		{
			var compositeParent = parent as ICompositeDeclaration;
			var members = compositeParent.Members.GetAllMembers();
			return GetDeclaration( members, path, index );
		}

		/// <summary>
		/// Matches path[index] by name and type against the members. At the last path index the
		/// match is returned; at any other index the search descends into that member's members.
		/// </summary>
		private IDeclaration GetDeclaration( IList<IDeclaration> members, List<IDeclaration> path, int index )
		{
			var current = path[index];
			// Unreal path nodes are matched by the current default owner name for their type, not
			// by their own name.
			var currentName = current.IsUnreal() ? this.defaultOwners.GetCurrentOwner( current.Type ) : current.Name;
			IDeclaration result = null;

			foreach ( var member in members )
			{
				if ( string.Equals( member.Name, currentName ) && member.Type == current.Type )
				{
					if ( index == path.Count - 1 )
						return member;

					// The first matching sibling that yields a result wins.
					result = GetDeclaration( member, path, index + 1 );
					if ( result is null )
					{
						var mdbRef = member as IDeclarationReference;
						// If nothing is found beneath the member itself and the member is a
						// reference in the MemoryDatabase state, the search tries again beneath
						// its referenced declaration.
						if ( mdbRef is object && mdbRef.State == ReferenceState.MemoryDatabase )
						{
							result = GetDeclaration( mdbRef.ReferencedDeclaration, path, index + 1 );
						}
					}

					if ( result is object )
						return result;
				}
			}

			return result;
		}

		private IDeclaration SearchInStatementScope( IScope scope )
		{
			var members = scope.GetAllDeclarations();

			var path = new List<IDeclaration>();
			// Example: for a column C whose parent is table T under schema S, the loop collects
			// [C, T, S], and the reverse gives [S, T, C], which is matched from the scope's
			// declarations downward.
			for ( IDeclaration parent = declaration; parent is object; parent = parent.Parent )
			{
				path.Add( parent );
			}
			path.Reverse();

			return GetDeclaration( members, path, 0 );
		}

		#region IDeclarationSearchStrategy<IDeclaration> Members

		public IDeclaration Search( IList<IScope> scopes, IIncompletesStorage loader )
		{
			IDeclaration result = null;

			foreach ( IScope scope in scopes )
			{
				var scriptScope = scope as ScriptScope;

				result = scriptScope is object ? this.SearchInScriptScope( scriptScope ) : SearchInStatementScope( scope );
				if ( result is object )
				{
					bool reloadMembers = false;
					var compositeResult = result as ICompositeDeclaration;

					if ( compositeResult is object && compositeResult.Members.NeedLoadMembers )
					{
						// load members or only update original
						LoadMembers( loader, compositeResult );
						reloadMembers = true;
					}

					if ( LoadSourceText )
					{
						var sourceTextStatus = result.Properties?.GetPropertyStatus( "SourceText" );
						if ( sourceTextStatus == PropertyStatus.NonEvaluated )
						{
							reloadMembers = true;
							DeclarationUpdateInfo updateInfo = ZalbeLiaUtils.GetUpdateInfo( result, DeclarationUpdateReason.CacheMiss, "SourceText" );
							loader.AddUpdateInfo( updateInfo );
						}
						else if ( !reloadMembers && sourceTextStatus == PropertyStatus.LoadUp )
						{
							// When no reload was queued, a SourceText marked LoadUp is reset to
							// NonEvaluated, so the next call to Search queues its load.
							result.Properties.SetPropertyStatus( "SourceText", PropertyStatus.NonEvaluated );
						}
					}

					// RowCount is the sign of insufficient updated declarations
					if ( ( (IDeclaration)compositeResult ).CheckPropertyStatus( "RowCount", PropertyStatus.NonEvaluated ) )
					{
						reloadMembers = true;

						loader.AddUpdateInfo( ZalbeLiaUtils.GetUpdateInfo( compositeResult, DeclarationUpdateReason.CacheMiss, "RowCount" ) );
					}

					if ( !reloadMembers )
						break;

					// A queued load means the match is not complete yet, so the search ends
					// without a result.
					result = null;
					break;
				}
			}

			return result;
		}

		public IDeclaration FilterResults( IDeclaration item )
		{
			return item;
		}

		#endregion
	}
}
