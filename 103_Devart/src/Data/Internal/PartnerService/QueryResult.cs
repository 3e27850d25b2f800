using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Xml.Serialization;
namespace Devart.Data.Internal.PartnerService
{
  [GeneratedCode("System.Xml", "4.7.2102.0")]
  [Serializable]
  [DebuggerStepThrough]
  [XmlType(Namespace = "urn:partner.soap.sforce.com")]
  [DesignerCategory("code")]
  public class QueryResult : INotifyPropertyChanged
  {
    private bool a;
    private string b;
    private sObject[] c;
    private int d;
    private PropertyChangedEventHandler e;
    [XmlElement(Order = 0)]
    public bool done
    {
      get => this.a;
      set
      {
        this.a = value;
        this.RaisePropertyChanged("done");
      }
    }
    [XmlElement(Order = 1, IsNullable = true)]
    public string queryLocator
    {
      get => this.b;
      set
      {
        this.b = value;
        this.RaisePropertyChanged(nameof (queryLocator));
      }
    }
    [XmlElement("records", Order = 2, IsNullable = true)]
    public sObject[] records
    {
      get => this.c;
      set
      {
        this.c = value;
        this.RaisePropertyChanged(nameof (records));
      }
    }
    [XmlElement(Order = 3)]
    public int size
    {
      get => this.d;
      set
      {
        this.d = value;
        this.RaisePropertyChanged(nameof (size));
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
