using System;
using System.Collections.Generic;
using System.Drawing;

using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;

namespace EnvironmentDescriptors
{
    /// <summary>
    /// Implements the <see cref="IZalbeLiaEnvironmentDescriptor"/> interface.
    /// </summary>
    internal class CompletionEnvironment : IZalbeLiaEnvironmentDescriptor
    {
        /// <summary> 
        /// Returns the factory identifier.
        /// </summary>
        public Guid FactoryId { get { return _factoryId; } }

        /// <summary>
        /// Active scope name.
        /// </summary>
        public string ActiveScope { get { return null; } }

        /// <summary>
        /// List of legal script scopes names.
        /// </summary>
        public IList<string> LegalScopes { get { return _legalScopes; } }

        #region .ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="CompletionEnvironment"/> class.
        /// </summary>
        /// <param name="codeEditor">Code editor instance.</param>
        /// <param name="factoryId">Factory identifier.</param>
        public CompletionEnvironment(ICodeEditor codeEditor, Guid factoryId)
        {
            _codeEditor = codeEditor;
            _factoryId = factoryId;
        }
        #endregion 

        #region Implementation of IZalbeLiaEnvironmentDescriptor

        /// <summary>
        /// Returns default owner names.
        /// </summary>
        /// <param name="location">Text location.</param>
        /// <returns>Default owner names instance.</returns>
        public IDefaultNameMap GetDefaultOwners(Point location)
        {
            // Every location gets the same map with one database entry, whatever point is passed
            // in.
            var schemas = new DefaultNameMap();
            schemas.Add(DeclarationType.Database, "database_name");

            return schemas;
        }

        /// <summary>
        /// Returns the script state at the specified text location.
        /// </summary>
        /// <param name="location">Text location.</param>
        /// <returns>Specified script state.</returns>
        public ISqlScriptState GetScriptState(Point location)
        {
            ISqlScriptState schemas = null;
            // The editor's source must implement IDbSource; any other source makes this cast throw
            // InvalidCastException.
            var activeSource = (IDbSource) _codeEditor.Source;

            // TextAction.Any asks for the state at this point without limiting it to one kind of
            // text action.
            schemas = activeSource.GetScriptState(location, TextAction.Any);

            
            return schemas;
        }
        #endregion

        private readonly ICodeEditor _codeEditor;
        private readonly Guid _factoryId;

        /// <summary>
        /// The list starts empty and is returned by reference through LegalScopes, so callers that
        /// change it change what this descriptor reports.
        /// </summary>
        private List<string> _legalScopes = new List<string>();
    }
}
