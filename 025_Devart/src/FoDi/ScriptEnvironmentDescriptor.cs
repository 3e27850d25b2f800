/*
 * Describes the script environment to the code editor's completion engine. It reports the factory
 * id it was built with, no active scope and a scopes list that starts out empty. It maps databases
 * to a fixed default owner name, and it hands script-state requests to the editor's document
 * source.
 */
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.Resources;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace FoDi
{
    class ScriptEnvironmentDescriptor : IZalbeLiaEnvironmentDescriptor
    {
        ICodeEditor document;
        Guid factoryId;

        List<string> scopes = new List<string>();
        public ScriptEnvironmentDescriptor(ICodeEditor document, Guid factoryId)
        {
            this.document = document;
            this.factoryId = factoryId;
        }

        public Guid FactoryId
        {
            get
            {
                return factoryId;
            }
        }
        public string ActiveScope
        {
            get
            {
                return null;
            }
        }
        public IList<string> LegalScopes
        {
            get
            {
                return scopes;
            }
        }

        public IDefaultNameMap GetDefaultOwners(Point position)
        {
            // The map is the same at every position. The only default owner is a fixed database
            // name, and the position argument is not used.
            DefaultNameMap map = new DefaultNameMap(false);

            map.Add(DeclarationType.Database, "database_name");
            return map;
        }

        public ISqlScriptState GetScriptState(Point position)
        {
            // Casting the source to IDbSource throws InvalidCastException when the source does not
            // implement it. The state is always requested for the word-completion action.
            return ((IDbSource)document.Source).GetScriptState(position, TextAction.CompleteWord);
        }
    }

}
