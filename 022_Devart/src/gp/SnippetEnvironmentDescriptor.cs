/*
 * Gives snippet code the environment of one editor. It reports no active scope and no connection
 * support, and exposes a scope list. Default owners come from the service container of the
 * factory, and script state comes from the editor's source.
 */
using System.Collections.Generic;
using System.Drawing;

using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;

namespace gp
{
    class SnippetEnvironmentDescriptor: IZalbeLiaEnvironmentDescriptor
    {
        private readonly ICodeEditor editor;
        private readonly System.Guid factoryId;
        /// <summary>
        /// Starts empty and nothing in this class fills it; callers receive this same list through
        /// LegalScopes.
        /// </summary>
        private readonly List<string> legalScopes = new List<string>();

        public SnippetEnvironmentDescriptor(ICodeEditor editor, System.Guid factoryId)
        {
            this.editor = editor;
            this.factoryId = factoryId;
        }

        public System.Guid FactoryId => factoryId;

        public string ActiveScope => null;

        public IList<string> LegalScopes => legalScopes;

        public IDataConnectionSupport ConnectionSupport => null;

        public IDefaultNameMap GetDefaultOwners(Point place)
        {
            // The map is resolved from the container registered under FactoryId and gets Database
            // mapped to the placeholder "database_name"; the place argument is not used.
            var result = ServiceManager.GetContainer(FactoryId).Resolve<IDefaultNameMap>();

            result.Add(DeclarationType.Database, "database_name");

            return result;
        }

        public ISqlScriptState GetScriptState(Point place)
        {
            // The editor's source must implement IDbEditorSource, or this cast throws
            // InvalidCastException; state is asked for the given point as for completion.
            return ((IDbEditorSource)editor.EditorSource).GetScriptState(place, TextAction.Completion);
        }
    }
}
