/*
 * Describes an editor's environment with fixed values: no active scope, an empty scope list, no
 * connection, and a default-owner map whose only entry maps the database declaration type to a
 * placeholder name. Only script state comes from live data: the editor's source, read backward
 * from the given position.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
	internal class EnvironmentDescriptorStub : SytaTor.IZalbeLiaEnvironmentDescriptor
	{
		private ICodeEditor editor;
		private Guid factoryId;
		private List<string> legalScopes = new List<string>();

		public EnvironmentDescriptorStub(ICodeEditor editor, Guid factoryId)
		{
			this.editor = editor;
			this.factoryId = factoryId;
		}

		public Guid FactoryId => this.factoryId;
		public string ActiveScope => null;
		public IList<string> LegalScopes => this.legalScopes;
		// The preview editor has no connection.
		public SytaTor.IDataConnectionSupport ConnectionSupport => null;

		public SytaTor.IDefaultNameMap GetDefaultOwners(Point position)
		{
			Core.Features.DefaultNameMap dnMap = new Core.Features.DefaultNameMap(ServiceManager.GetContainer(this.factoryId));
			dnMap.Add(SytaTor.DeclarationRepository.DeclarationType.Database, "database_name");
			return dnMap;
		}

		public SytaTor.ISqlScriptState GetScriptState(Point position)
		{
			// The editor's source must implement IDbSource; any other source makes this cast throw
			// InvalidCastException.
			return ((SytaTor.IDbSource)this.editor.Source).GetScriptState(position, SytaTor.TextAction.Backward);
		}
	}
}
