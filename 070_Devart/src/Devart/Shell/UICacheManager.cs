/*
 * Saves the state of cacheable services to an append-only cache file under the application data
 * folder and feeds it back to them at startup. Each application code has its own section: an info
 * record with data size, a SHA1 checksum and module assembly sizes, followed by per-service blocks
 * and an end marker. Load tries to read this application's section. If the section is missing or
 * invalid, Load builds it by running module initialization through Save, then reads it again.
 * Loaded blocks are held in cachedStreams until the matching service arrives through TryLoad's
 * boot-sequence pass or OnServiceCreated, and each block is applied at most once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Devart.Shell.Common;

namespace Devart.Shell
{
    internal class UICacheManager
    {
        /// <summary>
        /// Selects this application's section in the shared file; sections written under other
        /// codes are skipped.
        /// </summary>
        private int applicationCode;
        /// <summary>
        /// Changed in OnServiceCreated when the shell is created, so the shell has to exist before
        /// Load reads or writes the file.
        /// </summary>
        private string cacheFileName = "uicache.dat";
        /// <summary>
        /// Maps each service id to its serialized block. TryLoad fills it, and entries are removed
        /// as services consume them or when ReleaseStreams runs.
        /// </summary>
        private Dictionary<Guid, Stream> cachedStreams = new Dictionary<Guid, Stream>();

        public UICacheManager(int applicationCode)
        {
            this.applicationCode = applicationCode;
            ServiceManager.ServiceCreated += new ServiceCreatedEventHandler(this.OnServiceCreated);
        }

        private string CacheFolder
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ServiceManager.Shell.InitParameters.ConfigFolderName);
            }
        }

        /// <summary>
        /// A read failure is logged, all loaded blocks are dropped and the file is deleted before
        /// the section is rebuilt. If Save or the second read throws, startup fails with
        /// CacheFileLoadException. Only the exceptions of the second TryLoad matter; its return
        /// value is not used.
        /// </summary>
        public void Load()
        {
            bool flag = false;
            try
            {
                flag = this.TryLoad();
            }
            catch (Exception ex)
            {
                Tracer.WriteException(ex);
                this.Discard();
                this.Delete();
            }
            if (flag)
                return;
            try
            {
                this.Save();
                this.TryLoad();
            }
            catch (Exception ex)
            {
                Tracer.WriteException(ex);
                this.Discard();
                throw new CacheFileLoadException(ErrorsRes.AppStartupFailed, ex);
            }
        }

        /// <summary>
        /// File.Delete ignores a missing file and the missing-folder exception is caught here, so
        /// Delete succeeds when no cache exists.
        /// </summary>
        public void Delete()
        {
            try
            {
                File.Delete(Path.Combine(this.CacheFolder, this.cacheFileName));
            }
            catch (DirectoryNotFoundException)
            {
            }
        }

        public void Discard()
        {
            this.DiscardLoadedData();
            this.ReleaseStreams();
        }

        /// <summary>
        /// A block is disposed and removed even if LoadFromCache throws, so a later call for the
        /// same service returns early. Entries that are not MemoryStreams are skipped and remain
        /// until ReleaseStreams.
        /// </summary>
        private void LoadServiceFromCache(Guid serviceId, object service)
        {
            ICacheable cacheable = service as ICacheable;
            if (cacheable == null || !this.cachedStreams.ContainsKey(serviceId))
                return;
            MemoryStream memoryStream = this.cachedStreams[serviceId] as MemoryStream;
            if (memoryStream == null)
                return;
            try
            {
                cacheable.LoadFromCache((Stream)memoryStream);
            }
            finally
            {
                memoryStream.Dispose();
                this.cachedStreams.Remove(serviceId);
            }
        }

        /// <summary>
        /// Order matters here: the MEF service is written before InitializeModules, the IoC
        /// container after InitializeModules and before Setup, and the other services only after
        /// command setup. Each block therefore records state as of its point in startup. The second
        /// pass skips the two services already written. The third pass fetches, through GetService,
        /// cacheable services whose holders have no instance yet.
        /// </summary>
        private void Save()
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                IServiceContainer service1 = ServiceManager.GetService<IServiceContainer>();
                IServiceHolder serviceHolder1 = service1.Services.FirstOrDefault<IServiceHolder>((Func<IServiceHolder, bool>)(s => s.Instance is IMefService));
                this.WriteServiceCache(serviceHolder1.Instance as ICacheable, serviceHolder1.Identifier, (Stream)memoryStream);
                ModuleManager modules = (ModuleManager)ServiceManager.Modules;
                modules.InitializeModules();
                IServiceHolder serviceHolder2 = service1.Services.FirstOrDefault<IServiceHolder>((Func<IServiceHolder, bool>)(s => s.Instance is IIocContainer));
                if (serviceHolder2 == null)
                    throw new InvalidOperationException(string.Format("The core {0} service is not registered.", (object)typeof(IocContainerService).Name));
                this.WriteServiceCache(serviceHolder2.Instance as ICacheable, serviceHolder2.Identifier, (Stream)memoryStream);
                modules.Setup();
                if (ServiceManager.Shell.IdeType != IdeType.Console)
                    modules.InitializeCommands();
                foreach (IServiceHolder serviceHolder3 in service1.Services)
                {
                    if (serviceHolder3.Instance != null && serviceHolder3 != serviceHolder2 && serviceHolder3 != serviceHolder1)
                        this.WriteServiceCache(serviceHolder3.Instance as ICacheable, serviceHolder3.Identifier, (Stream)memoryStream);
                }
                foreach (IServiceHolder serviceHolder3 in service1.Services)
                {
                    if (serviceHolder3.Cacheable && serviceHolder3.Instance == null)
                    {
                        Guid identifier = serviceHolder3.Identifier;
                        this.WriteServiceCache(ServiceManager.GetService(serviceHolder3.Identifier) as ICacheable, identifier, (Stream)memoryStream);
                    }
                }
                // End marker; TryLoad rejects a section whose trailing int differs from this
                // value.
                StreamHelper.WriteInt((Stream)memoryStream, 639968291);
                using (FileStream fileStream = this.OpenCacheFileForAppend())
                {
                    // Position 0 means the file was just created or is empty, so the header is
                    // written once at the front and later saves only append sections.
                    if (fileStream.Position == 0L)
                        StreamHelper.WriteStructure((Stream)fileStream, (object)new ServiceCacheFileHeader(1178814805, 262));
                    // The size and SHA1 of the whole assembled block, plus the module assembly
                    // sizes, let TryLoad reject the section after a module assembly changes size.
                    ApplicationCacheInfo cacheInfo = new ApplicationCacheInfo(this.applicationCode, StreamHelper.ObtainStreamSize((Stream)memoryStream), this.ComputeChecksum((Stream)memoryStream), (IList<AssemblyCacheInfo>)this.GetAssembliesCacheInfo().ToArray<AssemblyCacheInfo>());
                    StreamHelper.WriteStructure((Stream)fileStream, (object)cacheInfo);
                    StreamHelper.WriteStream((Stream)fileStream, (Stream)memoryStream);
                }
            }
        }

        /// <summary>
        /// Hashes from the start of the stream whatever its current position, then restores that
        /// position so the caller can continue where it was.
        /// </summary>
        private byte[] ComputeChecksum(Stream stream)
        {
            long position = stream.Position;
            byte[] numArray = (byte[])null;
            stream.Seek(0L, SeekOrigin.Begin);
            using (SHA1 shA1 = SHA1.Create())
                numArray = shA1.ComputeHash(stream);
            stream.Seek(position, SeekOrigin.Begin);
            return numArray;
        }

        /// <summary>
        /// Records the file name and byte length of the assembly behind each IIocModuleRegistration
        /// export. No version or hash is kept, so only a size change invalidates the cache.
        /// </summary>
        private IList<AssemblyCacheInfo> GetAssembliesCacheInfo()
        {
            IList<AssemblyCacheInfo> list = (IList<AssemblyCacheInfo>)new List<AssemblyCacheInfo>();
            IEnumerable<IExportDefinition> exports = ((MefService)ServiceManager.GetService<IMefService>()).GetExports<IIocModuleRegistration>();
            if (exports == null)
                return list;
            foreach (IExportDefinition exportDefinition in exports)
            {
                Type type = Type.GetType(exportDefinition.Type);
                FileInfo fileInfo = new FileInfo(type.Assembly.Location);
                list.Add(new AssemblyCacheInfo(fileInfo.Name, fileInfo.Length));
            }
            return list;
        }

        /// <summary>
        /// Writes a ServiceCacheInfo record carrying the id and byte length, followed by the bytes.
        /// A null cacheable writes nothing.
        /// </summary>
        private void WriteServiceCache(ICacheable cacheable, Guid serviceId, Stream target)
        {
            if (cacheable == null)
                return;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                cacheable.SaveToCache((Stream)memoryStream);
                StreamHelper.WriteStructure(target, (object)new ServiceCacheInfo(serviceId, (int)memoryStream.Length));
                StreamHelper.WriteStream(target, (Stream)memoryStream);
            }
        }

        private void ReleaseStreams()
        {
            foreach (Stream stream in this.cachedStreams.Values)
            {
                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                }
            }
            this.cachedStreams.Clear();
        }

        /// <summary>
        /// Creates an empty file when absent, then seeks to the end so that Save appends. The cache
        /// folder itself must already exist.
        /// </summary>
        private FileStream OpenCacheFileForAppend()
        {
            string path = Path.Combine(this.CacheFolder, this.cacheFileName);
            if (!File.Exists(path))
                File.Create(path).Close();
            FileStream fileStream = File.OpenWrite(path);
            fileStream.Seek(0L, SeekOrigin.End);
            return fileStream;
        }

        /// <summary>
        /// Asks each cacheable service that TryGetService returns as ICacheable to drop whatever it
        /// loaded from the cache.
        /// </summary>
        private void DiscardLoadedData()
        {
            foreach (IServiceHolder serviceHolder in ServiceManager.GetService<IServiceContainer>().Services)
            {
                if (serviceHolder.Cacheable)
                    (ServiceManager.TryGetService(serviceHolder.Identifier) as ICacheable)?.DiscardLoadedData();
            }
        }

        /// <summary>
        /// Walks section records from the current position and seeks past DataSize bytes for each
        /// other application code. Returns null at end of file, or at the first record that is not
        /// an ApplicationCacheInfo.
        /// </summary>
        private ApplicationCacheInfo? FindApplicationCacheInfo(Stream stream, int code)
        {
            while (stream.Position < stream.Length)
            {
                object obj = StreamHelper.ReadStructure(stream);
                if (!(obj is ApplicationCacheInfo))
                    return new ApplicationCacheInfo?();
                ApplicationCacheInfo cacheInfo = (ApplicationCacheInfo)obj;
                if (cacheInfo.ApplicationCode == code)
                    return new ApplicationCacheInfo?(cacheInfo);
                stream.Seek((long)cacheInfo.DataSize, SeekOrigin.Current);
            }
            return new ApplicationCacheInfo?();
        }

        /// <summary>
        /// Returns false only when the file or this application's section is absent. Corruption or
        /// mismatch throws BadImageFormatException, which Load answers by deleting the file and
        /// rebuilding it.
        /// </summary>
        private bool TryLoad()
        {
            string path = Path.Combine(this.CacheFolder, this.cacheFileName);
            if (!File.Exists(path))
                return false;
            using (FileStream fileStream = File.OpenRead(path))
            {
                object obj1 = StreamHelper.ReadStructure((Stream)fileStream);
                // A file without a header is accepted; only a header with the wrong magic or
                // version is rejected.
                if (obj1 is ServiceCacheFileHeader)
                {
                    ServiceCacheFileHeader cacheFileHeader = (ServiceCacheFileHeader)obj1;
                    if (cacheFileHeader.Magic != 1178814805 || cacheFileHeader.Version != 262)
                        throw new BadImageFormatException("The UI cache file header is corrupted.");
                }
                ApplicationCacheInfo? nullable = this.FindApplicationCacheInfo((Stream)fileStream, this.applicationCode);
                if (!nullable.HasValue)
                    return false;
                string directoryName = Path.GetDirectoryName(this.GetType().Assembly.Location);
                // Each module assembly is looked up by file name next to this assembly; a missing
                // file or a different byte length invalidates the section.
                foreach (AssemblyCacheInfo assemblyInfo in nullable.Value.AssembliesCacheInfo)
                {
                    string assemblyPath = Path.Combine(directoryName, assemblyInfo.Name);
                    if (!File.Exists(assemblyPath))
                    {
                        Tracer.WriteErrorLine("CacheFile loading. Assembly '" + assemblyPath + "' does not exist.");
                        throw new BadImageFormatException("The '" + assemblyPath + "' assembly could not be loaded.");
                    }
                    if (new FileInfo(assemblyPath).Length != assemblyInfo.Size)
                    {
                        Tracer.WriteErrorLine("CacheFile loading. Not expected assembly '" + assemblyPath + "' size.");
                        throw new BadImageFormatException("The '" + assemblyPath + "' assembly is not of the exptected size.");
                    }
                }
                Stream a1 = StreamHelper.ReadStream((Stream)fileStream);
                if (!nullable.Value.Checksum.SequenceEqual<byte>((IEnumerable<byte>)this.ComputeChecksum(a1)))
                    throw new BadImageFormatException("The UI cache file section checksum is incorrect.");
                int num2 = Marshal.SizeOf(typeof(ServiceCacheInfo));
                // Blocks are read while more than one record header's worth of bytes remains; the
                // bytes left after the last block must be the end marker checked below.
                while (a1.Position + (long)num2 < a1.Length)
                {
                    ServiceCacheInfo serviceCacheInfo = (ServiceCacheInfo)StreamHelper.ReadStructure(a1);
                    this.cachedStreams[serviceCacheInfo.ServiceId] = StreamHelper.ReadStream(a1);
                }
                if (a1.Position >= a1.Length || StreamHelper.ReadInt(a1) != 639968291)
                    throw new BadImageFormatException("The UI cache file is incomplete.");
                // Each boot-sequence service is fetched in order and given its block. Services
                // created later receive theirs through OnServiceCreated, and a block already
                // consumed is not applied again.
                foreach (IServiceHolder serviceHolder in ServiceManager.GetService<IServiceContainer>().GetBootSequenceOfServices())
                    this.LoadServiceFromCache(serviceHolder.Identifier, ServiceManager.GetService(serviceHolder.Identifier));
                return true;
            }
        }

        /// <summary>
        /// Handler for ServiceManager.ServiceCreated. When the shell is created, the file name is
        /// settled: on x86 it becomes uicache32.dat, and in console mode "ui" is then replaced,
        /// giving console_cache.dat or console_cache32.dat. A cache failure for one service is
        /// passed to HandleException and is not raised from this handler.
        /// </summary>
        private void OnServiceCreated(Guid serviceId, object service)
        {
            if (service is IShell)
            {
                if (ServiceManager.Shell.IsX86)
                    this.cacheFileName = "uicache32.dat";
                if (ServiceManager.Shell.IdeType == IdeType.Console)
                    this.cacheFileName = this.cacheFileName.Replace("ui", "console_");
            }
            try
            {
                this.LoadServiceFromCache(serviceId, service);
            }
            catch (Exception ex)
            {
                ServiceManager.HandleException((object)this, ex);
            }
        }
    }
}
