/*
 * Two plain value structs for a service cache file: a header holding a magic number and a version,
 * and a record pairing a service GUID with the size of its data.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;

namespace Devart.Shell
{
  internal struct ServiceCacheFileHeader
  {
    public int Magic;
    public int Version;

    public ServiceCacheFileHeader(int magic, int version)
    {
      Magic = magic;
      Version = version;
    }
  }

  internal struct ServiceCacheInfo
  {
    public Guid ServiceId;
    public int DataSize;

    public ServiceCacheInfo(Guid serviceId, int dataSize)
    {
      ServiceId = serviceId;
      DataSize = dataSize;
    }
  }
}
