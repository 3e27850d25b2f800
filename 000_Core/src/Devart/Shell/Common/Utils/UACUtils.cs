using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Microsoft.Win32;

namespace Devart.Shell.Common.Utils
{
  /// <summary>
  /// The User Account Control state of the system and of the running process, for the error
  /// report: whether UAC is on and how it prompts, whether the user is an administrator, and the
  /// process's elevation and integrity level. The process queries read the process token and
  /// throw where there is no Windows token (Win32Exception, PlatformNotSupportedException); the
  /// report writes the exception's message in place of the value.
  /// </summary>
  public static class UACUtils
  {
    private const string PoliciesKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System";
    private const int TokenQuery = 0x0008;
    private const int TokenElevationTypeClass = 18;
    private const int TokenElevationClass = 20;
    private const int TokenIntegrityLevelClass = 25;

    private const int SecurityMandatoryUntrustedRid = 0x0000;
    private const int SecurityMandatoryLowRid = 0x1000;
    private const int SecurityMandatoryMediumRid = 0x2000;
    private const int SecurityMandatoryHighRid = 0x3000;
    private const int SecurityMandatorySystemRid = 0x4000;

    /// <summary>Windows Vista or later: the systems that have UAC.</summary>
    public static bool IsVistaOrLater
    {
      get { return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6; }
    }

    public static bool IsOsSupportUAC()
    {
      return IsVistaOrLater;
    }

    /// <summary>"Enabled", "Disabled" or "Unknown" (EnableLUA of the system policies).</summary>
    public static string GetUACStatus()
    {
      int? enableLua = ReadPolicy("EnableLUA");
      if (!enableLua.HasValue)
        return "Unknown";
      return enableLua.Value != 0 ? "Enabled" : "Disabled";
    }

    /// <summary>How UAC prompts administrators (ConsentPromptBehaviorAdmin and PromptOnSecureDesktop).</summary>
    public static string GetUACLevel()
    {
      int? enableLua = ReadPolicy("EnableLUA");
      if (enableLua.HasValue && enableLua.Value == 0)
        return "Never notify (UAC disabled)";
      int? consent = ReadPolicy("ConsentPromptBehaviorAdmin");
      int? secureDesktop = ReadPolicy("PromptOnSecureDesktop");
      if (!consent.HasValue)
        return "Unknown";
      switch (consent.Value)
      {
        case 0:
          return "Never notify (elevate without prompting)";
        case 1:
          return "Prompt for credentials on the secure desktop";
        case 2:
          return "Always notify";
        case 3:
          return "Prompt for credentials";
        case 4:
          return "Prompt for consent";
        case 5:
          return secureDesktop.HasValue && secureDesktop.Value == 0
            ? "Notify only when programs try to make changes (do not dim the desktop)"
            : "Notify only when programs try to make changes";
        default:
          return "Unknown (" + consent.Value + ")";
      }
    }

    public static string GetElevationPolicy()
    {
      return GetUACLevel();
    }

    /// <summary>The user belongs to the Administrators group, even where UAC filters the group from the token.</summary>
    public static bool IsUserInAdminGroup()
    {
      using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
      {
        SecurityIdentifier administrators = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
        if (identity.Groups != null)
          foreach (IdentityReference group in identity.Groups)
            if (administrators.Equals(group))
              return true;
        return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
      }
    }

    /// <summary>The process runs with the administrator's rights.</summary>
    public static bool IsRunAsAdmin()
    {
      using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
        return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
    }

    /// <summary>The process token is elevated.</summary>
    public static bool IsProcessElevated()
    {
      RequireVista();
      return ReadTokenInt(TokenElevationClass) != 0;
    }

    /// <summary>"Default", "Full" or "Limited": the elevation type of the process token.</summary>
    public static string GetElevationTypeString()
    {
      RequireVista();
      switch (ReadTokenInt(TokenElevationTypeClass))
      {
        case 1:
          return "Default";
        case 2:
          return "Full";
        case 3:
          return "Limited";
        default:
          return "Unknown";
      }
    }

    public static string GetElevationType()
    {
      return GetElevationTypeString();
    }

    /// <summary>"Untrusted", "Low", "Medium", "High" or "System": the integrity level of the process.</summary>
    public static string GetProcessIntegrityLevelString()
    {
      RequireVista();
      int rid = GetProcessIntegrityLevel();
      if (rid >= SecurityMandatorySystemRid)
        return "System";
      if (rid >= SecurityMandatoryHighRid)
        return "High";
      if (rid >= SecurityMandatoryMediumRid)
        return "Medium";
      if (rid >= SecurityMandatoryLowRid)
        return "Low";
      return rid >= SecurityMandatoryUntrustedRid ? "Untrusted" : "Unknown";
    }

    public static string GetIntegrityLevel()
    {
      return GetProcessIntegrityLevelString();
    }

    /// <summary>The relative id of the process token's mandatory label (SECURITY_MANDATORY_*_RID).</summary>
    public static int GetProcessIntegrityLevel()
    {
      RequireVista();
      IntPtr token = OpenProcessToken();
      try
      {
        int size;
        GetTokenInformation(token, TokenIntegrityLevelClass, IntPtr.Zero, 0, out size);
        if (size <= 0)
          throw new Win32Exception(Marshal.GetLastWin32Error());
        IntPtr buffer = Marshal.AllocHGlobal(size);
        try
        {
          if (!GetTokenInformation(token, TokenIntegrityLevelClass, buffer, size, out size))
            throw new Win32Exception(Marshal.GetLastWin32Error());
          // TOKEN_MANDATORY_LABEL starts with SID_AND_ATTRIBUTES, whose first field is the SID.
          IntPtr sid = Marshal.ReadIntPtr(buffer);
          int count = Marshal.ReadByte(GetSidSubAuthorityCount(sid));
          return Marshal.ReadInt32(GetSidSubAuthority(sid, (uint)(count - 1)));
        }
        finally
        {
          Marshal.FreeHGlobal(buffer);
        }
      }
      finally
      {
        CloseHandle(token);
      }
    }

    private static int ReadTokenInt(int informationClass)
    {
      IntPtr token = OpenProcessToken();
      try
      {
        IntPtr buffer = Marshal.AllocHGlobal(sizeof(int));
        try
        {
          int size;
          if (!GetTokenInformation(token, informationClass, buffer, sizeof(int), out size))
            throw new Win32Exception(Marshal.GetLastWin32Error());
          return Marshal.ReadInt32(buffer);
        }
        finally
        {
          Marshal.FreeHGlobal(buffer);
        }
      }
      finally
      {
        CloseHandle(token);
      }
    }

    private static IntPtr OpenProcessToken()
    {
      IntPtr token;
      if (!OpenProcessToken(GetCurrentProcess(), TokenQuery, out token))
        throw new Win32Exception(Marshal.GetLastWin32Error());
      return token;
    }

    private static void RequireVista()
    {
      if (!IsVistaOrLater)
        throw new PlatformNotSupportedException("The process token's elevation is known on Windows Vista and later only.");
    }

    private static int? ReadPolicy(string name)
    {
      if (Environment.OSVersion.Platform != PlatformID.Win32NT)
        return null;
      using (RegistryKey key = Registry.LocalMachine.OpenSubKey(PoliciesKey, false))
      {
        object value = key == null ? null : key.GetValue(name);
        return value is int ? (int?)(int)value : null;
      }
    }

    [DllImport("kernel32.dll")]
    private static extern IntPtr GetCurrentProcess();

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool CloseHandle(IntPtr handle);

    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern bool OpenProcessToken(IntPtr processHandle, int desiredAccess, out IntPtr tokenHandle);

    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern bool GetTokenInformation(IntPtr tokenHandle, int tokenInformationClass, IntPtr tokenInformation,
      int tokenInformationLength, out int returnLength);

    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern IntPtr GetSidSubAuthority(IntPtr sid, uint subAuthorityIndex);

    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern IntPtr GetSidSubAuthorityCount(IntPtr sid);
  }
}
