/*
 * Decides whether the assembly that called into this library may use it by comparing that
 * assembly's public key token with two stored eight-byte tokens. When the check fails, it opens
 * the trial form on a separate thread and returns false. Otherwise it returns true.
 */
using System.Reflection;
using System.Threading;
using Devart.Shell;

namespace Devart.SytaTor
{
  static class CallingAssemblyChecks
  {
    internal static bool Check(Assembly callingAssembly, IProductInfo productInfo)
    {
      byte[] assemblyKeys = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
      byte[] publicKeys = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

      // The token is compared byte by byte with the first stored array, and only if that matches
      // is it compared with the second. So areKeysEqual stays true only when the token equals both
      // arrays.
      byte[] theCallingAssemblyKeys = callingAssembly.GetName().GetPublicKeyToken();
      bool areKeysEqual = false;
      bool legal = false;
      areKeysEqual = (theCallingAssemblyKeys.Length == publicKeys.Length);
      if (areKeysEqual)
      {
        for (int i = 0; i < theCallingAssemblyKeys.Length; i++)
        {
          if (theCallingAssemblyKeys[i] != publicKeys[i])
          {
            areKeysEqual = false;
            break;
          }
        }
      }
      // legal compares only the token's length with the second array, not its bytes.
      legal = (theCallingAssemblyKeys.Length == assemblyKeys.Length);
      if (areKeysEqual)
      {
        for (int i = 0; i < theCallingAssemblyKeys.Length; i++)
        {
          if (theCallingAssemblyKeys[i] != assemblyKeys[i])
          {
            areKeysEqual = false;
            break;
          }
        }
      }

      // False is returned only when the token length differs from the second array's length and
      // the byte comparisons did not both succeed.
      if (!legal && !areKeysEqual)
      {
        Thread t = new Thread(
          delegate()
          {
            Devart.Shell.Common.TrialForm.Show(productInfo, 0, 0);
          }
          );
        // A foreground thread keeps the process alive while the trial form is open, even after the
        // calling thread has returned.
        t.IsBackground = false;
        t.Start();
        return false;
      }
      return true;
    }
  }
}
