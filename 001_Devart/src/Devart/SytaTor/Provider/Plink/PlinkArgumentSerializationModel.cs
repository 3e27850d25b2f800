/*
 * Persisted form of a PlinkArgument. The constructor copies every setting in and ToPlinkArgument
 * copies them back out. The password is held in a private string field and exposed for persistence
 * only as a byte array, produced and read back by StoredOption.
 */
using System;
using System.Globalization;
using System.Text;
using Devart.ComponentModel;
using Devart.Shell;
using Devart.Shell.Core;
using Devart.Shell.Common.OptionGroup;

namespace Devart.SytaTor.Provider.Plink;

[Serializable]
public class PlinkArgumentSerializationModel
{
  /// <summary>
  /// The constructor and ToPlinkArgument use this field directly, bypassing the byte-array
  /// property.
  /// </summary>
  private string password;

  public PlinkArgumentSerializationModel()
  {
  }

  public PlinkArgumentSerializationModel(PlinkArgument plinkArgument)
  {
    this.PlinkExePath = plinkArgument.PlinkExePath;
    this.Host = plinkArgument.Host;
    this.SshHost = plinkArgument.SshHost;
    this.Port = plinkArgument.Port;
    this.LocalPort = plinkArgument.LocalPort;
    this.PuttyPort = plinkArgument.PuttyPort;
    this.User = plinkArgument.User;
    this.password = plinkArgument.Password;
    this.PpkPath = plinkArgument.PpkPath;
    this.TimeoutSec = plinkArgument.TimeoutSec;
  }

  [Persistent]
  public string PlinkExePath { get; set; }

  [Persistent]
  public string User { get; set; }

  [Persistent]
  public string Port { get; set; }

  [Persistent]
  public string LocalPort { get; set; }

  [Persistent]
  public string Host { get; set; }

  [Persistent]
  public string SshHost { get; set; }

  [Persistent]
  public string PuttyPort { get; set; }

  [Persistent]
  public byte[] Password
  {
    get
    {
      // A null password is persisted as null rather than formatted, and a null byte array reads
      // back as null, so an absent password round-trips.
      return !(this.password == null) ? StoredOption.Format(this.password, (object[]) null, false, CompareOptions.IgnoreKanaType, (ICustomFormatter) null) : (byte[]) null;
    }
    set
    {
      this.password = value == null ? (string) null : (string) StoredOption.Parse(value, (Encoding) null, (ICustomFormatter) LegacyFormatter.Default);
    }
  }

  [Persistent]
  public string PpkPath { get; set; }

  [Persistent]
  public int TimeoutSec { get; set; }

  public PlinkArgument ToPlinkArgument()
  {
    return new PlinkArgument(this.PlinkExePath, this.Host, this.SshHost, this.Port, this.LocalPort, this.PuttyPort, this.User, this.password, this.PpkPath, this.TimeoutSec);
  }
}
