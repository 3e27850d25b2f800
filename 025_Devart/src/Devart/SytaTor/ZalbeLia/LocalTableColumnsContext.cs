/*
 * Context that offers columns owned by table sources or databases, with table sources also as
 * local owners.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
    internal class LocalTableColumnsContext : CodeContext
	{
		#region Constructors
        
		public LocalTableColumnsContext(string name)
			: base(name, DeclarationType.Column, DeclarationType.TableSource | DeclarationType.Database, DeclarationType.TableSource)
		{
		}
		#endregion
	}
}
