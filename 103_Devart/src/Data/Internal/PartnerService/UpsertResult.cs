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
  [Serializable]
  [GeneratedCode("System.Xml", "4.7.2102.0")]
  [DesignerCategory("code")]
  [DebuggerStepThrough]
  [XmlType(Namespace = "urn:partner.soap.sforce.com")]
  public class UpsertResult : INotifyPropertyChanged
  {
    private bool a;
    private Error[] b;
    private string c;
    private bool d;
    private PropertyChangedEventHandler e;
    [XmlElement(Order = 0)]
    public bool created
    {
      get => this.a;
      set
      {
        this.a = value;
        this.RaisePropertyChanged("created");
      }
    }
    [XmlElement("errors", Order = 1)]
    public Error[] errors
    {
      get => this.b;
      set
      {
        this.b = value;
        this.RaisePropertyChanged(nameof (errors));
      }
    }
    [XmlElement(Order = 2, IsNullable = true)]
    public string id
    {
      get => this.c;
      set
      {
        this.c = value;
        this.RaisePropertyChanged(nameof (id));
      }
    }
    [XmlElement(Order = 3)]
    public bool success
    {
      get => this.d;
      set
      {
        this.d = value;
        this.RaisePropertyChanged(nameof (success));
      }
    }
    public event PropertyChangedEventHandler PropertyChanged
    {
      add
      {
        PropertyChangedEventHandler changedEventHandler = this.e;
        PropertyChangedEventHandler changedEventHandler1;
        do
        {
          changedEventHandler1 = changedEventHandler;
          PropertyChangedEventHandler changedEventHandler2 = (PropertyChangedEventHandler) Delegate.Combine(changedEventHandler1, value);
          changedEventHandler = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.e, changedEventHandler2, changedEventHandler1);
        }
        while (!ReferenceEquals(changedEventHandler, changedEventHandler1));
      }
      remove
      {
        PropertyChangedEventHandler changedEventHandler = this.e;
        PropertyChangedEventHandler changedEventHandler1;
        do
        {
          changedEventHandler1 = changedEventHandler;
          PropertyChangedEventHandler changedEventHandler2 = (PropertyChangedEventHandler) Delegate.Remove(changedEventHandler1, value);
          changedEventHandler = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.e, changedEventHandler2, changedEventHandler1);
        }
        while (!ReferenceEquals(changedEventHandler, changedEventHandler1));
      }
    }
    protected void RaisePropertyChanged(string propertyName)
    {
      PropertyChangedEventHandler e = this.e;
      if (e == null)
        return;
      e(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
