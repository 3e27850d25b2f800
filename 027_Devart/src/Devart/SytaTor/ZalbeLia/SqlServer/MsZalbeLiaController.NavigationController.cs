/*
 * Changes go-to-definition for SQL Server triggers and leaves every other declaration to the base
 * NavigationController. For a trigger with a parent, GetPathToDefinition picks a navigation
 * pattern from the parent's type. When the trigger's TriggerObject reference resolves, it puts the
 * referenced object's location in front of the trigger path. GetDeclarationParent likewise returns
 * a resolved TriggerObject as a trigger's parent. Both resolve against the default owners at the
 * caret or at the given position.
 */
using System.Drawing;
using Devart.Shell;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.DeclarationRepository.SqlServer;
using Devart.SytaTor.LanguageService;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    internal class SqlServerNavigationController : NavigationController
    {
        public SqlServerNavigationController(IIocContainer container, IZalbeLiaWindowHost host,
                                             IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager,
                                             LayoutManager layoutManager)
            : base(container, host, environment, hostManager, layoutManager)
        {
        }

        protected override NavigationPath GetPathToDefinition(IDeclaration declaration)
        {
            if (declaration.Type == DeclarationType.Trigger && declaration.Parent != null)
            {
                bool isDataBaseTrigger = DeclarationType.DatabaseLevelObjects.Contains(declaration.Parent.Type);
                // A parent of database-level type gives the "Trigger" pattern, and any other
                // parent gives "DdlTrigger". Only the "Trigger" case goes on to look up the
                // associated object.
                string patternName = isDataBaseTrigger ? "Trigger" : "DdlTrigger";
                NavigationPath result = GetPathToObject(declaration.Name, patternName);
                if (patternName == "Trigger")
                {
                    SqlServerTriggerDeclaration triggerDeclaration = declaration as SqlServerTriggerDeclaration;
                    if (triggerDeclaration != null && triggerDeclaration.TriggerObject != null)
                    {
                        IDeclarationReference reference = triggerDeclaration.TriggerObject;
                        IDefaultNameMap defaultOwners = environment.GetDefaultOwners(host.CaretPosition);
                        // The path is extended if Resolve succeeds or the reference stays
                        // Undefined, but in both cases only when a referenced declaration is set.
                        if ((resolver.Resolve(reference, defaultOwners) || reference.State == ReferenceState.Undefined)
                            && reference.ReferencedDeclaration != null)
                        {
                            IDeclaration associatedTable = reference.ReferencedDeclaration;
                            NavigationPath tableLocation = GetPathToObject(associatedTable);
                            // Puts the trigger path after the second step of the table path, so
                            // navigation passes through the table first. tableLocation.NextPath
                            // must be non-null here.
                            tableLocation.NextPath.NextPath = result;
                            result = tableLocation;
                        }
                    }
                }
                return result;
            }
            return base.GetPathToDefinition(declaration);
        }

        protected override IDeclaration GetDeclarationParent(IDeclaration trigger, Point position)
        {
            if (trigger.Type == DeclarationType.Trigger)
            {
                // A declaration of type Trigger is cast directly, so it must be a
                // SqlServerTriggerDeclaration. A missing or unresolved TriggerObject falls back to
                // the base parent.
                SqlServerTriggerDeclaration triggerDeclaration = (SqlServerTriggerDeclaration)trigger;
                if (triggerDeclaration.TriggerObject != null
                    && resolver.Resolve(triggerDeclaration.TriggerObject, environment.GetDefaultOwners(position)))
                {
                    return triggerDeclaration.TriggerObject.ReferencedDeclaration;
                }
            }
            return base.GetDeclarationParent(trigger, position);
        }
    }
}
