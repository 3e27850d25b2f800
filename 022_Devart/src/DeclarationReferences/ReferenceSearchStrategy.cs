/*
 * Finds every reference in a set of script scopes that resolves to one target declaration, and
 * also holds a tree-cell painter and a set of option path strings. Search first replaces the
 * target with the member found through its parent reference. It then climbs each given scope to
 * its outermost enclosing query statement and walks that subtree recursively. A reference is kept
 * only when its text and context type filter match, it resolves through an in-scope macro or the
 * resolver, and its resolved declaration is the target. The target's own defining location is
 * excluded.
 */
using Devart;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Common;
using Mm194VBa6nVoJOgSURX;
using VH0k80BrBIOqi17si5m;
using zYIwhhBjp4Z4342s5iy;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace DeclarationReferences
{
	internal class ReferenceSearchStrategy : IDeclarationSearchStrategy<IList<IReference>>
	{
		/// <summary>
		/// Target of the search; Search overwrites it with the resolved member, so IsCandidate and
		/// IsSameDeclaration compare against that member rather than the one passed in.
		/// </summary>
		private IDeclaration declaration;
		private IDeclarationResolver resolver;
		private IZalbeLiaFactory factory;
		private IDefaultNameMap nameMap;
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ReferenceSearchStrategy(IIocContainer container, IDeclaration declaration, IDefaultNameMap nameMap, IDeclarationResolver resolver)
		{
			Guard.ArgumentNotNull(declaration, "declaration");
			Guard.ArgumentNotNull(resolver, "resolver");
			this.nameMap = nameMap;
			this.declaration = declaration;
			this.resolver = resolver;
			this.factory = container.Resolve<IZalbeLiaFactory>(new object[0]);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerable<IScriptScope> EnumerateRootScopes(IList<IScope> scopes)
		{
			// Only a file-located alias uses its own start point, so the search narrows to the
			// scope containing that alias; any other declaration searches each given scope as is.
			Point startPoint = (declaration.Location != null && declaration.Location.Type == LocationType.File && DeclarationType.Aliases.Contains(declaration.Type) ? (declaration.Location as IScriptLocation).Span.Start : PointExtensions.InvalidPoint);
			for (int scopeIndex = 0; scopeIndex < scopes.Count; scopeIndex++)
			{
				// Scopes that are not script scopes come back as null from GetRootQueryScope and
				// are skipped below.
				IScriptScope currentScope = (GetRootQueryScope((PointExtensions.IsInvalidPoint(startPoint) ? scopes[scopeIndex] : OwnersBasedSearchStrategy.FindScope(scopes[scopeIndex], startPoint))) as IScriptScope);
				if (currentScope != null)
				{
					yield return currentScope;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IList<IReference> Search(IList<IScope> scopes, IIncompletesStorage storage)
		{
			declaration = ResolveMember(declaration, false, storage);
			List<IReference> result = new List<IReference>();
			foreach (IScriptScope scope in EnumerateRootScopes(scopes))
			{
				CollectReferences(result, scope, storage);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IScope GetRootQueryScope(IScope scope)
		{
			IScriptScope current = scope as IScriptScope;
			// Climbs while the parent is a query statement, so a scope nested in a subquery widens
			// to the whole statement; with parents A (query) over B (query) over C, starting at C
			// returns A.
			for (; current != null && current.ParentScope != null && OwnersBasedSearchStrategy.IsQueryStatement(current.ParentScope); current = current.ParentScope)
			{
			}
			return current;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CollectReferences(List<IReference> result, IScriptScope scope, IIncompletesStorage storage)
		{
			IList<IDeclaration> macroses = ScriptScopeSearchStrategy.InitializeMacroses(scope);
			if (scope != null && scope.References != null)
			{
				foreach (IReference reference in scope.References)
				{
					// The && order matters: IsCandidate is a cheap name and type filter,
					// ResolveInternal sets reference.Declaration, and IsReferenceToDeclaration
					// reads it, so it must run last.
					if (IsCandidate(reference) && ResolveInternal(reference, storage, scope, macroses) && IsReferenceToDeclaration(reference, storage))
					{
						result.Add(reference);
					}
				}
			}
			// Recurses into every child scope, so nested statements are searched depth first after
			// the current scope's own references.
			foreach (IScriptScope child in scope.Scopes)
			{
				CollectReferences(result, child, storage);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ResolveInternal(IReference reference, IIncompletesStorage loader, IScriptScope scope, IList<IDeclaration> macroses)
		{
			// Macros declared in the scope take priority over the resolver; the first name match,
			// ignoring case, wins.
			IDeclaration declaration2 = macroses.FirstOrDefault((IDeclaration m) => m.Name.Equals(reference.Text, StringComparison.InvariantCultureIgnoreCase));
			bool result;
			if (declaration2 != null)
			{
				reference.SetDeclaration(declaration2, ReferenceState.StatementResolver);
				result = true;
			}
			else
			{
				result = resolver.Resolve(reference, false, loader);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsCandidate(IReference reference)
		{
			BitSet typeFilter = factory.CreateContext(reference.ContextId).TypeFilter;
			// Besides an exact type match, macro variables always pass, any context accepting
			// mapped labels passes, and a column alias passes where columns are expected.
			return reference.Text.Equals(declaration.Name, StringComparison.InvariantCultureIgnoreCase) && (typeFilter.Contains(declaration.Type) || declaration.Type == DeclarationType.MacrosVariable || typeFilter.Contains(DeclarationType.MappedLabel) || (declaration.Type == DeclarationType.ColumnAlias && typeFilter.Contains(DeclarationType.Column)));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsReferenceToDeclaration(IReference reference, IIncompletesStorage storage)
		{
			IScriptLocation scriptLocation = reference.Location as IScriptLocation;
			bool result;
			// The resolved declaration is checked four ways in order: the target itself, the
			// target reached through a column alias's referenced declaration, any mapped label, or
			// the target reached through the declaration's parent.
			if (IsSameDeclaration(reference.Declaration, scriptLocation))
			{
				result = true;
			}
			else if (declaration.Type == DeclarationType.ColumnAlias)
			{
				IDeclarationReference declarationReference = reference.Declaration as IDeclarationReference;
				result = (declarationReference != null && IsSameDeclaration(declarationReference.ReferencedDeclaration, scriptLocation));
			}
			else if (reference.Declaration.Type == DeclarationType.MappedLabel)
			{
				result = true;
			}
			else
			{
				IDeclaration member = ResolveMember(reference.Declaration, true, storage);
				// The inequality confirms ResolveMember actually found a different member; it
				// returns its input unchanged when lookup fails.
				result = (member != reference.Declaration && IsSameDeclaration(member, scriptLocation));
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsSameDeclaration(IDeclaration candidate, IScriptLocation location)
		{
			// A match at the very span and moniker where the target is declared returns false, so
			// the definition is not reported as a reference to itself.
			return (object)candidate == declaration && (declaration.Location == null || declaration.Location.Type != LocationType.File || declaration.Location.Moniker != location.Moniker || !location.Span.Equals((declaration.Location as IScriptLocation).Span));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IDeclaration ResolveMember(IDeclaration decl, bool sameParentOnly, IIncompletesStorage storage)
		{
			IDeclarationReference declarationReference = decl.Parent as IDeclarationReference;
			// With sameParentOnly, the parent reference must resolve to the target's own parent,
			// which keeps same-named members of other objects out.
			if (declarationReference != null && resolver.Resolve(declarationReference, nameMap, false, storage) && declarationReference.ReferencedDeclaration != null && (!sameParentOnly || declarationReference.ReferencedDeclaration == (object)declaration.Parent))
			{
				IDeclaration referencedDeclaration = declarationReference.ReferencedDeclaration;
				// Looks up a member of the same type and name, ignoring case; with no match the
				// original decl is returned.
				IDeclaration member = referencedDeclaration.GetMembers(decl.Type, storage, resolver, nameMap).FirstOrDefault((IDeclaration s) => s.Name.Equals(decl.Name, StringComparison.InvariantCultureIgnoreCase));
				if (member != null)
				{
					return member;
				}
			}
			return decl;
		}
	}
}
namespace TreeTableControls
{
	internal class GroupButtonRenderer : TreeCellPainterBase
	{
		private static ImageList buttonImages;

		[MethodImpl(MethodImplOptions.NoInlining)]
		static GroupButtonRenderer()
		{
			// Loads the embedded bitmap once per type and splits it into 11x11 images, with
			// magenta rendered transparent.
			Assembly assembly = Assembly.GetAssembly(typeof(GroupButtonRenderer));
			Stream stream = assembly.GetManifestResourceStream("Controls.TreeTableControl.Images.GroupButtons.bmp");
			Image image = Image.FromStream(stream);
			buttonImages = new ImageList();
			buttonImages.ImageSize = new Size(11, 11);
			buttonImages.TransparentColor = Color.Magenta;
			buttonImages.Images.AddStrip(image);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetWidth(Graphics graphics, TreeCellMetrics metrics)
		{
			// Matches the 11-pixel image width loaded in the static constructor.
			return 11;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Paint(TreeNodeDrawArgs args)
		{
			Point point = LRf1ysnwsd(args.PgP1WuEVoD, 11, 11);
			// Image 0 is drawn for an expanded node and image 1 for a collapsed one, so the
			// strip's order must keep that mapping.
			Image image = buttonImages.Images[args.Y0Y1Alh0Lr.IsExpanded ? 0 : 1];
			args.ngX16Upv8m.DrawImage(image, point);
		}
	}
}
namespace ZalbeLiaOptionPaths
{
	internal sealed class ZalbeLiaOptionPaths2
	{
		/// <summary>
		/// The private constructor stops instances; the class only exposes the static path strings
		/// below.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ZalbeLiaOptionPaths2()
		{
		}

		public static readonly string GeneralOptionsPath = "Devart.SytaTor.Options.TextEditor.ZalbeLia.General";

		public static readonly string AdvancedOptionsPath = "Devart.SytaTor.Options.TextEditor.ZalbeLia.Advanced";

		public static readonly string ListMembersOptionsPath = "Devart.SytaTor.Options.TextEditor.ZalbeLia.ListMembers";

		public static readonly string AliasOptionsPath = "Devart.SytaTor.Options.TextEditor.ZalbeLia.Alias";
	}
}
