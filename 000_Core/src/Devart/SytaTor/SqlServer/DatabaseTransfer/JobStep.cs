using System;

namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
  /// <summary>
  /// A step of the copy database job on SQL Server Agent: its subsystem (Type) and command, the proxy it runs under,
  /// where it goes on success and on failure, and what the job's history said of it.
  /// </summary>
  internal class JobStep
  {
    public JobStep(int identifier, string name, string type, string command)
    {
      Identifier = identifier;
      Name = name;
      Type = type;
      Command = command;
      SuccessAction = JobStepActions.GoToNextStep;
      FailAction = JobStepActions.QuitJobReportingFailure;
      Status = JobStepStatus.Unknown;
    }

    public int Identifier { get; private set; }
    public string Name { get; private set; }
    public string Description { get; set; }
    public string Type { get; private set; }
    public string Command { get; private set; }
    public string ProxyName { get; set; }
    public JobStepActions SuccessAction { get; set; }
    public JobStep OnSuccessStep { get; set; }
    public JobStepActions FailAction { get; set; }
    public JobStep OnFailStep { get; set; }
    public JobStepStatus Status { get; set; }
    public string HistoryMessage { get; set; }
    public Exception Exception { get; set; }
  }
}
