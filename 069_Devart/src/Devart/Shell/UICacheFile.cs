/*
 * Stores the cached state of ICacheable services in a per-user cache file and feeds it back at
 * start-up. Load checks the header, the record for this applicationCode, the size of each recorded
 * assembly and a SHA-1 checksum. It then splits the data into per-service streams and passes each
 * stream to its service, either at once for the boot sequence or later when ServiceCreated reports
 * the service. If the first read fails, the file is deleted, rebuilt by Save and read again. A
 * failure during that retry throws CacheFileLoadException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Collections;
using Devart.Shell.Common;

namespace Devart.Shell {
	internal class UICacheFile {
		/// <summary>
		/// Load compares magic and version with the file header, so changing CacheFileVersion makes
		/// every existing file fail the check and be rebuilt.
		/// </summary>
		private const int CacheFileMagic = 1178814805;
		private const int CacheFileVersion = 0x106;
		private const int DataEndMarker = 639968291;

		private int applicationCode;
		/// <summary>
		/// The name changes when the shell service is created: x86 gives uicache32.dat, and
		/// command-line mode replaces "ui", giving console_cache.dat or console_cache32.dat.
		/// </summary>
		private string cacheFileName = "uicache.dat";
		/// <summary>
		/// Per-service payloads read from the file, keyed by service id. Each one is consumed and
		/// disposed once its service has loaded it.
		/// </summary>
		private Dictionary<Guid, Stream> streams = new Dictionary<Guid, Stream>();

		public UICacheFile(int applicationCode) {
			this.applicationCode = applicationCode;

			ServiceManager.ServiceCreated += new ServiceCreatedEventHandler(ServiceManager_ServiceCreated);
		}

		private string CacheFileDirectory {
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ServiceManager.Shell.InitParameters.ConfigFolderName); }
		}

		public void Load() {
			bool loadingSuccessful = false;
			try {
				loadingSuccessful = LoadCacheFile();
			}
			catch (Exception ex) {
                Tracer.WriteException(ex);
				ClearLoadedData();
			}
			finally {
				// The file is deleted whenever the first read fails, whether by exception or by
				// returning false. An exception also discards any partly loaded service data.
				if (!loadingSuccessful) { // Delete cache file for subseqent start-ups
					Delete();
				}
			}
            if (!loadingSuccessful) {
                try //Try recreate cache file and reload
                {
                    // After the rebuild, only an exception raises CacheFileLoadException; a false
                    // result from LoadCacheFile does not.
                    Save();
                    LoadCacheFile();
                }
                catch (Exception ex)
                {
                    Tracer.WriteException(ex);
                    ClearLoadedData();
                    throw new CacheFileLoadException(ErrorsRes.AppStartupFailed, ex);
                }
            }
		}

		public void Delete() {
			string cacheFileName = Path.Combine(CacheFileDirectory, this.cacheFileName);
			if (File.Exists(cacheFileName))
				File.Delete(cacheFileName);
		}

		/// <summary>
		/// Asks each cacheable service that TryGetService returns to drop its loaded data, then
		/// closes any payloads still buffered.
		/// </summary>
		public void ClearLoadedData() {
			DiscardLoadedData();
			ClearBufferedStreams();
		}

		/// <summary>
		/// A payload is passed to its service once. The stream is disposed and removed even when
		/// LoadFromCache throws. Services that are not ICacheable, or that have no payload, are
		/// left alone.
		/// </summary>
		private void InitializeService(Guid id, object instance) {
			var cachedService = instance as ICacheable;
			if (cachedService != null && streams.ContainsKey(id)) {
				var stream = streams[id] as MemoryStream;
				if (stream != null) {
					try {
						cachedService.LoadFromCache(stream);
					}
					finally {
						stream.Dispose();
						streams.Remove(id);
					}
				}
			}
		}

		/// <summary>
		/// Services are written in the order they are initialized: the MEF service first, then the
		/// IoC container after modules are initialized, then every other created service after
		/// module setup (and, outside command-line mode, command setup). Last come cacheable
		/// services that did not exist yet, which are created here.
		/// </summary>
		private void Save() {
			using (var tempStream = new MemoryStream()) {
				var serviceContainer = ServiceManager.GetService<IServiceContainer>();
				var mefServiceHolder = serviceContainer.Services.FirstOrDefault(s => (s.Instance is IMefService));
 				SerializeCacheableServiceHolder(mefServiceHolder.Instance as ICacheable, mefServiceHolder.Identifier, tempStream);

				var modules = (ModuleManager)ServiceManager.Modules;
				modules.InitializeModules();
                
				var iocContainerServiceHolder = serviceContainer.Services.FirstOrDefault(s => (s.Instance is IIocContainer));
				if (iocContainerServiceHolder == null)
				{
					throw new InvalidOperationException(string.Format("The core {0} service is not registered.", typeof(IocContainerService).Name));
				}
				SerializeCacheableServiceHolder(iocContainerServiceHolder.Instance as ICacheable, iocContainerServiceHolder.Identifier, tempStream);
	
				modules.Setup();
				if (ServiceManager.Shell.IdeType != IdeType.CommandLine) {
					modules.InitializeCommands();
				}

				foreach (var serviceHolder in serviceContainer.Services) {
					if (serviceHolder.Instance != null) {
						if (serviceHolder != iocContainerServiceHolder && serviceHolder != mefServiceHolder) {
							SerializeCacheableServiceHolder(serviceHolder.Instance as ICacheable, serviceHolder.Identifier, tempStream);
						}
					}
				}

				foreach (var serviceHolder in serviceContainer.Services) {
					if (serviceHolder.Cacheable && serviceHolder.Instance == null) {
						var serviceId = serviceHolder.Identifier;
						var cacheableService = ServiceManager.GetService(serviceHolder.Identifier) as ICacheable;
						SerializeCacheableServiceHolder(cacheableService, serviceId, tempStream);
					}
				}

				// LoadCacheFile rejects the data unless it ends with this marker.
				StreamHelper.WriteInt(tempStream, DataEndMarker);

				// The stream appends, so the header is written only to a new, empty file. Each
				// Save adds an ApplicationCacheInfo record and its data block after any records
				// already present.
				using (var cacheFileStream = this.CreateCacheFileStream()) {
					if (cacheFileStream.Position == 0) {
						StreamHelper.WriteStructure(cacheFileStream, new ServiceCacheFileHeader(CacheFileMagic, CacheFileVersion));
					}
					// The record stores the data size, the SHA-1 of the whole buffer, and the file
					// name and byte length of each IIocModuleRegistration assembly. LoadCacheFile
					// verifies all of them.
					var cacheInfo = new ApplicationCacheInfo(applicationCode, StreamHelper.ObtainStreamSize(tempStream), ComputeChecksum(tempStream), GetAssembliesCacheInfo().ToArray());
					StreamHelper.WriteStructure(cacheFileStream, cacheInfo);
					StreamHelper.WriteStream(cacheFileStream, tempStream);
				}
			}
		}

		/// <summary>
		/// Hashes the stream from its start regardless of its current position, then restores that
		/// position so the caller can keep using the stream.
		/// </summary>
		private byte [] ComputeChecksum(Stream stream) {
			long position = stream.Position;
			byte[] hash = null;
			stream.Seek(0, SeekOrigin.Begin);
			using (var cryptoProvider = SHA1.Create()) {
				hash = cryptoProvider.ComputeHash(stream);
			}
			stream.Seek(position, SeekOrigin.Begin);
			return hash;
		}

		private IList<AssemblyCacheInfo> GetAssembliesCacheInfo() {
			IList<AssemblyCacheInfo> info = new List<AssemblyCacheInfo>();
			var registrations = ((MefService)ServiceManager.GetService<IMefService>()).GetExports<IIocModuleRegistration>();
			if (registrations == null) {
				return info;
			}
			foreach (var registration in registrations) {
				// Only the file name and byte length are stored. Load looks the name up in this
				// assembly's folder.
				var fileInfo = new FileInfo(Type.GetType(registration.Type).Assembly.Location);
				info.Add(new AssemblyCacheInfo(fileInfo.Name, fileInfo.Length));
			}
			return info;
		}

		/// <summary>
		/// Each service entry is a ServiceCacheInfo holding the id and payload length, followed by
		/// the bytes SaveToCache produced. A service that is not ICacheable writes nothing.
		/// </summary>
		private void SerializeCacheableServiceHolder(ICacheable cacheable, Guid serviceId, Stream stream) {
			if (cacheable == null) {
				// there is no need to write such stream
				return;
			}
			using (var tempStream = new MemoryStream()) {
				cacheable.SaveToCache(tempStream);
				StreamHelper.WriteStructure(stream, new ServiceCacheInfo(serviceId, (int)tempStream.Length));
				StreamHelper.WriteStream(stream, tempStream);
			}
		}

		private void ClearBufferedStreams() {
			foreach (Stream stream in streams.Values) {
				if (stream != null) {
					stream.Close();
					stream.Dispose();
				}
			}
			streams.Clear();
		}

		private FileStream CreateCacheFileStream() {
			string cacheFileName = Path.Combine(CacheFileDirectory, this.cacheFileName);
			if (!File.Exists(cacheFileName))
				// need this to create data stream
				File.Create(cacheFileName).Close();

			FileStream cacheFileStream = File.OpenWrite(cacheFileName);
			// Seeking to the end makes writes append. Save tests Position 0 to tell whether the
			// file is new and needs a header.
			cacheFileStream.Seek(0, SeekOrigin.End);

			return cacheFileStream;
		}

		private void DiscardLoadedData()
        {
            IEnumerable<IServiceHolder> serviceHolders = ServiceManager.GetService<IServiceContainer>().Services;

            foreach (IServiceHolder serviceHolder in serviceHolders)
            {
				if (serviceHolder.Cacheable)
                {
                    ICacheable cacheableService = ServiceManager.TryGetService(serviceHolder.Identifier) as ICacheable;
                    if (cacheableService != null)
					{
						cacheableService.DiscardLoadedData();
					}
                }
            }
		}

		/// <summary>
		/// Walks ApplicationCacheInfo records, using DataSize to skip the data block of any record
		/// for a different application code. Any other structure, or the end of the stream, returns
		/// null.
		/// </summary>
		private ApplicationCacheInfo? GetCacheInfo(Stream stream, int applicationCode) {
			while (stream.Position < stream.Length) {
				object obj = StreamHelper.ReadStructure(stream);
				if (obj is ApplicationCacheInfo) {
					ApplicationCacheInfo applicationCacheInfo = (ApplicationCacheInfo)obj;
					if (applicationCacheInfo.ApplicationCode == applicationCode)
                        return applicationCacheInfo;
                    stream.Seek(applicationCacheInfo.DataSize, SeekOrigin.Current);
				}
				else
					return null;
			}
			return null;
		}

		private bool LoadCacheFile() {
			string cacheFileName = Path.Combine(CacheFileDirectory, this.cacheFileName);
			if (!File.Exists(cacheFileName)) 
				return false;
			using (var stream = File.OpenRead(cacheFileName)) {
				// check header (magic and version)
				object o = StreamHelper.ReadStructure(stream);
				// If the first structure is not a header, no header check is made and reading
				// continues from that point.
				if (o is ServiceCacheFileHeader) {
					var h = (ServiceCacheFileHeader)o;
					if (h.Magic != CacheFileMagic || h.Version != CacheFileVersion)
						return false;
				}

				var availableCache = GetCacheInfo(stream, applicationCode);
				if (availableCache == null) {
					return false;
				}

				string modulesFolder = Path.GetDirectoryName(GetType().Assembly.Location);
				foreach (var cacheInfo in availableCache.Value.AssembliesCacheInfo) {
					string module = Path.Combine(modulesFolder, cacheInfo.Name);
					if (!File.Exists(module)) {
						Tracer.WriteErrorLine("CacheFile loading. Assembly '" + module + "' does not exist.");
						return false;
					}
					// A recorded assembly that is missing, or whose byte length differs from the
					// one stored at Save, invalidates the cache.
					if (new FileInfo(module).Length != cacheInfo.Size) {
						Tracer.WriteErrorLine("CacheFile loading. Not expected assembly '" + module + "' size.");
						return false;
					}
				}
				var buffer = StreamHelper.ReadStream(stream);
				// check validity of the data stream - check checksum
				if (!availableCache.Value.Checksum.SequenceEqual(ComputeChecksum(buffer))) {
					return false;
				}

				var sizeOfCacheInfo = Marshal.SizeOf(typeof (ServiceCacheInfo));
				// Reads a ServiceCacheInfo and its payload while more than one header's size
				// remains. The trailing 4-byte end marker is shorter than a header that holds a
				// Guid, so the loop stops in front of the marker.
				while (buffer.Position + sizeOfCacheInfo < buffer.Length) {
					var info = (ServiceCacheInfo)StreamHelper.ReadStructure(buffer);
					streams[info.ServiceId] = StreamHelper.ReadStream(buffer);
				}
				// A missing or wrong end marker means the data is truncated or malformed.
				if (buffer.Position >= buffer.Length || StreamHelper.ReadInt(buffer) != DataEndMarker) {
					return false;
				}
				
				// Boot-sequence services receive their payload now. Other payloads wait in streams
				// until ServiceCreated reports those services.
				foreach (var serviceHolder in ServiceManager.GetService<IServiceContainer>().GetBootSequenceOfServices()) {
					InitializeService(serviceHolder.Identifier, ServiceManager.GetService(serviceHolder.Identifier));
				}
				return true;
			}
		}

	    private void ServiceManager_ServiceCreated(Guid serviceId, object serviceInstance) {
			// Runs for every created service. The shell's creation settles the cache file name,
			// because IsX86 and IdeType are read from the shell.
			if (serviceInstance is IShell) {
				if (ServiceManager.Shell.IsX86) {
					cacheFileName = "uicache32.dat";
				}			    
				if (ServiceManager.Shell.IdeType == IdeType.CommandLine) {
					cacheFileName = cacheFileName.Replace("ui", "console_");
				}
			}

            try
            {
                // A cache-load failure for one service is reported through HandleException, so the
                // service's creation is not aborted.
                InitializeService(serviceId, serviceInstance);
            }
            catch (Exception ex)
            {
                ServiceManager.HandleException(this, ex);
            }
        }
	}
}
