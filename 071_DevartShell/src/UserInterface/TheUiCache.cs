/*
 * Caches serialized service data in a per-user file, keyed by application code, so services can
 * restore state without rebuilding it. LoadDataFromCacheFile checks the header and finds this
 * application's section. It then checks the listed assembly sizes and the checksum, splits the
 * data into per-service streams in m_loadedData, and hands each stream to its service in boot
 * order. Services created later receive their stream through OnServiceCreated. If loading fails,
 * DamageControl rebuilds the file by initializing modules and asking each cacheable service to
 * save, and loading is retried once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows.Forms;
using Devart.Shell.CacheFile;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;

namespace Devart.Shell.UserInterface
{
	internal class TheUiCache
	{
		/// <summary>
		/// OnServiceCreated renames this when the shell service appears; Load and Delete use
		/// whatever name is current.
		/// </summary>
		private string m_fileName = "uicache.dat";

		private int m_applicationCode;

		/// <summary>
		/// Streams by service id waiting for their service. Each entry is removed once handed over.
		/// </summary>
		private Dictionary<Guid, Stream> m_loadedData = new Dictionary<Guid, Stream>();

		private string CacheFolder
		{
			get
			{
				return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ServiceManager.Shell.InitParameters.ConfigFolderName);
			}
		}

		public TheUiCache(int applicationCode)
		{
			m_applicationCode = applicationCode;
			// Every service creation triggers LoadServiceData, so services created after Load
			// still get their cached data.
			ServiceManager.ServiceCreated += OnServiceCreated;
		}

		///<summary>
		///Loads plugin UI cache, rebuilding the cache file if it cannot be loaded.
		///</summary>
		public void Load()
		{
			try
			{
				LoadDataFromCacheFile();
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
				try
				{
					// Only one rebuild and reload is attempted; a second failure is traced and
					// wrapped in CacheFileLoadException.
					DamageControl(ex);
					LoadDataFromCacheFile();
				}
				catch (Exception e2)
				{
					Tracer.WriteException(e2);
					throw new CacheFileLoadException(e2);
				}
			}
		}

		private void DamageControl(Exception ex)
		{
			// DontAskForDamageControlException means the file is missing or has no section for
			// this application. The file is kept and a new section is appended; any other error
			// first discards loaded data and deletes the file.
			if (!(ex is DontAskForDamageControlException))
			{
				DiscardLoadedData();
				Delete();
			}
			CreateCacheFile();
		}

		private void DiscardLoadedData()
		{
			DiscardLoadedServiceData();
			FreeLoadedData();
		}

		private void LoadServiceData(Guid id, object serviceInstance)
		{
			ICacheable cacheable = serviceInstance as ICacheable;
			// Only MemoryStream entries are used. The entry is disposed and removed even if
			// LoadFromCache throws, so a service receives its data at most once.
			if (cacheable != null && m_loadedData.ContainsKey(id))
			{
				MemoryStream memoryStream = m_loadedData[id] as MemoryStream;
				if (memoryStream != null)
				{
					try
					{
						cacheable.LoadFromCache(memoryStream);
					}
					finally
					{
						memoryStream.Dispose();
						m_loadedData.Remove(id);
					}
				}
			}
		}

		private void CreateCacheFile()
		{
			using (MemoryStream memoryStream = new MemoryStream())
			{
				IServiceContainer service = ServiceManager.GetService<IServiceContainer>();
				var mefServiceHolder = service.Services.FirstOrDefault((IServiceHolder s) => s.Instance is IMefService);
				WriteServiceDataToStream(mefServiceHolder.Instance as ICacheable, mefServiceHolder.Identifier, memoryStream);
				ModuleManager modules = (ModuleManager)ServiceManager.Modules;
				// Module initialization is placed between the first write and the container write,
				// and Setup and command initialization come after, so each service saves state
				// produced by the steps before it.
				modules.InitializeModules();

				IServiceHolder serviceHolder = service.Services.FirstOrDefault((IServiceHolder s) => s.Instance is IIocContainer);
				if (serviceHolder == null)
				{
					throw new InvalidOperationException(string.Format("The core {0} service is not registered.", typeof(CoreServiceProvider).Name));
				}
				WriteServiceDataToStream(serviceHolder.Instance as ICacheable, serviceHolder.Identifier, memoryStream);

				modules.Setup();
				if (ServiceManager.Shell.IdeType != IdeType.Ssms)
				{
					modules.InitializeCommands();
				}
				// Remaining cacheable services follow, excluding the two already written. Those
				// with an instance come first because false sorts before true; services without
				// one are created through GetService.
				foreach (IServiceHolder item in from s in from s in service.Services
												 where s != serviceHolder
												 where s != mefServiceHolder
												 where s.Cacheable
												 select s
											 orderby s.Instance == null
											 select s)
				{
					object instance = item.Instance ?? ServiceManager.GetService(item.Identifier);
					WriteServiceDataToStream(instance as ICacheable, item.Identifier, memoryStream);
				}
				// End marker; the loader treats its absence as an incomplete file.
				StreamHelper.WriteInt(memoryStream, 639968291);
				using (FileStream fileStream = OpenFileStream())
				{
					// The header is written only into an empty file. Otherwise the new section is
					// appended after the existing ones.
					if (fileStream.Position == 0L)
					{
						StreamHelper.WriteStructure(fileStream, new ServiceCacheFileHeader(1178814805, 262));
					}
					// Size and checksum cover the whole service stream, including the end marker.
					ApplicationCacheInfo applicationCacheInfo = new ApplicationCacheInfo(m_applicationCode, StreamHelper.ObtainStreamSize(memoryStream), GetStreamChecksum(memoryStream), GetAssemblyCachingInfo());
					StreamHelper.WriteStructure(fileStream, applicationCacheInfo);
					StreamHelper.WriteStream(fileStream, memoryStream);
				}
			}
		}

		private byte[] GetStreamChecksum(Stream stream)
		{
			// The stream position is restored afterwards, so callers can keep reading or writing
			// where they were.
			long position = stream.Position;
			byte[] result = null;
			stream.Seek(0L, SeekOrigin.Begin);
			using (SHA1 sHA = SHA1.Create())
			{
				result = sHA.ComputeHash(stream);
			}
			stream.Seek(position, SeekOrigin.Begin);
			return result;
		}

		private AssemblyCacheInfo[] GetAssemblyCachingInfo()
		{
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			IList<AssemblyCacheInfo> list = new List<AssemblyCacheInfo>();
			string value = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			Assembly[] array = assemblies;
			foreach (Assembly assembly in array)
			{
				// Only non-dynamic, file-backed assemblies whose full name contains the fixed
				// substring qualify. They must also sit in this assembly's folder and not be
				// satellite resource files.
				if (assembly.FullName.Contains("Devart") && !assembly.IsDynamic && !string.IsNullOrEmpty(assembly.Location))
				{
					FileInfo fileInfo = new FileInfo(assembly.Location);
					string directoryName = fileInfo.DirectoryName;
					if (!string.IsNullOrEmpty(assembly.Location) && !assembly.Location.EndsWith(".resources.dll", StringComparison.CurrentCultureIgnoreCase) && FileUtils.ArePathsEqual(value, directoryName))
					{
						AssemblyCacheInfo item = new AssemblyCacheInfo(fileInfo.Name, fileInfo.Length);
						list.Add(item);
					}
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// A record is the id and byte length, followed by the bytes. A null cacheable writes
		/// nothing at all.
		/// </summary>
		private void WriteServiceDataToStream(ICacheable cacheable, Guid id, Stream stream)
		{
			if (cacheable != null)
			{
				using (MemoryStream memoryStream = new MemoryStream())
				{
					cacheable.SaveToCache(memoryStream);
					StreamHelper.WriteStructure(stream, new ServiceCacheInfo(id, (int)memoryStream.Length));
					StreamHelper.WriteStream(stream, memoryStream);
				}
			}
		}

		private void FreeLoadedData()
		{
			foreach (Stream value in m_loadedData.Values)
			{
				if (value != null)
				{
					value.Close();
					value.Dispose();
				}
			}
			m_loadedData.Clear();
		}

		private FileStream OpenFileStream()
		{
			string text = Path.Combine(CacheFolder, m_fileName);
			if (!File.Exists(text))
			{
				File.Create(text).Close();
			}
			// The stream is positioned at the end, so writes append.
			FileStream fileStream = File.OpenWrite(text);
			fileStream.Seek(0L, SeekOrigin.End);
			return fileStream;
		}

		private void DiscardLoadedServiceData()
		{
			IServiceContainer service = ServiceManager.GetService<IServiceContainer>();
			foreach (IServiceHolder service2 in service.Services)
			{
				if (service2.Cacheable)
				{
					object obj = ServiceManager.TryGetService(service2.Identifier);
					if (obj != null)
					{
						object obj2 = obj;
						ICacheable cacheable = obj2 as ICacheable;
						if (cacheable != null)
						{
							cacheable.DiscardLoadedData();
						}
					}
				}
			}
		}

		private static TSerializable Deserialize<TSerializable>(Stream stream)
		{
			try
			{
				return StreamHelper.ReadStructure<TSerializable>(stream);
			}
			catch (Exception ex)
			{
				// Any read failure becomes a CacheFileLoadException that carries only the original
				// message.
				throw new CacheFileLoadException("Deserialization error. " + ex.Message);
			}
		}

		private ApplicationCacheInfo ReadApplicationCachingInfo(Stream stream, int applicationCode)
		{
			// Walks the sections, skipping DataSize bytes past each non-matching record. Running
			// off the end throws DontAskForDamageControlException, so the rebuild appends instead
			// of deleting.
			while (stream.Position < stream.Length)
			{
				ApplicationCacheInfo applicationCacheInfo = Deserialize<ApplicationCacheInfo>(stream);
				if (applicationCacheInfo.ApplicationCode == applicationCode)
				{
					return applicationCacheInfo;
				}
				stream.Seek(applicationCacheInfo.DataSize, SeekOrigin.Current);
			}
			throw new DontAskForDamageControlException();
		}

		private void LoadDataFromCacheFile()
		{
			string text = Path.Combine(CacheFolder, m_fileName);
			if (!File.Exists(text))
			{
				throw new DontAskForDamageControlException();
			}
			using (FileStream fileStream = File.OpenRead(text))
			{
				ServiceCacheFileHeader serviceCacheFileHeader = Deserialize<ServiceCacheFileHeader>(fileStream);
				if (serviceCacheFileHeader.Magic != 1178814805 || serviceCacheFileHeader.Version != 262)
				{
					throw new CacheFileLoadException("The UI cache file header is corrupted.");
				}
				ApplicationCacheInfo applicationCacheInfo = ReadApplicationCachingInfo(fileStream, m_applicationCode);
				string directoryName = Path.GetDirectoryName(GetType().Assembly.Location);
				foreach (AssemblyCacheInfo assemblyCacheInfo in applicationCacheInfo.AssembliesCacheInfo)
				{
					string text2 = Path.Combine(directoryName, assemblyCacheInfo.Name);
					if (!File.Exists(text2))
					{
						Tracer.WriteErrorLine("CacheFile loading. Assembly '" + text2 + "' does not exist.");
						throw new CacheFileLoadException("The '" + text2 + "' assembly could not be loaded.");
					}
					if (new FileInfo(text2).Length != assemblyCacheInfo.Size)
					{
						Tracer.WriteErrorLine("CacheFile loading. Not expected assembly '" + text2 + "' size.");
						throw new CacheFileLoadException("The '" + text2 + "' assembly is not of the exptected size.");
					}
				}
				MemoryStream memoryStream = StreamHelper.ReadStream(fileStream);
				if (!applicationCacheInfo.Checksum.SequenceEqual(GetStreamChecksum(memoryStream)))
				{
					throw new CacheFileLoadException("The UI cache file section checksum is incorrect.");
				}
				int num = Marshal.SizeOf(typeof(ServiceCacheInfo));
				// Reads records while more than one ServiceCacheInfo size (20 bytes) remains. The
				// 4-byte end marker alone stops the loop.
				while (memoryStream.Position + num < memoryStream.Length)
				{
					ServiceCacheInfo serviceCacheInfo = Deserialize<ServiceCacheInfo>(memoryStream);
					m_loadedData[serviceCacheInfo.ServiceId] = StreamHelper.ReadStream(memoryStream);
				}
				if (memoryStream.Position >= memoryStream.Length || StreamHelper.ReadInt(memoryStream) != 639968291)
				{
					throw new CacheFileLoadException("The UI cache file is incomplete.");
				}
				IServiceContainer service = ServiceManager.GetService<IServiceContainer>();
				// Data is delivered in boot order to the services that exist now.
				foreach (IServiceHolder service2 in service.GetBootSequenceOfServices())
				{
					LoadServiceData(service2.Identifier, ServiceManager.GetService(service2.Identifier));
				}
			}
		}

		public void Delete()
		{
			string path = Path.Combine(CacheFolder, m_fileName);
			try
			{
				File.Delete(path);
			}
			catch (DirectoryNotFoundException) { }
		}
		private void OnServiceCreated(Guid g, object o)
		{
			if (o is IShell)
			{
				// For 32-bit the name becomes uicache32.dat. For one IDE type "ui" is then
				// replaced, giving console_cache.dat or console_cache32.dat.
				if (ServiceManager.Shell.IsX86)
				{
					m_fileName = "uicache32.dat";
				}
				if (ServiceManager.Shell.IdeType == IdeType.Ssms)
				{
					m_fileName = m_fileName.Replace("ui", "console_");
				}
			}
			try
			{
				LoadServiceData(g, o);
			}
			catch (Exception o2)
			{
				// A failing load is passed to the shell's handler rather than thrown into the
				// ServiceCreated event.
				ServiceManager.HandleException(this, o2);
			}
		}
	}

	internal class DontAskForDamageControlException : Exception
	{
		public DontAskForDamageControlException()
		{
		}
	}
}
