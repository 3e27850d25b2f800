using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;

using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.DeclarationRepository.SqlServer;
using Devart.Shell;

namespace Completion.SchemaContexts
{
	/// <summary>
	/// Represents the logic for the Known Context "SqlSchemaContext".
	/// Provides special completion for the database schema.
	/// </summary>
	internal class DeclarationlessSchemaContext : Devart.SytaTor.ZalbeLia.SqlServer.SqlSchemaContext
	{
		/// <summary>
		/// Default context constructor, provideds of the name of the context as the required parameter.
		/// </summary>
		/// <param name="name">Name of the context.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DeclarationlessSchemaContext(string name)
			: base(name)
		{
			#region Force DeclarationExpected Property
			// The schema context is forced not to expect a declaration, so schema suggestions are
			// given even where no declaration is being written.
			base.SetProperty("DeclarationExpected", false);
			#endregion
		}
	}
}

namespace xFiR3rVh3PAxYrbcZx
{
	/// <summary>
	/// Provides completion lists for the statements that use SQL Server securables.
	/// </summary>
	internal class SecurablePathContext : Devart.SytaTor.ZalbeLia.SecurableContext
	{
		/// <summary>
		/// Default context constructor, provideds of the name of the context as the required parameter.
		/// </summary>
		/// <param name="name">Name of the context.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SecurablePathContext(string name)
			: base(name)
		{
			#region Add Types
			// The flags are combined, so this one call registers both schemas and XML schema
			// collections as securable types.
			AddType(Devart.SytaTor.DeclarationRepository.DeclarationType.Schema | Devart.SytaTor.DeclarationRepository.DeclarationType.XmlSchemaCollection);
			#endregion
		}
	}
}

namespace Completion.SelectListContexts
{
	/// <summary>
	/// Represents the logic for the Known Context "SelectListExpressionContext".
	/// Provides completion for the column listing.
	/// </summary>
	internal class SelectListAssignmentContext : Devart.SytaTor.ZalbeLia.SelectListExpressionContext
	{
		/// <summary>
		/// Default context constructor, provideds of the name of the context as the required parameter.
		/// </summary>
		/// <param name="name">Name of the context.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SelectListAssignmentContext(string name)
			: base(name)
		{
		}

		#region Custom  AutoCommit Characters
		/// <summary>
		/// '=' must not commit a suggestion, so that typing "alias = expression" in a select list
		/// leaves the alias as typed.
		/// </summary>
		List<char> forbiddenAutoCommitCharacters = new List<char>(){'='};

		/// <summary>
		/// Gets List of characters that will not trigger an auto-commit.
		/// </summary>
		public override List<char> ForbiddenAutoCommitCharacters
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The same list instance is returned on every call, so any change a caller makes
				// to it affects this context from then on.
				return forbiddenAutoCommitCharacters;
			}
		}
		#endregion
	}
}

namespace Completion.KeywordPriorities
{
	/// <summary>
	/// Defines keyword priorities for specific contexts.
	/// </summary>
	internal class SqlKeywordPriorityManager : Devart.SytaTor.ZalbeLia.KeywordsPriorityManager
	{
		/// <summary>
		/// Default priority constructor.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SqlKeywordPriorityManager()
		{
			#region Options
			// Assigning by key replaces any priorities already stored for these contexts instead
			// of merging with them.
			contextPriorities["QueryOptions"] = GetQueryOptionsPriorities();
			contextPriorities["SortOrder"] = GetSortOrderPriorities();
			#endregion
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private SortedList<int, int> GetQueryOptionsPriorities()
		{
			// The order of the ids sets their rank for GetPrioritiesFromList, so reordering the
			// list changes how options are ranked in "QueryOptions".
			List<int> keywords = new List<int>(){844, 947, 961, 991, 1375, 935, 452, 845, 1715, 872, 882, 1195, 1240, 1672, 1199, 1664, 752, 945};
			return GetPrioritiesFromList(keywords);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private SortedList<int, int> GetSortOrderPriorities()
		{
			// Only two keywords are ranked for "SortOrder", in the order given.
			List<int> keywords = new List<int>(){629, 216};
			return GetPrioritiesFromList(keywords);
		}
	}
}

namespace Completion.Navigation
{
	/// <summary>
	/// Represents the logic for the Known Controller "NavigationController".
	/// Provides functionality of the object navigation.
	/// </summary>
	internal class TriggerNavigationController : Devart.SytaTor.ZalbeLia.NavigationController
	{
		/// <summary>
		/// Default navigation controller constructor, provideds of the required parameters.
		/// </summary>
		/// <param name="container">Service container.</param>
		/// <param name="windowHost">Host of the editor window.</param>
		/// <param name="environmentDescriptor">Provides application state.</param>
		/// <param name="hostManager">Host manager.</param>
		/// <param name="layoutManager">Layout manager.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public TriggerNavigationController(Devart.Shell.IIocContainer container, Devart.SytaTor.IZalbeLiaWindowHost windowHost, Devart.SytaTor.IZalbeLiaEnvironmentDescriptor environmentDescriptor, Devart.SytaTor.ZalbeLia.IHostManager hostManager, Devart.SytaTor.ZalbeLia.LayoutManager layoutManager)
			: base(container, windowHost, environmentDescriptor, hostManager, layoutManager)
		{
		}

		/// <summary>
		/// Gets full path to the specific declaration's definition.
		/// </summary>
		/// <param name="declaration">Declaration serving as end node for the navigation path.</param>
		/// <returns>Full path to the specific declaration's definition.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override Devart.Shell.NavigationPath GetPathToDefinition(Devart.SytaTor.DeclarationRepository.IDeclaration declaration)
		{
			if (declaration.Type == DeclarationType.Trigger && declaration.Parent != null)
			{
				// A trigger whose parent is a database-level object is a table or view trigger;
				// any other parent is treated as a DDL trigger, which gets no table prefix in its
				// path.
				string objectType = DeclarationType.DatabaseLevelObjects.Contains(declaration.Parent.Type) ? "Trigger" : "DdlTrigger";
				NavigationPath path = GetPathToObject(declaration.Name, objectType);
				if (objectType == "Trigger")
				{
					SqlServerTriggerDeclaration triggerDeclaration = declaration as SqlServerTriggerDeclaration;
					if (triggerDeclaration != null && triggerDeclaration.TriggerObject != null)
					{
						IDeclarationReference triggerObject = triggerDeclaration.TriggerObject;
						// Default owners come from the caret position, so an unqualified table
						// name resolves against the schema in effect where the cursor is.
						IDefaultNameMap defaultOwners = environment.GetDefaultOwners(host.CaretPosition);
						// An ambiguous reference is still followed, so the jump goes to whatever
						// ReferencedDeclaration holds after resolution rather than being dropped.
						if (resolver.Resolve(triggerObject, defaultOwners, false, null) || triggerObject.State == ReferenceState.Ambiguous)
						{
							IDeclaration targetDeclaration = triggerObject.ReferencedDeclaration;
							NavigationPath objectPath = GetPathToObject(targetDeclaration);
							// Splices the trigger path in two levels below the table's path, so
							// navigation goes through the table to the trigger. This assumes
							// GetPathToObject returns a path with at least two linked nodes; with
							// fewer, this line throws.
							objectPath.NextPath.NextPath = path;
							path = objectPath;
						}
					}
				}
				return path;
			}
			// Non-trigger declarations, and triggers without a parent, use the base navigation.
			return base.GetPathToDefinition(declaration);
		}

		/// <summary>
		/// Gets parent node for the specific declaration.
		/// </summary>
		/// <param name="declaration">Source declaration.</param>
		/// <param name="position">Position used to resolve default owners.</param>
		/// <returns>Parent declaration.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IDeclaration GetDeclarationParent(IDeclaration declaration, Point position)
		{
			if (declaration.Type == DeclarationType.Trigger)
			{
				// A direct cast, unlike the "as" in GetPathToDefinition: a trigger declaration of
				// any other class throws InvalidCastException here.
				SqlServerTriggerDeclaration triggerDeclaration = (SqlServerTriggerDeclaration)declaration;
				// Only a successful resolve returns the table. An ambiguous reference falls
				// through to the base parent, unlike navigation, which accepts ambiguity.
				if (triggerDeclaration.TriggerObject != null && resolver.Resolve(triggerDeclaration.TriggerObject, environment.GetDefaultOwners(position), false, null))
				{
					return triggerDeclaration.TriggerObject.ReferencedDeclaration;
				}
			}
			return base.GetDeclarationParent(declaration, position);
		}
	}
}

namespace Completion.AutoRefresh
{
	/// <summary>
	/// Represents the logic for the Known Manager "AutoRefreshManager".
	/// </summary>
	internal class SqlServerAutoRefreshManager : Devart.SytaTor.ZalbeLia.AutoRefreshManager
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SqlServerAutoRefreshManager()
			: base("ZalbeLiaSqlServer")
		{
		}

		#region Protected Methods
		/// <summary>
		/// Realizes the connection check.
		/// </summary>
		/// <param name="connection">Connection that should be checked.</param>
		/// <returns>Available and suitable for the refresh connection.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool CheckConnection(IDataConnectionSupport connection)
		{
			// Refresh is allowed only when the base check passes and the server version number is
			// at least 9000000, the value this code uses for SQL Server 9.
			return base.CheckConnection(connection) && connection.ServerInformation.ServerVersionNumber >= 9000000;
		}
		#endregion
	}
}
