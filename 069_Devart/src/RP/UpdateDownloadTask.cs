using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace RP
{
    /// <summary>
    /// Загрузчик обновления
    /// </summary>
    internal class UpdateDownloadTask
    {
        /// <summary>
        /// Событие о прогрессе загрузки файла
        /// </summary>
        private EventHandler<UpdateDownloadProgressEventArgs> detachedDownloadEvent = null;

        /// <summary>
        /// URL для загрузки файла
        /// </summary>
        private string downloadUrl;
        /// <summary>
        /// Путь до файла установки
        /// </summary>
        private string downloadedFilePath;
        /// <summary>
        /// Токен загрузки
        /// </summary>
        private string downloadToken;
        /// <summary>
        /// Кол-во байт за 1 выделение памяти
        /// </summary>
        private int bufferLength = 1024 * 300;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="downloadUrl">URL для загрузки файла</param>
        /// <param name="destinationFilePath">Путь до файла назначения</param>
        /// <param name="downloadToken">Токен загрузки</param>
        public UpdateDownloadTask(string downloadUrl, string destinationFilePath, string downloadToken)
        {
            this.DownloadUrl = downloadUrl;
            this.DownloadToken = downloadToken;
            this.DestinationFilePath = destinationFilePath;
        }

        /// <summary>
        /// Событие о прогрессе загрузки файла
        /// </summary>
        public event EventHandler<UpdateDownloadProgressEventArgs> OnDetachedDownload
        {
            add => detachedDownloadEvent += value;
            remove => detachedDownloadEvent -= value;
        }

        /// <summary>
        /// Путь до файла назначения
        /// </summary>
        private string DestinationFilePath
        {
            get => downloadedFilePath;
            set => downloadedFilePath = value;
        }

        /// <summary>
        /// Токен загрузки
        /// </summary>
        private string DownloadToken
        {
            get => downloadToken;
            set => downloadToken = value;
        }

        /// <summary>
        /// URL для загрузки файла
        /// </summary>
        private string DownloadUrl
        {
            get => downloadUrl;
            set => downloadUrl = value;
        }

        /// <summary>
        /// Загружает файл 
        /// </summary>
        /// <param name="cancellationToken">Токен для отмены загрузки</param>
        public async Task DownloadFile(CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
            {
                client.Timeout = new TimeSpan(0, 10, 0);

                var json = $" {{ 'downloadToken': '{DownloadToken}' }} ";

                using (var content = new StringContent(json, Encoding.UTF8, "application/json"))
                {
                    var request = new HttpRequestMessage(HttpMethod.Post, DownloadUrl) { Content = content };
                    var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
                    if (response.IsSuccessStatusCode && response.Content.Headers.ContentLength != null)
                    {
                        using (var contentStream = await response.Content.ReadAsStreamAsync())
                        {
                            await DownloadFileFromHttpResponseMessage(response.Content.Headers.ContentLength.Value, contentStream, cancellationToken);
                        }
                    }
                    else
                    {
                        string str = await response.Content.ReadAsStringAsync();
                        ThrowExceptionOnError(str);
                    }
                }
            }
        }

        /// <summary>
        /// Загружает файл обновления с помощью HttpClient и отправляет события прогресса
        /// http://stackoverflow.com/a/20661837
        /// </summary>
        /// <param name="totalDownloadSize">Общий размер загружаемого файла</param>
        /// <param name="contentStream">HttpResponseMessage контента</param>
        /// <param name="cancellationToken">Токен для отмены загрузки</param>
        private async Task DownloadFileFromHttpResponseMessage(long? totalDownloadSize, Stream contentStream, CancellationToken cancellationToken)
        {
            long totalBytesRead = 0;
            long readCount = 0;
            var buffer = new byte[bufferLength];
            var isMoreToRead = true;
            using (contentStream)
            using (var fileStream = new FileStream(DestinationFilePath,
                FileMode.Create, FileAccess.Write, FileShare.None, buffer.Length, true))
            {
                do
                {
                    var bytesRead = await contentStream.ReadAsync(buffer, 0, buffer.Length);
                    cancellationToken.ThrowIfCancellationRequested();
                    if (bytesRead == 0)
                    {
                        isMoreToRead = false;
                        OnProgressChanged(totalDownloadSize, totalBytesRead);
                        continue;
                    }

                    await fileStream.WriteAsync(buffer, 0, bytesRead);
                    cancellationToken.ThrowIfCancellationRequested();

                    totalBytesRead += bytesRead;
                    readCount += 1;

                    if (readCount % 100 == 0)
                        OnProgressChanged(totalDownloadSize, totalBytesRead);
                }
                while (isMoreToRead);
            }
        }

        /// <summary>
        /// Обрабатывает ошибку 
        /// </summary>
        /// <param name="response">Ответ о результате загрузки</param>
        private void ThrowExceptionOnError(string response)
        {
            JToken jToken = JObject.Parse(response).SelectToken("errorMessage");
            throw new InvalidOperationException(jToken != null ? (string)jToken : string.Empty);
        }

        /// <summary>
        /// Оповещает об изменении прогресса отправляя событие <c>OnDetachedDownload</c>
        /// </summary>
        /// <param name="totalFileSize">Общий размер загружаемого файла</param>
        /// <param name="totalBytesRead">Общее количество полученных байт</param>
        private void OnProgressChanged(long? totalFileSize, long totalBytesRead)
        {
            if (detachedDownloadEvent == null)
                return;

            double progressPercentage = 0;
            if (totalFileSize.HasValue)
            {
                progressPercentage = Math.Round((double)totalBytesRead / (double)totalFileSize.Value * 100d, 2);
            }
            detachedDownloadEvent?.Invoke(this, new UpdateDownloadProgressEventArgs(totalFileSize, totalBytesRead, (int)progressPercentage));
        }
    }
}
