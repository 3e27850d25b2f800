/*
 * Serializable records that describe the UI cache file, plus the exception raised when that file
 * cannot be built or read. The file starts with a header holding a magic value and a version. Each
 * application then has a section record giving its data size, a checksum and the assemblies it
 * depends on. That data is a run of per-service records, each a service id and a byte count.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;

namespace Devart.Shell.CacheFile
{
	[Serializable]
	internal struct ApplicationCacheInfo
	{
		public int ApplicationCode;

		public int DataSize;

		/// <summary>
		/// SHA-1 hash of the section's service data; on load it is compared with a hash computed
		/// afresh from the bytes read.
		/// </summary>
		public byte[] Checksum;

		/// <summary>
		/// File names and byte lengths; if any file is missing or has a different length, the
		/// section is rejected on load.
		/// </summary>
		public AssemblyCacheInfo[] AssembliesCacheInfo;

		public ApplicationCacheInfo(int applicationCode, int size, byte[] checksum, AssemblyCacheInfo[] assembliesCacheInfo)
		{
			ApplicationCode = applicationCode;
			DataSize = size;
			Checksum = checksum;
			AssembliesCacheInfo = assembliesCacheInfo;
		}
	}

	[Serializable]
	internal struct AssemblyCacheInfo
	{
		public string Name;

		public long Size;

		public AssemblyCacheInfo(string name, long size)
		{
			Name = name;
			Size = size;
		}
	}

	[Serializable]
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

	[Serializable]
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

	public class CacheFileLoadException : Exception
	{
		public CacheFileLoadException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Uses a fixed message, so the cause is found only in InnerException.
		/// </summary>
		public CacheFileLoadException(Exception innerException)
			: base("Creating or loading a cache file failed. See the InnerException.", innerException)
		{
		}
	}
}
