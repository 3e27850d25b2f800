/*
 * Opens a MySQL connection through MySqlSocketConnector and exposes its stream. Connect builds the
 * connector from the connection options, optionally applies the login info, sets the timeout,
 * connects and keeps the resulting stream. Receive and Send work on that stream, and Disconnect
 * closes it.
 */
using System;
using System.IO;
using System.Threading;
using Devart.Data.MySql;
using Devart.Security;
using Devart.Common;

namespace Devart.Data.MySql
{
  internal class MySqlSocketStream : MySqlStreamBase
  {
    private ConnectionOptions options;
    private LoginInfo loginInfo;
    private MySqlSocketConnector connector;
    private Stream stream;
    private int timeout;
    private const int BufferSize = 131072;

    public MySqlSocketStream(ConnectionOptions Info)
    {
      this.options = Info;
    }

    public MySqlSocketStream(ConnectionOptions Info, LoginInfo SshInfo)
    {
      this.options = Info;
      this.loginInfo = SshInfo;
    }

    public override int GetTimeout()
    {
      return this.timeout;
    }

    public override void SetTimeout(int value)
    {
      this.timeout = value;
      // Before Connect the value is only stored. Afterwards it is also passed to the live
      // connector.
      if (this.connector == null)
        return;
      this.connector.f3(value);
    }

    protected override void Connect()
    {
      MySqlSocketConnector socketConnector = new MySqlSocketConnector(this.options);
      if (this.loginInfo != null)
      {
        socketConnector.d(this.loginInfo.a());
        socketConnector.e(this.loginInfo.b());
        socketConnector.e(this.loginInfo.c());
        socketConnector.f(this.loginInfo.d());
      }
      // Values above 1000 are divided by 1000, and smaller ones are passed unchanged: 15000
      // becomes 15, while 800 stays 800.
      socketConnector.g(this.timeout > 1000 ? this.timeout / 1000 : this.timeout);
      socketConnector.h();
      this.stream = socketConnector.i();
      this.connector = socketConnector;
    }

    protected override void Disconnect()
    {
      if (this.stream != null)
        this.stream.Close();
      this.stream = null;
      this.connector = null;
    }

    protected override int Receive(byte[] buffer, int offset, int count)
    {
      if (this.stream == null)
        throw new InvalidCastException("Stream not opened.");
      int num1 = 0;
      int num2 = 10;
      int millisecondsTimeout = 10;
      // Keeps reading until count bytes arrive or ten reads return nothing, sleeping 10 ms between
      // reads. A 100-byte request answered with 60 and then 40 bytes returns 100.
      while (count > 0 && num2 > 0)
      {
        int num3 = 0;
        try
        {
          num3 = this.stream.Read(buffer, offset, Math.Min(MySqlSocketStream.BufferSize, count));
        }
        catch
        {
          // Any read exception ends the call and returns the bytes gathered so far, 0 if none.
          return num1;
        }
        num1 += num3;
        offset += num3;
        count -= num3;
        if (num3 == 0)
          --num2;
        if (num2 > 0 && count > 0)
          Thread.Sleep(millisecondsTimeout);
      }
      return num1;
    }

    protected override void Send(byte[] buffer, int offset, int count)
    {
      if (this.stream == null)
        throw new InvalidCastException("Stream not opened.");
      this.stream.Write(buffer, offset, count);
    }
  }
}
