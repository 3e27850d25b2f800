namespace Devart.SytaTor.SchemaTools
{
    // The presenter of IRunScriptView; ExecuteScriptModule runs OnExecute after the form closed with OK.
    public interface IRunScriptViewPresenter
    {
        IRunScriptView View { get; set; }

        IRunScriptViewModel ViewModel { get; set; }

        void OnExecute();
    }
}
