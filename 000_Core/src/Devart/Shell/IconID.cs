namespace Devart.Shell
{
  /// <summary>
  /// Images of the project commands (078's ProjectUI casts them to the command's image index); no
  /// file held the enum, so each is the index of the same image in the built ImageConsts table.
  /// </summary>
  internal enum IconID
  {
    Nothing = ImageConsts.Empty,
    Open = ImageConsts.Open,
    OpenFile = ImageConsts.Open,
    AddNewFile = ImageConsts.NewFile,
    NewFolder = ImageConsts.NewFolder,
    Settings = ImageConsts.Properties,
    Compile = ImageConsts.BuildProject,
    StopBuild = ImageConsts.CancelBuild,
    Deploy = ImageConsts.DeployProject,
    StopDeploy = ImageConsts.CancelDeploy,
    ProjectExplorer = ImageConsts.ProjectManager,
    ObjectView = ImageConsts.ObjectViewWindow
  }
}
