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
  [GeneratedCode("System.Xml", "4.7.2102.0")]
  [XmlType(Namespace = "urn:sobject.partner.soap.sforce.com")]
  [Serializable]
  [DebuggerStepThrough]
  [DesignerCategory("code")]
  public class sObject : INotifyPropertyChanged
  {
    private string a;
    private string[] b;
    private string c;
    private XmlElement[] d;
    private PropertyChangedEventHandler e;
    [XmlElement(Order = 0)]
    public string type
    {
      get => this.a;
      set
      {
        this.a = value;
        this.RaisePropertyChanged("type");
      }
    }
    [XmlElement("fieldsToNull", Order = 1, IsNullable = true)]
    public string[] fieldsToNull
    {
      get => this.b;
      set
      {
        this.b = value;
        this.RaisePropertyChanged(nameof (fieldsToNull));
      }
    }
    [XmlElement(Order = 2, IsNullable = true)]
    public string Id
    {
      get => this.c;
      set
      {
        this.c = value;
        this.RaisePropertyChanged("Id");
      }
    }
    [XmlAnyElement(Order = 3, Namespace = "urn:sobject.partner.soap.sforce.com")]
    public XmlElement[] Any
    {
      get => this.d;
      set
      {
        this.d = value;
        this.RaisePropertyChanged(nameof (Any));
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
