/*
 * Provides the shell's named UI contexts on top of the IDE's command UI contexts. The constructor
 * registers a fixed table of IDE context names and Guids, and each context is built as a
 * VsUIContext bound to the IDE selection monitor. SetUIContextActive raises UIContextChanging for
 * a known context before the base class applies the change, so listeners run while the old state
 * still holds. Initialize later reads the global BarManager.
 */
using System;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Devart.Shell.Controls;
using DevExpress.XtraBars;

namespace Devart.Shell.Vs {
    
    class VsUIContextsService : UIContextsService {
        private IVsServiceProvider serviceProvider;
        
        public VsUIContextsService(IVsServiceProvider serviceProvider) {
			if (serviceProvider == null)
				throw new ArgumentNullException("serviceProvider");
			this.serviceProvider = serviceProvider;

            // Registration runs in the constructor, before Initialize, so the native contexts
            // exist as soon as the service is created.
            RegisterVsNativeUIContexts();
		}

        public override void SetUIContextActive(string contextName, bool active) {
            // A null name, or a name not yet in uicontexts, raises no event, but the call still
            // reaches the base method.
            if (UIContextChanging != null && contextName != null) {
                IUIContext context = this.uicontexts[contextName];
                if (context != null)
                    UIContextChanging(context, active);
            }
            base.SetUIContextActive(contextName, active);
        }

        /// <summary>
        /// Handlers receive the context and the requested active flag before the change takes
        /// effect.
        /// </summary>
        internal event UIContextChangedHandler UIContextChanging;

        protected override void Initialize() {
            base.Initialize();
            // Globals must hold a BarManager by the time Initialize runs; the cast throws for
            // anything else.
            barManager = (BarManager)ServiceManager.Globals["BarManager"];
        }

        internal override IUIContext CreateContext(UIContextCollection collection, string name, Guid id) {
            // Each context made here is a VsUIContext, so its Activate and Deactivate drive the
            // IDE context with the matching Guid.
            return new VsUIContext(id, name, collection, serviceProvider);
        }

        /// <summary>
        /// Maps readable names to the IDE's command UI context Guids, so other shell code can
        /// switch or query those contexts by name. The Guids must match the IDE's exactly, because
        /// a changed Guid binds the name to a different context.
        /// </summary>
        private void RegisterVsNativeUIContexts() {
            // Command ui contexts: http://msdn.microsoft.com/en-us/library/ddkk2fa3(VS.80).aspx
            this.RegisterUIContext("NotViewSourceMode", new Guid("{7174C6A0-B93D-11D1-9FF4-00A0C911004F}")); 
            this.RegisterUIContext("ClassViewSelectionNamespace", new Guid("{48903663-A165-4E4B-867D-90622B1E6E9C}")); 
            this.RegisterUIContext("ClassViewMultiSelectionNamespaces", new Guid("{010FA539-D664-45C2-BD28-7C36F2AAA816}")); 
            this.RegisterUIContext("ClassViewSelectionClass", new Guid("{C5F62498-4EEE-423B-B12E-EA6FB3217215}")); 
            this.RegisterUIContext("ClassViewMultiSelectionClasses", new Guid("{767AF915-7282-49DA-806E-9AC9614E78FC}")); 
            this.RegisterUIContext("ClassViewSelectionMember", new Guid("{AF5D60D7-9F6C-4824-98E6-074E258790F8}")); 
            this.RegisterUIContext("ClassViewMultiSelectionMembers", new Guid("{C46D1701-7623-4BB2-A7E2-FB059D2B33E9}")); 
            this.RegisterUIContext("ClassViewMultiSelectionMixed", new Guid("{5EE0E92B-13BD-491B-9518-40B2936F5E21}")); 
            this.RegisterUIContext("ClassViewSelectionPhysicalContainer", new Guid("{57817069-31B7-4D3A-8B2C-8195EB7D216F}")); 
            this.RegisterUIContext("ClassViewMultiSelectionPhysicalContainers", new Guid("{D584640A-388C-4E66-BB81-80969620D404}")); 
            this.RegisterUIContext("ClassViewSelectionHierarchy", new Guid("{F19997FD-8C6E-4972-88BC-063181D4E88C}")); 
            this.RegisterUIContext("ClassViewSelectionMemberHierarchy", new Guid("{2D502DA9-629C-4293-8B14-1312F4EBD89A}")); 
            this.RegisterUIContext("ClassViewSelectionSupportsClassDesigner", new Guid("{C53A8676-1A8F-4673-9147-09A3E7D56CDA}")); 
            this.RegisterUIContext("DExploreApplicationObject", new Guid("{639F725F-1B2D-4831-A9FD-874847682010}")); 
            this.RegisterUIContext("VSDesignerPackage", new Guid("{8D8529D3-625D-4496-8354-3DAD630ECC1B}")); 
            this.RegisterUIContext("ServerExpIcon", new Guid("{640F725F-1B2D-4831-A9FD-874847682010}")); 
            this.RegisterUIContext("TeamProjectCmdUIContext", new Guid("{07CA8E98-FF14-4E5E-9C4D-959C081B5E47}")); 
            this.RegisterUIContext("TeamExplorerSharedCmdSet", new Guid("{3F5A3E02-AF62-4C13-8D8A-A568ECAE238B}")); 
            this.RegisterUIContext("RefactorIcon", new Guid("{5D7E7F67-A63F-46EE-84F1-990B2CAB23F3}")); 
            this.RegisterUIContext("SE_MenuGroup", new Guid("{74D21310-2AEE-11D1-8BFB-00A0C90F26F7}")); 
            this.RegisterUIContext("SE_CommandID", new Guid("{74D21311-2AEE-11D1-8BFB-00A0C90F26F7}")); 
            this.RegisterUIContext("AppidSupportsConnectToServer", new Guid("{9BF70368-F5F7-4DDF-8CD2-FB27FBE0BD9C}")); 
            this.RegisterUIContext("SolutionBuilding", new Guid("{ADFC4E60-0397-11D1-9F4E-00A0C911004F}")); 
            this.RegisterUIContext("Debugging", new Guid("{ADFC4E61-0397-11D1-9F4E-00A0C911004F}")); 
            this.RegisterUIContext("FullScreenMode", new Guid("{ADFC4E62-0397-11D1-9F4E-00A0C911004F}")); 
            this.RegisterUIContext("DesignMode", new Guid("{ADFC4E63-0397-11D1-9F4E-00A0C911004F}")); 
            this.RegisterUIContext("NoSolution", new Guid("{ADFC4E64-0397-11D1-9F4E-00A0C911004F}")); 
            this.RegisterUIContext("SolutionExists", new Guid("{F1536EF8-92EC-443C-9ED7-FDADF150DA82}")); 
            this.RegisterUIContext("EmptySolution", new Guid("{ADFC4E65-0397-11D1-9F4E-00A0C911004F}")); 
            this.RegisterUIContext("SolutionHasSingleProject", new Guid("{ADFC4E66-0397-11D1-9F4E-00A0C911004F}")); 
            this.RegisterUIContext("SolutionHasMultipleProjects", new Guid("{93694FA0-0397-11D1-9F4E-00A0C911004F}")); 
            this.RegisterUIContext("CodeWindow", new Guid("{8FE2DF1D-E0DA-4EBE-9D5C-415D40E487B5}")); 
            // The last two entries are combined states with their own Guids; they are not derived
            // here from SolutionBuilding and Debugging.
            this.RegisterUIContext("NotBuildingAndNotDebugging", new Guid("{48EA4A80-F14E-4107-88FA-8D0016F30B9C}")); 
            this.RegisterUIContext("SolutionExistsAndNotBuildingAndNotDebugging", new Guid("{D0E4DEEC-1B53-4CDA-8559-D454583AD23B}")); 
        }
    }
}
