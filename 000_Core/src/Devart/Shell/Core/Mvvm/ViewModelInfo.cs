using System;

namespace Devart.Shell.Core.Mvvm
{
  /// <summary>A view model of TViewModel, to be made from the given constructor arguments.</summary>
  public class ViewModelInfo<TViewModel> : IViewModelInfo
  {
    public ViewModelInfo(params object[] parameters)
    {
      ModelConstructorParameters = parameters;
    }

    public Type ModelType
    {
      get { return typeof(TViewModel); }
    }

    public object[] ModelConstructorParameters { get; private set; }
  }
}
