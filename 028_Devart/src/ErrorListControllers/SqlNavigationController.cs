using System;
using System.Drawing;

using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.DeclarationRepository.SqlServer;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.LanguageService;

namespace ErrorListControllers
{
	/// <summary>
	/// Represents a specific implementation of the NavigationController class.
	/// </summary>
	internal class SqlNavigationController : Devart.SytaTor.ZalbeLia.NavigationController
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SqlNavigationController"/> class.
		/// </summary>
		/// <param name="container">An IIoc interface.</param>
		/// <param name="host">An instance of the class that implements the IZalbeLiaWindowHost interface.</param>
		/// <param name="environment">An instance of the class that implements the IZalbeLiaEnvironment interface.</param>
        /// <param name="hostManager">The host manager.</param>
		/// <param name="layoutManager">An instance of the class that implements the ILayoutManager interface.</param>
		public SqlNavigationController(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager)
            : base(container, host, environment, hostManager, layoutManager)
		{ }

		/// <summary>
		/// Gets the path to definition.
		/// </summary>
		/// <param name="declaration">The declaration.</param>
		protected override NavigationPath GetPathToDefinition(IDeclaration declaration)
		{
			if (declaration.Type == DeclarationType.Trigger && declaration.Parent != null)
			{
				// A trigger whose parent is a database-level object opens as a DML trigger; any
				// other parent opens as a DDL trigger.
				string navigationType = DeclarationType.DatabaseLevelObjects.Contains(declaration.Parent.Type) ? "Trigger" : "DdlTrigger";
				// Navigation goes by name only, so triggers with the same name under different
				// parents resolve the same way.
				return GetPathToObject(declaration.Name, navigationType);
			}
			return base.GetPathToDefinition(declaration);
		}

		/// <summary>
		/// Gets the declaration parent.
		/// </summary>
		/// <param name="declaration">The declaration.</param>
		/// <param name="location">The location.</param>
		protected override IDeclaration GetDeclarationParent(IDeclaration declaration, Point location)
		{
			// The cast assumes every trigger declaration is a SqlServerTriggerDeclaration.
			if (declaration.Type == DeclarationType.Trigger)
			{
				SqlServerTriggerDeclaration curTrigger = (SqlServerTriggerDeclaration)declaration;
				// The target is used only when it resolves against the default owners at the caret
				// location.
				if (curTrigger.TriggerObject != null 
#pragma warning disable 612, 618
                    && this.resolver.Resolve(curTrigger.TriggerObject, this.environment.GetDefaultOwners(location))
#pragma warning restore 612, 618
				   )
				{
					return curTrigger.TriggerObject.ReferencedDeclaration;
				}
			}
			return base.GetDeclarationParent(declaration, location);
		}
	}
}
