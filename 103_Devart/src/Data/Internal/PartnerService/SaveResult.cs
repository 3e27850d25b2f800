using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
namespace Devart.Data.Internal.PartnerService
{
  [XmlType(Namespace = "urn:partner.soap.sforce.com")]
  [GeneratedCode("System.Xml", "4.7.2102.0")]
  [Serializable]
  [DebuggerStepThrough]
  [DesignerCategory("code")]
  public class SaveResult : INotifyPropertyChanged
  {
    private Error[] a;
    private string b;
    private bool c;
    private PropertyChangedEventHandler d;
    [XmlElement("errors", Order = 0)]
    public Error[] errors
    {
      get => this.a;
      set
      {
        this.a = value;
        this.RaisePropertyChanged(nameof (errors));
      }
    }
    [XmlElement(Order = 1, IsNullable = true)]
    public string id
    {
      get => this.b;
      set
      {
        this.b = value;
        this.RaisePropertyChanged(nameof (id));
      }
    }
    [XmlElement(Order = 2)]
    public bool success
    {
      get => this.c;
      set
      {
        this.c = value;
        this.RaisePropertyChanged(nameof (success));
      }
    }
    public event PropertyChangedEventHandler PropertyChanged
    {
      add
      {
        PropertyChangedEventHandler changedEventHandler = this.d;
        PropertyChangedEventHandler changedEventHandler1;
        do
        {
          changedEventHandler1 = changedEventHandler;
          PropertyChangedEventHandler changedEventHandler2 = (PropertyChangedEventHandler) Delegate.Combine(changedEventHandler1, value);
          changedEventHandler = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.d, changedEventHandler2, changedEventHandler1);
        }
        while (!ReferenceEquals(changedEventHandler, changedEventHandler1));
      }
      remove
      {
        PropertyChangedEventHandler changedEventHandler = this.d;
        PropertyChangedEventHandler changedEventHandler1;
        do
        {
          changedEventHandler1 = changedEventHandler;
          PropertyChangedEventHandler changedEventHandler2 = (PropertyChangedEventHandler) Delegate.Remove(changedEventHandler1, value);
          changedEventHandler = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.d, changedEventHandler2, changedEventHandler1);
        }
        while (!ReferenceEquals(changedEventHandler, changedEventHandler1));
      }
    }
    protected void RaisePropertyChanged(string propertyName)
    {
      PropertyChangedEventHandler d = this.d;
      if (d == null)
        return;
      d(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
