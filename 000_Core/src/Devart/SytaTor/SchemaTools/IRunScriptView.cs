namespace Devart.SytaTor.SchemaTools
{
    // The run-script-on-several-targets view that ExecuteScriptModule shows in its form.
    public interface IRunScriptView
    {
        IRunScriptViewPresenter Presenter { get; set; }

        bool Validate();
    }
}
