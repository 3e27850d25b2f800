namespace Devart.Security.SSL
{
  /// <summary>Who started an SSL stream's asynchronous write.</summary>
  internal enum AsyncWriteMode
  {
    UserCall,
    InternalUse
  }
}
