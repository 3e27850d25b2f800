/*
 * Supplies editor context for one factory: its id, a null active scope, an empty scope list, a
 * default-name map from that factory's service container with a database entry added, and script
 * state read from the editor's source.
 */
using Devart.SytaTor;
using Devart.Shell;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ZalbeLiaEnvironment
{
	
	internal class EnvironmentDescriptor : IZalbeLiaEnvironmentDescriptor
	{

		public EnvironmentDescriptor(ICodeEditor editor, Guid factoryId)
		{
			codeEditor = editor;
			factoryGuid = factoryId;
		}


		public Guid FactoryId
		{
			get
			{
				return factoryGuid;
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
				return legalScopes;
			}
		}

		public IDefaultNameMap GetDefaultOwners(Point cursor)
		{
			var defaultNameMap = ServiceManager.GetContainer(FactoryId).Resolve<IDefaultNameMap>();
			defaultNameMap.Add(DeclarationRepository.DeclarationType.Database, "database_name");
			return defaultNameMap;
		}

		public ISqlScriptState GetScriptState(Point cursor)
		{
			// The explicit cast throws InvalidCastException if the editor's source is not an
			// IDbEditorSource.
			return ((IDbEditorSource)codeEditor.EditorSource).GetScriptState(cursor, TextAction.UserArea);
		}


		private ICodeEditor codeEditor;

		private readonly Guid factoryGuid;

		/// <summary>
		/// Nothing here adds to it, so LegalScopes returns this same empty instance.
		/// </summary>
		private List<string> legalScopes = new List<string>();
	}
}
