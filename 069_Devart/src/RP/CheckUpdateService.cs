using System;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Devart.Shell;
using Devart.Shell.Studio.CheckUpdate;

namespace RP
{
    /// <summary>
    /// Загрузчик обновления 
    /// </summary>
    internal class CheckUpdateService
    {
        /// <summary>
        /// Параметры запроса проверки обновлений CheckUpdate
        /// </summary>
        private class CheckUpdateParameters
        {
            private readonly string _baseUrl;
            private readonly string _hostName;
            private readonly string _platform;
            private readonly string _cpid;
            private readonly string _culture;

            /// <summary>
            /// Параметры запроса проверки обновлений 
            /// </summary>
            /// <param name="baseUrl">базовый URL CheckUpdate</param>
            /// <param name="applicationInfo">информация о продукте сервиса</param>
            public CheckUpdateParameters(string baseUrl, IProductInfo applicationInfo)
            {
                _baseUrl = baseUrl;
                _hostName = applicationInfo.GetString(ProductInfoString.ExecutableFileName);
                if (Devart.Shell.Common.Utils.MiscUtils.IsX86Edition)
                {
                    _platform = "x86";
                }
                string culture = applicationInfo.GetString(ProductInfoString.Language);
                _culture = ToLanguageCode(culture);

                if (applicationInfo is ILicenseInfo licenseInfo)
                {
                    if (licenseInfo.Owner != null)
                    {
                        _cpid = licenseInfo.Owner.LicenseNumber;
                    }
                }
            }

            /// <summary>
            /// Базовый URL 
            /// </summary>
            public string BaseUrl
            {
                get { return _baseUrl; }
            }

            /// <summary>
            /// Название продукта, для которого осуществляется проверка обновления
            /// </summary>
            public string Product
            {
                get { return _hostName; }
            }

            /// <summary>
            /// Платформа, для которой необходимо получить обновление (может быть "x86" или "x64")
            /// </summary>
            public string Platform
            {
                get { return _platform; }
            }

            /// <summary>
            /// Идентификатор Id продукта
            /// </summary>    
            public string Cpid
            {
                get { return _cpid; }
            }

            /// <summary>
            /// Код культуры (ru)
            /// </summary>    
            public string Culture
            {
                get { return _culture; }
            }

            public override string ToString()
            {
                StringBuilder sb = new StringBuilder(BaseUrl + "/checkupdate?");
                if (!string.IsNullOrEmpty(Product))
                {
                    sb.Append("product=" + Product);
                }
                if (!string.IsNullOrEmpty(Platform))
                {
                    sb.Append("&platform=" + Platform);
                }
                if (!string.IsNullOrEmpty(Culture))
                {
                    sb.Append("&lang=" + Culture);
                }
                if (!string.IsNullOrEmpty(Cpid))
                {
                    sb.Append("&cpid=" + Cpid);
                }

                return sb.ToString();
            }

            private string ToLanguageCode(string str)
            {
                if (str == "ru-RU")
                    return "ru";
                return string.Empty;
            }
        }

        /// <summary>
        /// Параметры запроса загрузки обновления
        /// </summary>
        private class DownloadParameters
        {
            private string _baseUrl;

            /// <summary>
            /// Конструктор загрузки обновлений
            /// </summary>
            /// <param name="baseUrl">базовый URL CheckUpdate</param>
            public DownloadParameters(string baseUrl)
            {
                BaseUrl = baseUrl;
            }

            /// <summary>
            /// Базовый URL CheckUpdate
            /// </summary>
            public string BaseUrl
            {
                get { return _baseUrl; }
                private set { _baseUrl = value; }
            }

            public override string ToString()
            {
                return BaseUrl + "/checkupdate/download";
            }
        }

        /// <summary>
        /// Базовый URL CheckUpdate
        /// </summary>
        private readonly string serviceUrl;
        /// <summary>
        /// Событие о прогрессе загрузки файла
        /// </summary>
        private EventHandler<UpdateDownloadProgressEventArgs> downloadEvent = null;

        /// <summary>
        /// Конструктор
        /// </summary>
        public CheckUpdateService()
        {
            string checkUpdateUrl = ((ShellBase)ServiceManager.Shell).P3K().z3v("checkupdateservice");
            serviceUrl = !string.IsNullOrEmpty(checkUpdateUrl) ? checkUpdateUrl : "http://checkupdate.example/api/v1";
        }

        /// <summary>
        /// Событие о загрузке файла
        /// </summary>
        public event EventHandler<UpdateDownloadProgressEventArgs> OnDownloadFileProgress
        {
            add => downloadEvent += value;
            remove => downloadEvent -= value;
        }

        /// <summary>
        /// Асинхронно получает информацию о доступных обновлениях
        /// </summary>
        /// <param name="applicationInfo">информация о программном продукте</param>
        /// <returns>результат опроса обновлений</returns>
        public async Task<CheckUpdateResult> GetUpdateInfo(IProductInfo applicationInfo)
        {
            using (var httpClient = new HttpClient())
            {
                httpClient.Timeout = new TimeSpan(0, 5, 0);
                using (HttpResponseMessage response = await httpClient.GetAsync(new CheckUpdateParameters(serviceUrl, applicationInfo).ToString()))
                {
                    string json = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode && !json.TrimStart().StartsWith("{"))
                        response.EnsureSuccessStatusCode();
                    return CheckUpdateResult.FromJson(json);
                }
            }
        }

        /// <summary>
        /// Асинхронно загружает файл обновления с указанного <c>checkUpdateUrl</c> и отправляет события прогресса загрузки
        /// http://stackoverflow.com/a/20661837/3391384
        /// </summary>
        /// <param name="destinationFilePath">целевой путь к файлу</param>
        /// <param name="downloadToken">токен для загрузки</param>
        /// <param name="cancellationToken">токен для отмены загрузки</param>
        public async Task DownloadFile(string destinationFilePath, string downloadToken, CancellationToken cancellationToken)
        {
            UpdateDownloadTask task = new UpdateDownloadTask(new DownloadParameters(serviceUrl).ToString(), destinationFilePath, downloadToken);
            task.OnDetachedDownload += HandleDetachedDownload;
            await task.DownloadFile(cancellationToken);
        }

        /// <summary>
        /// Перенаправляет событие загрузки обновления из <c>OnDetachedDownload</c>
        /// в <c>OnDownloadFileProgress</c> обработчик на основном потоке
        /// </summary>
        private void HandleDetachedDownload(object sender, UpdateDownloadProgressEventArgs e)
        {
            ((ISynchronizeInvoke)ServiceManager.SyncInvoke).BeginInvoke(
                  downloadEvent, new object[] { this, e });
        }
    }
}
