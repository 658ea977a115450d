/*
 * Wraps one blob-storage URL that carries its access token in the query string, and reads,
 * deletes, lists and uploads through it. Each target address comes from the stored url, either by
 * putting an object name before the query (GetFullUrl) or by adding list parameters to it. Reads,
 * deletes and listings go through the shared HttpClient. Uploads use HttpWebRequest on a
 * thread-pool thread so the body can be streamed in 64 KB chunks with progress reports. Response
 * bodies pass through ProcessError, which turns an XML Error document into an AzureException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

using System.IO;
using System.Net.Http.Headers;

namespace AlleNia.Azure.Blob
{
    public class SharedAccessSignature
    {
        /// <summary>
        /// Base address; GetFullUrl and the list calls expect it to contain a '?' that starts the
        /// query string, and they add text at or after it.
        /// </summary>
        private string url;
        /// <summary>
        /// One client per instance, used by the delete, get and list calls; uploads do not use it.
        /// </summary>
        private HttpClient client = new HttpClient();

        public SharedAccessSignature(string url)
        {
            this.url = url;
        }



        /// <summary>
        /// With an empty name the request targets the stored url itself. The status code is not
        /// checked, so a failure is reported only when the body is an XML Error document.
        /// </summary>
        public async Task DeleteObjectAsync(string objectName = "")
        {
            var request = new HttpRequestMessage(HttpMethod.Delete, GetFullUrl(objectName));
            var response = await client.SendAsync(request);
            var result = await response.Content.ReadAsStringAsync();
            ProcessError(result);
        }

        /// <summary>
        /// One page of a listing: the blob names on it and the address of the next page, or null
        /// when there is none.
        /// </summary>
        private class FileList
        {
            public string[] items { get; set; }
            public string nextLink { get; set; }
        }
        /// <summary>
        /// Fetches one listing page and reads every Blob/Name element into items. A non-empty
        /// NextMarker is escaped and added as a marker parameter to build the next page's address.
        /// </summary>
        private async Task<FileList> GetFileListAsync(string link)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, link);
            var response = await client.SendAsync(request);
            var result = await response.Content.ReadAsStringAsync();
            ProcessError(result);
            var content = XDocument.Parse(result);
            var marker = (string)content.Root.Element(XName.Get("NextMarker"));
            return new FileList
            {
                items = content.Descendants(XName.Get("Blob")).Select(e => e.Element(XName.Get("Name")).Value).ToArray(),
                nextLink = string.IsNullOrEmpty(marker) ? null : url + "&restype=container&comp=list&marker=" + Uri.EscapeDataString(marker)
            };
        }

        /// <summary>
        /// Walks the listing one name at a time, loading a new page only when the current one is
        /// used up. Call Next before reading Current, and read Current only after Next has returned
        /// true.
        /// </summary>
        public class FileNamesAsyncEnumerator : IAsyncEnumerator<string>
        {
            private SharedAccessSignature drive;
            private int index;
            private FileList list;


            public FileNamesAsyncEnumerator(SharedAccessSignature drive)
            {
                this.drive = drive;
            }



            /// <summary>
            /// The first call loads the first page and leaves index at 0. Later calls move the
            /// index on, and past the end they follow nextLink and reset to 0. For pages of 2 and 1
            /// names, calls return true, true, true, then false. A page with no names ends the
            /// walk, even if it has a next link.
            /// </summary>
            public async Task<bool> Next()
            {
                if (list == null)
                    list = await drive.GetFileListAsync(drive.url + "&restype=container&comp=list");
                else
                {
                    index++;
                    if (index >= list.items.Length)
                    {
                        if (list.nextLink == null)
                            return false;

                        index = 0;
                        list = await drive.GetFileListAsync(list.nextLink);
                    }
                }

                return (list.items.Length > 0);
            }

            /// <summary>
            /// Throws if read before the first Next call, because list is still null.
            /// </summary>
            public string Current
            {
                get
                {
                    return list.items[index];
                }
            }


        }


        private FileNamesAsyncEnumerator GetFileNamesAsyncEnumerator()
        {
            return new FileNamesAsyncEnumerator(this);
        }



        /// <summary>
        /// Puts "/" + objectName before the '?', so "base?token" with "a.txt" gives
        /// "base/a.txt?token". String.Replace changes every '?', and the Contains check stops the
        /// name being added twice when the url already points at that object.
        /// </summary>
        public string GetFullUrl(string objectName)
        {

            if (!string.IsNullOrEmpty(objectName) && !url.Contains("/" + objectName + "?"))
            {
                return url.Replace("?", "/" + objectName + "?");
            }

            return url;

        }
        /// <summary>
        /// Returns the whole body, or throws through PrepareGetObjectAsync when the status is
        /// neither 200 nor 206.
        /// </summary>
        public async Task<byte[]> GetObjectAsByteArrayAsync(string objectName = "", CancellationToken cancellationToken = default(CancellationToken))
        {
            var content = await PrepareGetObjectAsync(objectName, cancellationToken);
            return await content.ReadAsByteArrayAsync();
        }

        public async Task<System.IO.Stream> GetObjectAsStreamAsync(string objectName = "", CancellationToken cancellationToken = default(CancellationToken))
        {
            var content = await PrepareGetObjectAsync(objectName, cancellationToken);
            return await content.ReadAsStreamAsync();
        }
        public async Task<string> GetObjectAsStringAsync(string objectName = "", CancellationToken cancellationToken = default(CancellationToken))
        {
            var content = await PrepareGetObjectAsync(objectName, cancellationToken);
            return await content.ReadAsStringAsync();
        }
        /// <summary>
        /// Reads every page before returning, so the whole listing is held in memory.
        /// </summary>
        public async Task<IEnumerable<string>> ListObjectsAsync()
        {
            var items = new List<string>();
            var enumerator = GetFileNamesAsyncEnumerator();

            while (await enumerator.Next())
                items.Add(enumerator.Current);

            return items;
        }

        /// <summary>
        /// Treats 200 and 206 as success and hands back the unread content. For any other status,
        /// an XML Error body becomes an AzureException. Otherwise a plain Exception is thrown, so
        /// the method never returns content on failure.
        /// </summary>
        private async Task<HttpContent> PrepareGetObjectAsync(string objectName, CancellationToken cancellationToken)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, GetFullUrl(objectName));
            var response = await client.SendAsync(request, cancellationToken);
            if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.PartialContent)
            {
                var result = await response.Content.ReadAsStringAsync();
                ProcessError(result);
                throw new Exception();
            }
            else
            {
                return response.Content;
            }
        }

        /// <summary>
        /// An empty body means no error. A non-empty body must be XML, or XDocument.Parse throws.
        /// Only a root element named Error causes an AzureException, built from its Code and
        /// Message children.
        /// </summary>
        private static void ProcessError(string result)
        {
            if (!string.IsNullOrEmpty(result))
            {
                var error = XDocument.Parse(result).Element("Error");
                if (error != null)
                    throw new AzureException(error.Element("Code").Value, error.Element("Message").Value);
            }
        }
        /// <summary>
        /// Uploads the stream to the stored url itself as a block blob, with no object name added.
        /// </summary>
        public async Task PutObjectAsync(
            System.IO.Stream stream,
            string contentType = "binary/octet-stream",
            Action<long> progress = null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // Captured before Task.Run so that progress can be posted back to the caller's
            // context, such as a UI thread, from the worker thread.
            var sc = SynchronizationContext.Current;
            try
            {
                // HttpWebRequest blocks here, so the whole request runs on a thread-pool thread.
                await Task.Run(() =>
                {



                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    request.Method = "PUT";
                    request.Headers.Add("x-ms-blob-type", "BlockBlob");
                    request.ContentType = contentType;
                    // Turning off buffering together with a declared ContentLength streams the
                    // body straight to the network. This needs a stream whose Length is known and
                    // matches the bytes still to read.
                    request.AllowWriteStreamBuffering = false;
                    request.ContentLength = stream.Length;
                    using (Stream requestStream = request.GetRequestStream())
                    {

                        var chunkSize = 64 * 1024; //64 KB chunk size
                        var buffer = new byte[chunkSize];
                        int bytesRead;
                        while (true)
                        {
                            // Cancellation is checked only between chunks. The
                            // OperationCanceledException it throws is not a WebException, so it
                            // passes through the catch below.
                            cancellationToken.ThrowIfCancellationRequested();
                            bytesRead = stream.Read(buffer, 0, buffer.Length);
                            if (bytesRead == 0)
                                break;

                            requestStream.Write(buffer, 0, bytesRead);
                            if (progress != null)
                            {
                                SendOrPostCallback _send = null;
                                // Copied inside the loop so each posted callback reports its own
                                // position. For a 150 KB stream read from 0, the reports are
                                // 65536, 131072 and 153600.
                                var capture = stream.Position;
                                if (sc != null)
                                {
                                    if (_send == null)
                                    {
                                        _send = _ => progress(capture);
                                    }
                                    // Post does not wait, so the last progress reports may run
                                    // after the upload has returned.
                                    sc.Post(_send, null);
                                }
                                else
                                {
                                    progress(capture);
                                }
                            }
                        }
                    }

                    string result;
                    // GetResponse throws WebException for error statuses, so a successful upload
                    // reaches ProcessError with its usually empty body.
                    using (var sr = new StreamReader(request.GetResponse().GetResponseStream()))
                    {
                        result = sr.ReadToEnd();
                    }
                    ProcessError(result);
                });
            }
            catch (WebException e)
            {
                // RequestCanceled is mapped to TaskCanceledException so callers can treat it like
                // any other cancelled task.
                if (e.Status == WebExceptionStatus.RequestCanceled)
                    throw new TaskCanceledException();

                if (e.Status == WebExceptionStatus.ProtocolError)
                {
                    // The error body is read first so a parsed Code and Message win. If the body
                    // has no Error element, the fallback AzureException carries "Forbidden" and
                    // the exception text.
                    using (var sr = new StreamReader(e.Response.GetResponseStream()))
                        ProcessError(sr.ReadToEnd());
                    throw new AzureException("Forbidden", e.Message);
                }

                throw;
            }
        }
        public async Task PutObjectAsync(
            string data,
            string contentType = "binary/octet-stream",
            Action<long> progress = null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // The text is sent as its UTF-8 bytes.
            await PutObjectAsync(Encoding.UTF8.GetBytes(data), contentType, progress, cancellationToken);
        }

        public async Task PutObjectAsync(
            byte[] data,
            string contentType = "binary/octet-stream",
            Action<long> progress = null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // The bytes are wrapped in a MemoryStream at position 0, so Length matches the data
            // sent.
            await PutObjectAsync(new System.IO.MemoryStream(data), contentType, progress, cancellationToken);
        }
        public async Task PutObjectWithNameAsync(
            string objectName,
            string data,
            string contentType = "binary/octet-stream",
            Action<long> progress = null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // Same as the unnamed string upload, but the data is written to the named object.
            await PutObjectWithNameAsync(objectName, Encoding.UTF8.GetBytes(data), contentType, progress, cancellationToken);
        }
        public async Task PutObjectWithNameAsync(
            string objectName,
            byte[] data,
            string contentType = "binary/octet-stream",
            Action<long> progress = null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            await PutObjectWithNameAsync(objectName, new System.IO.MemoryStream(data), contentType, progress, cancellationToken);
        }

        /// <summary>
        /// Works the same way as the unnamed stream upload, except the request targets
        /// GetFullUrl(objectName). With an empty name it writes to the stored url.
        /// </summary>
        public async Task PutObjectWithNameAsync(
            string objectName,
            System.IO.Stream stream,
            string contentType = "binary/octet-stream",
            Action<long> progress = null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            var sc = SynchronizationContext.Current;
            try
            {
                await Task.Run(() =>
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(GetFullUrl(objectName));
                    request.Method = "PUT";
                    request.Headers.Add("x-ms-blob-type", "BlockBlob");
                    request.ContentType = contentType;
                    request.AllowWriteStreamBuffering = false;
                    request.ContentLength = stream.Length;
                    using (Stream requestStream = request.GetRequestStream())
                    {

                        var chunkSize = 64 * 1024; //64 KB chunk size
                        var buffer = new byte[chunkSize];
                        int bytesRead;
                        while (true)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            bytesRead = stream.Read(buffer, 0, buffer.Length);
                            if (bytesRead == 0)
                                break;

                            requestStream.Write(buffer, 0, bytesRead);
                            if (progress != null)
                            {
                                SendOrPostCallback _send = null;
                                var capture = stream.Position;
                                if (sc != null)
                                {
                                    if (_send == null)
                                    {
                                        _send = _ => progress(capture);
                                    }
                                    sc.Post(_send, null);
                                }
                                else
                                {
                                    progress(capture);
                                }
                            }
                        }
                    }

                    string result;
                    using (var sr = new StreamReader(request.GetResponse().GetResponseStream()))
                    {
                        result = sr.ReadToEnd();
                    }
                    ProcessError(result);
                });
            }
            catch (WebException e)
            {
                if (e.Status == WebExceptionStatus.RequestCanceled)
                    throw new TaskCanceledException();

                if (e.Status == WebExceptionStatus.ProtocolError)
                {
                    using (var sr = new StreamReader(e.Response.GetResponseStream()))
                        ProcessError(sr.ReadToEnd());
                    throw new AzureException("Forbidden", e.Message);
                }

                throw;
            }
        }
    }
}
