// Stand-in for DevExpress.Utils.MVVM.MVVMContext: the component that joins a WinForms view (its container control)
// to its view model. It makes the view model of ViewModelType from ViewModelConstructorParameters on first use and
// binds the view's controls to it through the fluent API (OfType).
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.Utils.MVVM
{
  public class MVVMContext : Component, ISupportInitialize
  {
    private object viewModel;

    public MVVMContext()
    {
    }

    public MVVMContext(IContainer container) : this()
    {
      if (container != null)
        container.Add(this);
    }

    /// <summary>The view (form or user control) the context belongs to.</summary>
    public ContainerControl ContainerControl { get; set; }

    /// <summary>The type of the view model to make.</summary>
    public Type ViewModelType { get; set; }

    /// <summary>The arguments of the view model's constructor.</summary>
    public object[] ViewModelConstructorParameters { get; set; }

    public bool IsViewModelCreated
    {
      get { return viewModel != null; }
    }

    /// <summary>The view model, made on first use (of ViewModelType, else of TViewModel).</summary>
    public TViewModel GetViewModel<TViewModel>()
    {
      if (viewModel == null)
        viewModel = Activator.CreateInstance(ViewModelType ?? typeof(TViewModel), ViewModelConstructorParameters ?? new object[0]);
      return (TViewModel)viewModel;
    }

    /// <summary>The fluent API that binds the view to a view model of TViewModel.</summary>
    public MVVMContextFluentAPI<TViewModel> OfType<TViewModel>() where TViewModel : class
    {
      return new MVVMContextFluentAPI<TViewModel>(this);
    }

    public void BeginInit()
    {
    }

    public void EndInit()
    {
    }
  }
}
