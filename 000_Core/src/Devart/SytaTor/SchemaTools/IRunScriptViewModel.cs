namespace Devart.SytaTor.SchemaTools
{
    // The model that ExecuteScriptModule hands to the run-script presenter.
    public interface IRunScriptViewModel
    {
    }
}
