/*
 * Carries a byte stream over plain HTTP requests to a server-side script, marking each request
 * with a one-letter command in the query string. OpenTunnel sends a connect request on a pool
 * thread and probes with test requests until one returns the tunnel port and poll interval. After
 * that, Receive issues read requests, Send posts write requests, and a timer sends keep-alive
 * requests while the tunnel is idle. These paths share syncRoot, per-instance connection groups
 * and pollException, through which a failure on the timer thread reaches the next caller request.
 * OpenTunnel has to run first, because later requests and the timer use the tunnelPort and
 * pollInterval it fills.
 */
using System;
using System.Net;
using System.Threading;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace Devart.Common
{
  internal class HttpTunnelStream : HttpTunnelBase
  {
    private string url;
    private string user;
    private string password;
    private bool keepAlive = true;
    private bool blockingPolls = true;
    /// <summary>
    /// Shared by all instances and incremented atomically, so each instance gets a distinct
    /// instanceId that keeps its connection group names apart.
    /// </summary>
    private static int instanceCounter;
    private int instanceId;
    private int tunnelPort;
    private string connectUrl;
    private string testUrl;
    private string sessionId;
    /// <summary>
    /// Set by StubCallback once the connect request returns; OpenTunnel waits on it between probes.
    /// </summary>
    private ManualResetEvent connectEvent;

    private const int DefaultTimeout = 30000;
    private bool useBase64Body;
    private const int CloseTimeout = 7000;
    /// <summary>
    /// Milliseconds between keep-alive polls, derived in ReadConnectResponse from the server's
    /// figure in seconds.
    /// </summary>
    private int pollInterval;
    private Timer pollTimer;
    private object syncRoot;
    /// <summary>
    /// Error raised on the timer thread, held until ThrowPollException rethrows it on the next
    /// caller request.
    /// </summary>
    private Exception pollException;
    private bool useProxy;
    /// <summary>
    /// Response stream that still holds unread bytes, with pendingByte already taken from it as
    /// lookahead; null once the last read drained its response.
    /// </summary>
    private Stream pendingStream;
    private int pendingByte;
    /// <summary>
    /// Request behind pendingStream, aborted once that stream is drained.
    /// </summary>
    private HttpWebRequest pendingRequest;

    public HttpTunnelStream(HttpTunnelOptions parameters, string initiatorTarget, int target_port)
      : this(parameters.a(), parameters.b(), parameters.c(), initiatorTarget, target_port,
        parameters.d(), parameters.e())
    {
    }

    public HttpTunnelStream(string http_url, string http_user, string http_password, string initiatorTarget, int target_port,
      bool http_keep_alive, bool http_base64_body)
    {
      this.instanceId = Interlocked.Increment(ref instanceCounter);
      this.url = http_url;
      this.user = http_user;
      this.password = http_password;
      this.keepAlive = http_keep_alive;
      this.useBase64Body = http_base64_body;
      byte[] randomBytes = new byte[8];
      RandomNumberGenerator random = RandomNumberGenerator.Create();
      random.GetBytes(randomBytes);
      // Each half is a random uint reduced below one million, so 1234567890 becomes 567890 and the
      // id looks like "567890_42".
      this.sessionId = BitConverter.ToUInt32(randomBytes, 0) % 1000000 + "_" + BitConverter.ToUInt32(randomBytes, 4) % 1000000;
      this.connectUrl = string.Format(http_url + "?a=c&s={0}&p={1}&id={2}", initiatorTarget, target_port, this.sessionId);
      this.testUrl = string.Format(http_url + "?a=t&s={0}&p={1}&id={2}", initiatorTarget, target_port, this.sessionId);
      this.syncRoot = new object();
      // This is a process-wide ServicePointManager setting: every HttpWebRequest in the process,
      // including the POSTs in Send, sends its body without waiting for a 100-continue reply.
      ServicePointManager.Expect100Continue = false;
    }

    protected override void OpenTunnel(bool use_http_proxy)
    {
      this.useProxy = use_http_proxy;
      HttpWebRequest webReq = null;
      int num = 0;
      this.connectEvent = new ManualResetEvent(false);
      // Reset to 100 ms at the start of every round.
      int num1 = 100;
      bool flag;
      bool answer;
      do
      {
        this.connectEvent.Reset();
        num1 = 100;
        // The connect request runs on a pool thread, so it can stay open while this thread keeps
        // probing with test requests.
        ThreadPool.QueueUserWorkItem(new WaitCallback(this.StubCallback));
        flag = false;
        answer = false;
        // The wait doubles on each pass; with the default 30000 ms it runs 100, 200, 400 and so on
        // up to 25600 ms, nine passes. After each wait a test request is tried, and the loop ends
        // when the connect request has finished, a test answer was parsed, or the wait reaches the
        // timeout.
        for (int timeout = this.GetEffectiveTimeout(); !flag && (!answer && num1 < timeout); num1 *= 2)
        {
          flag = this.connectEvent.WaitOne(num1, false);
          try
          {
            Stream stream = this.CreateRequestStreamResponse(this.testUrl, 't', false, out webReq);
            this.ReadConnectResponse(stream);
            answer = true;
          }
          catch
          {
            answer = false;
          }
          finally
          {
            // The test request is aborted whether or not it succeeded, so no response stays open
            // between probes.
            if (webReq != null)
              HttpTunnelStream.AbortRequest(webReq);
          }
        }
        // At most three rounds. A round that ended because the connect request finished without a
        // parsed test answer also counts, and the next round queues a new connect request.
        ++num;
      }
      while (!answer && num < 3);

      // Polling starts only after success, using the interval just parsed from the test answer.
      if (answer)
        this.StartPollTimer();
      else
        throw new InvalidOperationException("Can't establish HTTP connection.");
    }

    /// <summary>
    /// Issues the connect request and signals connectEvent when it returns. Every error is
    /// swallowed, so a failure shows up in OpenTunnel only as its waits running out.
    /// </summary>
    private void StubCallback(object state)
    {
      try
      {
        string requestUriString;
        if (this.blockingPolls)
          requestUriString = this.connectUrl;
        else
          requestUriString = this.connectUrl + "&nonblock";
        HttpWebRequest req = this.CreateRequest(requestUriString, 'c', "GET");
        req.Timeout = this.GetEffectiveTimeout();
        req.GetResponse();
        // Closes the whole connection group of the connect tag, so no kept-alive connection from
        // this request is reused.
        HttpTunnelStream.AbortRequest(req, true);
        this.connectEvent.Set();
      }
      catch
      {
      }
    }

    /// <summary>
    /// A timeout of 0 means none was set, and 30000 ms is used instead.
    /// </summary>
    private int GetEffectiveTimeout()
    {
      if (this.GetTimeout() == 0)
        return HttpTunnelStream.DefaultTimeout;
      return this.GetTimeout();
    }

    /// <summary>
    /// Sends the close command with a 7000 ms cap and ignores its failure, then stops the timer.
    /// Every exception is swallowed, so closing never throws.
    /// </summary>
    protected override void CloseTunnel()
    {
      try
      {
        HttpWebRequest req = null;
        try
        {
          req = this.CreateRequest(this.url, 'x', "GET");
          req.Timeout = HttpTunnelStream.CloseTimeout;
          req.GetResponse();
        }
        catch
        {
        }
        finally
        {
          if (req != null)
            HttpTunnelStream.AbortRequest(req);
        }
        if (this.pollTimer == null)
          return;
        this.pollTimer.Dispose();
        this.pollTimer = null;
      }
      catch
      {
      }
    }

    protected override int Receive(byte[] buffer, int offset, int count)
    {
      int num1 = 0;
      int num2 = 0;
      Stream stream;
      // A previous call left data, so the lookahead byte goes first and reading continues on the
      // same response with no new request.
      if (this.pendingStream != null)
      {
        // A zero count returns 0 and keeps the pending data for the next call.
        if (count == 0)
          return 0;
        buffer[offset] = (byte) this.pendingByte;
        ++num2;
        stream = this.pendingStream;
      }
      else
      {
        // A fresh read request also restarts the timer, which pushes back the next keep-alive.
        stream = this.CreateRequestStreamResponse(this.url, 'r', out this.pendingRequest);
        this.StartPollTimer();
      }
      // Bytes are read one at a time, so the loop stops exactly at count or at the end of the
      // response.
      while (num2 < count && (num1 = stream.ReadByte()) != -1)
      {
        buffer[offset + num2] = (byte) num1;
        ++num2;
      }
      // Example with count 4 and a 6-byte response: the first call copies 4 bytes and keeps byte 5
      // as lookahead. The second call copies byte 5, reads byte 6, hits -1, clears pendingStream
      // and returns 2.
      if (num1 == -1)
      {
        this.pendingStream = null;
      }
      else
      {
        // Reads one extra byte to learn whether the response has more. If it hits -1 the response
        // is finished and the request can be released now.
        this.pendingByte = stream.ReadByte();
        if (this.pendingByte != -1)
          this.pendingStream = stream;
        else
          this.pendingStream = null;
      }
      // The request is aborted only when no data is left pending, so a partly read response stays
      // open for the next Receive.
      if (this.pendingStream == null && this.pendingRequest != null)
        HttpTunnelStream.AbortRequest(this.pendingRequest);
      return num2;
    }

    protected override void Send(byte[] buffer, int offset, int count)
    {
      object critical = this.syncRoot;
      Monitor.Enter(critical);
      try
      {
        // Checked under the lock, so a poll failure stops the write before anything is sent.
        this.ThrowPollException();
        HttpWebRequest httpWebRequest = this.CreateRequest(this.url, 'w', "POST");
        if (this.GetUseBase64Body())
        {
          // The payload becomes a form field. Three bytes give 4 Base64 characters, making
          // "base64body=" plus 4, 15 bytes when nothing needs escaping; '+', '/' and '=' each grow
          // to three characters.
          byte[] bytes = Encoding.ASCII.GetBytes("base64body=" + Uri.EscapeDataString(Convert.ToBase64String(buffer, offset, count, Base64FormattingOptions.None)));
          offset = 0;
          count = bytes.Length;
          buffer = bytes;
          httpWebRequest.ContentType = "application/x-www-form-urlencoded";
        }
        // ContentLength is set after any Base64 rewrite, so it matches the body actually written.
        httpWebRequest.ContentLength = count;
        Stream requestStream = httpWebRequest.GetRequestStream();
        requestStream.Write(buffer, offset, count);
        requestStream.Close();
        try
        {
          Stream responseStream = httpWebRequest.GetResponse().GetResponseStream();
          this.ReadTunnelingResponse(responseStream, true);
        }
        finally
        {
          HttpTunnelStream.AbortRequest(httpWebRequest);
        }
        // A successful write counts as traffic, so the keep-alive countdown restarts.
        this.StartPollTimer();
      }
      finally
      {
        Monitor.Exit(critical);
      }
    }

    /// <summary>
    /// The stored error is cleared before it is thrown, so each poll failure is reported exactly
    /// once.
    /// </summary>
    private void ThrowPollException()
    {
      if (this.pollException != null)
      {
        Exception exception = this.pollException;
        this.pollException = null;
        throw exception;
      }
    }

    private Stream CreateRequestStreamResponse(string request_url, char tag, out HttpWebRequest webReq)
    {
      return this.CreateRequestStreamResponse(request_url, tag, true, out webReq);
    }

    /// <summary>
    /// The lock is held only while the request is issued, and the script reply flag is read outside
    /// it. streamResponse is passed on as ReadTunnelingResponse's inLock flag. The caller owns
    /// webReq and must abort it.
    /// </summary>
    private Stream CreateRequestStreamResponse(string request_url, char tag, bool streamResponse, out HttpWebRequest webReq)
    {
      Stream stream = null;
      object critical = this.syncRoot;
      Monitor.Enter(critical);
      try
      {
        this.ThrowPollException();
        webReq = this.CreateRequest(request_url, tag, "GET");
        stream = webReq.GetResponse().GetResponseStream();
      }
      finally
      {
        Monitor.Exit(critical);
      }
      this.ReadTunnelingResponse(stream, streamResponse);
      return stream;
    }

    /// <summary>
    /// Connect and test URLs already carry a query, so for them only "&amp;port=" is appended.
    /// Other tags produce "&lt;script&gt;?a=r&amp;port=5000". Before the connect answer is parsed,
    /// tunnelPort is still 0.
    /// </summary>
    private HttpWebRequest CreateRequest(string request_url, char tag, string method)
    {
      string str;
      if (tag == 't' || tag == 'c')
        str = string.Empty;
      else
        str = "?a=" + tag;
      HttpWebRequest webRequest = (HttpWebRequest) WebRequest.Create(request_url + str + "&port=" + this.tunnelPort);
      // Each command tag and instance gets its own connection group, such as
      // "HttpVio_Transfer_r_3", so reads, writes and polls never queue on one another's kept-alive
      // connections.
      webRequest.ConnectionGroupName = this.ConnGroupName(tag);
      webRequest.KeepAlive = this.GetKeepAlive();
      webRequest.UserAgent = "DevartHttpTunnel";
      webRequest.Accept = "*/*";
      webRequest.Method = method;
      // A timeout of 0 leaves the HttpWebRequest default in place.
      if (this.GetTimeout() != 0)
        webRequest.Timeout = this.GetTimeout();
      if (!string.IsNullOrEmpty(this.user))
        webRequest.Credentials = new NetworkCredential(this.user, this.password);
      // The proxy is used only when OpenTunnel was asked for it, and then caching is switched off
      // for the request.
      if (this.useProxy)
      {
        webRequest.Proxy = this.CreateProxy();
        webRequest.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
      }
      return webRequest;
    }

    private string ConnGroupName(char prefix)
    {
      return "HttpVio_Transfer_" + prefix + "_" + this.instanceId;
    }

    private WebProxy CreateProxy()
    {
      return new WebProxy(this.h().a(),
        this.h().b())
      {
        Credentials = new NetworkCredential(this.h().c(),
          this.h().d())
      };
    }

    /// <summary>
    /// The first line must parse as the tunnel port, or an HttpScriptException is thrown. The
    /// second line gives the poll interval in seconds; if it does not parse, the value stays 0.
    /// </summary>
    private void ReadConnectResponse(Stream stream)
    {
      StreamReader streamReader = new StreamReader(stream);
      try
      {
        string s = streamReader.ReadLine();
        bool flag = int.TryParse(s, out this.tunnelPort);
        s = streamReader.ReadLine();
        if (flag)
        {
          int.TryParse(s, out this.pollInterval);
          int num = 0;
          // num is the client timeout in whole seconds, falling back to 7 when no timeout is set
          // or it is under 1000 ms.
          if (this.GetTimeout() > 0)
            num = this.GetTimeout() / 1000;
          if (num == 0)
            num = 7;
          // The interval is halved when it is within twice num, and otherwise shortened by num.
          // For a server value of 60 with no timeout, 60 > 14 gives 53, which becomes 53000 ms.
          // For a server value of 10, 10 <= 14 gives 5, which becomes 5000 ms.
          this.pollInterval = this.pollInterval <= 2 * num ? this.pollInterval / 2 : this.pollInterval - num;
          this.pollInterval *= 1000;
        }
        else
          throw new HttpScriptException("HTTP Script invalid connect response.");
      }
      finally
      {
        streamReader.Close();
      }
    }

    /// <summary>
    /// Reads the three-byte reply flag. "OK:", in any case, returns with the stream positioned at
    /// the payload for the caller. Any other flag throws an HttpScriptException built from the rest
    /// of the body.
    /// </summary>
    private void ReadTunnelingResponse(Stream stream, bool inLock)
    {
      if (stream == null)
        throw new ArgumentNullException(nameof (stream));
      try
      {
        int index = 0;
        StringBuilder stringBuilder = new StringBuilder(HttpScriptReply.SuccessFlagLength);
        while (index < HttpScriptReply.SuccessFlagLength)
        {
          int num = stream.ReadByte();
          if (num == -1)
            throw new HttpScriptException("Invalid script response. Failed to read success flag.");
          stringBuilder.Append((char) num);
          ++index;
        }
        string str1 = stringBuilder.ToString();
        if (string.Compare(str1, "OK:", StringComparison.InvariantCultureIgnoreCase) == 0)
          return;
        string str2;
        // After "ER:" the message is just the remaining body. An unknown flag is prefixed as "HTTP
        // Script unknown error: " plus the flag, and then the body is appended.
        if (string.Compare(str1, "ER:", StringComparison.InvariantCultureIgnoreCase) == 0)
          str2 = string.Empty;
        else
          str2 = "HTTP Script unknown error: " + str1;
        stringBuilder.Length = 0;
        stringBuilder.Append(str2);
        int num1;
        while ((num1 = stream.ReadByte()) > -1)
          stringBuilder.Append((char) num1);
        // An "ER:" reply with an empty body falls through to a generic message.
        if (stringBuilder.Length > 0)
          throw new HttpScriptException(stringBuilder.ToString());
        throw new HttpScriptException("HTTP Script reported error.");
      }
      catch
      {
        // Before rethrowing, this calls this.m() when inLock is set. Errors from that call are
        // dropped, so the original error is the one that propagates.
        try
        {
          if (inLock)
            this.m();
        }
        catch
        {
        }
        throw;
      }
    }

    /// <summary>
    /// Change moves the due time back by a full interval on each call, so keep-alives fire only
    /// after pollInterval ms without a read, write or poll.
    /// </summary>
    private void StartPollTimer()
    {
      lock (this.syncRoot)
      {
        if (this.pollTimer != null)
        {
          this.pollTimer.Change(this.pollInterval, this.pollInterval);
        }
        else
        {
          this.pollTimer = new Timer(new TimerCallback(this.PollCallback), null, this.pollInterval, this.pollInterval);
        }
      }
    }

    /// <summary>
    /// The timer is disposed before the request, so a slow poll cannot overlap the next tick. On
    /// error the exception is stored and the timer stays null, so polling stops until a later Send
    /// or Receive succeeds and restarts it.
    /// </summary>
    private void PollCallback(object state)
    {
      object critical = this.syncRoot;
      Monitor.Enter(critical);
      try
      {
        if (this.pollTimer != null)
        {
          this.pollTimer.Dispose();
          this.pollTimer = null;
        }
        HttpWebRequest req = this.CreateRequest(this.url, 'l', "GET");
        try
        {
          Stream stream = req.GetResponse().GetResponseStream();
          this.ReadTunnelingResponse(stream, true);
        }
        finally
        {
          HttpTunnelStream.AbortRequest(req);
        }
        this.StartPollTimer();
      }
      catch (Exception ex)
      {
        this.pollException = ex;
      }
      finally
      {
        Monitor.Exit(critical);
      }
    }

    private static void AbortRequest(HttpWebRequest webRequest)
    {
      HttpTunnelStream.AbortRequest(webRequest, false);
    }

    private static void AbortRequest(HttpWebRequest webRequest, bool closeConnGroup)
    {
      // With closeConnGroup set, the request's connection group is also closed on its
      // ServicePoint, dropping its pooled connections.
      webRequest.Abort();
      if (!closeConnGroup)
        return;
      webRequest.ServicePoint.CloseConnectionGroup(webRequest.ConnectionGroupName);
    }

    static HttpTunnelStream()
    {
    }

    public bool GetKeepAlive()
    {
      return this.keepAlive;
    }

    public void SetKeepAlive(bool value)
    {
      this.keepAlive = value;
    }

    public bool GetBlockingPolls()
    {
      return this.blockingPolls;
    }

    public void SetBlockingPolls(bool value)
    {
      this.blockingPolls = value;
    }

    public bool GetUseBase64Body()
    {
      return this.useBase64Body;
    }

    public void SetUseBase64Body(bool value)
    {
      this.useBase64Body = value;
    }
    
    private static class HttpScriptReply
    {
      public const string SuccessFlag = "OK:";
      public const string ErrorFlag = "ER:";
      /// <summary>
      /// Three bytes, the length of the flag that ReadTunnelingResponse reads before the payload.
      /// </summary>
      public static readonly int SuccessFlagLength = "OK:".Length;
    }

    /// <summary>
    /// These are the tags CreateRequest puts after "a=" and in group names; the methods above pass
    /// the same characters as literals.
    /// </summary>
    private static class HttpScriptCommand
    {
      public const char CloseCommand = 'x';
      public const char ReadCommand = 'r';
      public const char WriteCommand = 'w';
      public const char KeepAliveCommand = 'l';
      public const char ConnectCommand = 'c';
      public const char TransferCommand = 't';
    }
  }
}
