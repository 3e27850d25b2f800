using Borland.Data;

namespace Devart.DbxIda.DriverLoader
{
  public partial class TDBXDevartInterBaseProperties
  {
    public TDBXDevartInterBaseProperties(TDBXContext DBXContext) : base(DBXContext)
    {
    }

    public TDBXDevartInterBaseProperties()
    {
    }
  }
}
