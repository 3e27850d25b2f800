/*
 * Describes a fixed snippet environment: the factory id given at construction, no active scope, an
 * initially empty scope list, and default owners naming only the database.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia
{
    internal class EnvironmentDescriptorStub: IZalbeLiaEnvironmentDescriptor
    {
        private List<string> legalScopes = new List<string>();
        private Shell.ICodeEditor editor;
        private Guid _guid;

        public EnvironmentDescriptorStub(Shell.ICodeEditor editor, Guid factoryId)
        {
            this.editor = editor;
            this._guid = factoryId;
        }

        public Guid FactoryId
        {
            get { return _guid; }
        }

        public string ActiveScope
        {
            get { return null; }
        }

        public IList<string> LegalScopes
        {
            // Returns the same list instance each time, so entries added by callers persist.
            get { return legalScopes; }
        }

        public IDefaultNameMap GetDefaultOwners(Point position)
        {
            IDefaultNameMap names = new DefaultNameMap();
            // The position is ignored; every call yields a new map holding just this entry.
            names[DeclarationRepository.DeclarationType.Database] = "database_name";

            return names;
        }

        public ISqlScriptState GetScriptState(Point position)
        {
            // The editor's source must implement IDbSource, or this cast throws.
            return ((IDbSource)editor.Source).GetScriptState(position, TextAction.Default);
        }
    }
}
