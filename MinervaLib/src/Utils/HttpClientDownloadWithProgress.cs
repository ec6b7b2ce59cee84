/*
 * Downloads one URL into a file and reports progress while the body streams in. Download sends the
 * request, hands the response to DownloadFileFromHttpResponseMessage to choose the output path,
 * and that method passes the content stream to ProcessContentStream. ProcessContentStream copies
 * the stream in chunks and calls TriggerProgressChanged along the way. When anything throws,
 * Download raises DownloadFailed, records LastError and calls itself again until the retry count
 * runs out, then returns null. One HttpClient is created in the constructor, shared by every
 * attempt and released by Dispose.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Net.Http;

namespace MinervaLib.Utils
{
    public class HttpClientDownloadWithProgress : IDisposable
    {
        public delegate void ProgressChangedHandler(long? totalFileSize, long totalBytesDownloaded, double? progressPercentage);
        public event ProgressChangedHandler ProgressChanged;

        public delegate void DownloadFailedHandler(int numRetries);
        public event DownloadFailedHandler DownloadFailed;

        private readonly string m_downloadUrl;
        private readonly string m_destinationFolder;
        private HttpClient m_httpClient;

        public HttpClientDownloadWithProgress(string downloadUrl, string destinationFolder)
        {
            m_downloadUrl = downloadUrl;
            m_destinationFolder = destinationFolder;
            // The default HttpClient timeout of 100 seconds would abort large downloads, so a
            // one-day limit is set for the whole request.
            m_httpClient = new System.Net.Http.HttpClient() { Timeout = TimeSpan.FromDays(1) };
        }

        /// <summary>
        /// Returns the written file's path, or null once every attempt has failed. With the default
        /// of 2 there are up to three attempts, and DownloadFailed receives 2, 1 and then 0.
        /// </summary>
        public async Task<string> Download(int numMaxRetries = 2)
        {
            try
            {
                string result = null;
                // ResponseHeadersRead returns as soon as the headers arrive, so the body is
                // streamed to disk rather than buffered in memory; the response is disposed only
                // after the file is written.
                using (var response = await m_httpClient.GetAsync(m_downloadUrl, HttpCompletionOption.ResponseHeadersRead))
                {
                    result = await DownloadFileFromHttpResponseMessage(response);
                }
                return result;
            }
            catch(Exception ex)
            {
                DownloadFailed?.Invoke(numMaxRetries);
                LastError = ex.ToString();
                if (numMaxRetries > 0)
                {
                    return await Download(numMaxRetries - 1);
                }
            }
            return null;
        }

        public string LastError { get; private set; }

        private async Task<string> DownloadFileFromHttpResponseMessage(HttpResponseMessage response)
        {
            // A non-success status throws here, which Download's catch counts as a failed attempt.
            response.EnsureSuccessStatusCode();

            // Null when the server sends no Content-Length; progress percentages are then null
            // too.
            var totalBytes = response.Content.Headers.ContentLength;

            MinervaLib.Common.Folders.CreateFolderIfDoesntExist(m_destinationFolder);
            // Backslashes become slashes before GetFileName, so only the last path segment of the
            // header's name is kept on any platform; without that name the URL's file name is used.
            string fileName = System.IO.Path.GetFileName(response.Content.Headers?.ContentDisposition?.FileName?.Replace('\\', '/') ?? response.RequestMessage?.RequestUri?.LocalPath);
            string outputFilename;
            // With an empty or nonexistent folder the bare file name is used, relative to the
            // current directory.
            if (!string.IsNullOrEmpty(m_destinationFolder) && Directory.Exists(m_destinationFolder))
                outputFilename = m_destinationFolder.TrimEnd('/').TrimEnd('\\') + System.IO.Path.DirectorySeparatorChar + fileName;
            else
                outputFilename = fileName;

            using (var contentStream = await response.Content.ReadAsStreamAsync())
            {
                await ProcessContentStream(outputFilename, totalBytes, contentStream);
            }
            return outputFilename;
        }

        private async Task ProcessContentStream(string outputFilename, long? totalDownloadSize, Stream contentStream)
        {
            var totalBytesRead = 0L;
            var readCount = 0L;
            var buffer = new byte[8192];
            var isMoreToRead = true;

            // FileMode.Create overwrites a file of the same name; the final true opens the file
            // for asynchronous I/O.
            using (var fileStream = new FileStream(outputFilename, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true))
            {
                do
                {
                    var bytesRead = await contentStream.ReadAsync(buffer, 0, buffer.Length);
                    // A read of zero bytes marks the end of the stream. A last progress event with
                    // the full count is sent, and continue jumps to the loop test, which is now
                    // false.
                    if (bytesRead == 0)
                    {
                        isMoreToRead = false;
                        TriggerProgressChanged(totalDownloadSize, totalBytesRead);
                        continue;
                    }

                    await fileStream.WriteAsync(buffer, 0, bytesRead);

                    totalBytesRead += bytesRead;
                    readCount += 1;

                    // Progress is reported on every 100th non-empty read, up to about 800 KB apart
                    // with this 8192-byte buffer, so handlers are not called for every chunk.
                    if (readCount % 100 == 0)
                        TriggerProgressChanged(totalDownloadSize, totalBytesRead);
                }
                while (isMoreToRead);
            }
        }

        /// <summary>
        /// Percentage is read/total×100 rounded to two decimals, e.g. 409600 of 819200 bytes gives
        /// 50. Nothing is computed when no handler is attached.
        /// </summary>
        private void TriggerProgressChanged(long? totalDownloadSize, long totalBytesRead)
        {
            if (ProgressChanged == null)
                return;

            double? progressPercentage = null;
            if (totalDownloadSize.HasValue)
                progressPercentage = Math.Round((double)totalBytesRead / totalDownloadSize.Value * 100, 2);

            ProgressChanged(totalDownloadSize, totalBytesRead, progressPercentage);
        }

        public void Dispose()
        {
            m_httpClient?.Dispose();
        }
    }
}
