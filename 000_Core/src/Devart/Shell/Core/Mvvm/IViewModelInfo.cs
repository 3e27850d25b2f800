using System;

namespace Devart.Shell.Core.Mvvm
{
  /// <summary>What a view makes its view model from: the model's type and the arguments of its constructor.</summary>
  public interface IViewModelInfo
  {
    Type ModelType { get; }

    object[] ModelConstructorParameters { get; }
  }
}
