/*
 * Describes the editing environment of a code editor. It reports the factory id it was given, no
 * active scope and an initially empty list of legal scopes. Its default owner map names a fixed
 * placeholder database, and it fetches script state from the editor's current source.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;

namespace ZalbeLiaEnvironment
{
    internal class ZalbeLiaEnvironment2 : IZalbeLiaEnvironmentDescriptor
    {
        private readonly ICodeEditor _control;
        /// <summary>
        /// Nothing in this class adds to the list, so LegalScopes starts empty and hands out this
        /// same mutable instance.
        /// </summary>
        private readonly List<string> _scopes = new List<string>();
        private readonly Guid _type;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ZalbeLiaEnvironment2(ICodeEditor control, Guid type)
        {
            _control = control;
            _type = type;
        }

        public Guid FactoryId => _type;

        public string ActiveScope => null;

        public IList<string> LegalScopes => _scopes;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDefaultNameMap GetDefaultOwners(Point location)
        {
            // A new map is built on every call and location is not used, so every position gets
            // the same database default.
            return new DefaultNameMap
                       {
                           {DeclarationType.Database, "database_name"},
                       };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ISqlScriptState GetScriptState(Point location)
        {
            // The editor's source is cast to IDbSource, so a source of any other type throws
            // InvalidCastException here, and TextAction.Other is always passed.
            return ((IDbSource) _control.Source).GetScriptState(location, TextAction.Other);
        }
    }
}
