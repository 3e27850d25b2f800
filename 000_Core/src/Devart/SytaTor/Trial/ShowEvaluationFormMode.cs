namespace Devart.SytaTor.Trial
{
    public enum ShowEvaluationFormMode
    {
        EveryStart
    }
}
