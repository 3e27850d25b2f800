/*
 * Context for an INTO target. The base set lists variables, parameters, tables, schemas and
 * databases, and the filter below narrows what is offered.
 */
using System;
using System.Drawing;
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public class IntoContext : CodeContext
	{
		public IntoContext(string name)
			: base(name, DeclarationType.Variable | DeclarationType.Parameter | DeclarationType.Table | DeclarationType.Schema | DeclarationType.Database)
		{

		}

        /// <summary>
        /// Rejects tables outright, and rejects any parameter whose direction is not Output, so an
        /// Input parameter returns false. Variables, schemas and databases pass. The base filter is
        /// not consulted, and the cast assumes every parameter declaration is a
        /// ParameterDeclaration.
        /// </summary>
        public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, System.Drawing.Point position)
        {
            return declaration.Type != DeclarationType.Table && (declaration.Type != DeclarationType.Parameter || ((ParameterDeclaration)declaration).Direction == System.Data.ParameterDirection.Output);
        }
	}
}
