// Stand-in for NGit.Transport: fetch and push results, credentials, remote addresses and the transports' settings. git's own transports do the talking, so the settings are kept but git reads its own.
using System;
using System.Collections.Generic;
using System.Linq;
using NGit.Util;
using NSch;

namespace NGit.Transport
{
  public class FetchResult
  {
    private readonly List<Ref> advertisedRefs;
    internal FetchResult(List<Ref> advertisedRefs) { this.advertisedRefs = advertisedRefs; }
    public Ref GetAdvertisedRef(string name) { return advertisedRefs.FirstOrDefault(r => r.GetName() == name); }
  }

  public class RemoteRefUpdate
  {
    public enum Status
    {
      NOT_ATTEMPTED,
      UP_TO_DATE,
      REJECTED_NONFASTFORWARD,
      REJECTED_NODELETE,
      REJECTED_REMOTE_CHANGED,
      REJECTED_OTHER_REASON,
      NON_EXISTING,
      AWAITING_REPORT,
      OK
    }

    private readonly Status status;
    internal RemoteRefUpdate(Status status) { this.status = status; }
    public Status GetStatus() { return status; }
  }

  public class PushResult
  {
    private readonly List<RemoteRefUpdate> updates = new List<RemoteRefUpdate>();
    public ICollection<RemoteRefUpdate> GetRemoteUpdates() { return updates; }

    /// <summary>Reads git push --porcelain: one line a ref, its flag first (' ', '+', '-', '*' done, '=' up to date, '!' rejected).</summary>
    internal static PushResult Parse(string output)
    {
      var result = new PushResult();
      foreach (string line in output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
      {
        if (line.Length < 2 || line[1] != '\t' && line.IndexOf('\t') != 1)
          continue;
        switch (line[0])
        {
          case '!': result.updates.Add(new RemoteRefUpdate(RemoteRefUpdate.Status.REJECTED_OTHER_REASON)); break;
          case '=': result.updates.Add(new RemoteRefUpdate(RemoteRefUpdate.Status.UP_TO_DATE)); break;
          default: result.updates.Add(new RemoteRefUpdate(RemoteRefUpdate.Status.OK)); break;
        }
      }
      return result;
    }
  }

  public class URIish
  {
    private readonly Uri uri;
    private readonly string scheme;

    /// <summary>A remote's address: a URL, or scp-like user@host:path (ssh).</summary>
    public URIish(string text)
    {
      if (string.IsNullOrEmpty(text))
        throw new UriFormatException("Empty address.");
      if (Uri.TryCreate(text, UriKind.Absolute, out uri) && text.Contains("://"))
        scheme = uri.Scheme;
      else if (text.Contains("@") && text.Contains(":"))
        scheme = "ssh";
      else if (System.IO.Directory.Exists(text) || System.IO.Path.IsPathRooted(text))
        scheme = null;
      else
        throw new UriFormatException("Not an address: " + text);
    }

    public string GetScheme() { return scheme; }
  }

  public abstract class CredentialItem
  {
    private readonly string promptText;
    protected CredentialItem(string promptText) { this.promptText = promptText; }
    public string GetPromptText() { return promptText; }

    public class YesNoType : CredentialItem
    {
      private bool value;
      public YesNoType(string promptText) : base(promptText) { }
      public void SetValue(bool value) { this.value = value; }
      public bool GetValue() { return value; }
    }

    public class InformationalMessage : CredentialItem
    {
      public InformationalMessage(string promptText) : base(promptText) { }
    }

    public class Username : CredentialItem
    {
      public Username() : base("Username") { }
      public string Value { get; set; }
    }

    public class Password : CredentialItem
    {
      public Password() : base("Password") { }
      public string Value { get; set; }
    }
  }

  public abstract class CredentialsProvider
  {
    public abstract bool IsInteractive();
    public abstract bool Supports(params CredentialItem[] items);
    public abstract bool Get(URIish uri, params CredentialItem[] items);
  }

  public class UsernamePasswordCredentialsProvider : CredentialsProvider
  {
    private readonly string username;
    private readonly string password;

    public UsernamePasswordCredentialsProvider(string username, string password)
    {
      this.username = username;
      this.password = password;
    }

    public override bool IsInteractive() { return false; }

    public override bool Supports(params CredentialItem[] items)
    {
      return items.All(i => i is CredentialItem.Username || i is CredentialItem.Password);
    }

    public override bool Get(URIish uri, params CredentialItem[] items)
    {
      foreach (var item in items)
      {
        if (item is CredentialItem.Username name)
          name.Value = username;
        else if (item is CredentialItem.Password word)
          word.Value = password;
        else
          throw new NGit.Errors.UnsupportedCredentialItem(item.GetPromptText());
      }
      return true;
    }
  }

  public interface TransportConfigCallback
  {
    void Configure(Transport transport);
  }

  public abstract class Transport
  {
  }

  public class SshTransport : Transport
  {
    internal SshSessionFactory SessionFactory { get; private set; }
    public void SetSshSessionFactory(SshSessionFactory factory) { SessionFactory = factory; }
  }

  public class TransportHttp : Transport
  {
    public System.Security.Cryptography.X509Certificates.X509Certificate ClientCertificate { get; set; }
    internal int Timeout { get; private set; }
    public void SetTimeout(int seconds) { Timeout = seconds; }
  }

  public abstract class SshSessionFactory
  {
  }

  public class OpenSshConfig
  {
    public class Host
    {
    }
  }

  public abstract class JschConfigSessionFactory : SshSessionFactory
  {
    protected abstract void Configure(OpenSshConfig.Host hc, Session session);

    protected virtual JSch CreateDefaultJSch(FS fs) { return new JSch(); }
  }
}
