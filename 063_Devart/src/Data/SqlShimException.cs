/*
 * Abstract serializable DbException base whose constructors are internal. Only derived classes can
 * set IsFatal, and it reads false until they do.
 */
namespace Devart.Data
{
   using System;
   using System.Runtime.Serialization;
   using System.Data.Common;
   using System.Reflection;

   [Serializable]
   [Obfuscation]
   public abstract class SqlShimException : DbException
   {
      internal SqlShimException(string message, Exception innerException)
         : base(message, innerException) {
      }

      internal SqlShimException(SerializationInfo si, StreamingContext context) 
         : base(si, context) { }

      public bool IsFatal
      {
         get;
         protected set;
      }
   }
}
