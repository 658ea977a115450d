using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace AlleNia.Azure.Blob
{
	/// <summary>
	/// Each request is signed with the account key in the SharedKey scheme. The string to sign must
	/// list the method, the standard headers, the x-ms-* headers and the resource in a fixed order,
	/// with the same values as the request sends, or the service rejects the request.
	/// </summary>
	public class AzureBlobStorage
	{
		/// <summary>
		/// Holds the base64 form of the key; it is decoded on every signing, so a key that is not
		/// base64 fails at the first request, not here.
		/// </summary>
		public readonly string accessKey;
		public readonly string account;
		HttpClient client;

		#region Factories
		public AzureBlobStorage(string account, string accessKey) : 
			this(account, accessKey, TimeSpan.FromMinutes(20), null) { }
		public AzureBlobStorage(string account, string accessKey, IWebProxy proxy) : 
			this(account, accessKey, TimeSpan.FromMinutes(20), proxy) { }
		public AzureBlobStorage(string account, string accessKey, TimeSpan timeout) : 
			this(account, accessKey, timeout, null) { }
		public AzureBlobStorage(string account , string accessKey, TimeSpan timeout, IWebProxy proxy)
		{
			client = new HttpClient();
			this.accessKey = accessKey;
			this.account = account;
			// Only checks that the account forms a valid host name; the Uri itself is discarded.
			try { new Uri(string.Format ("https://{0}.blob.core.windows.net/", account));} 
			catch (UriFormatException) { throw new AzureException ("400", "Invalid account format");}
			if (proxy != null) {
				HttpClientHandler handler = new HttpClientHandler () { Proxy = proxy, UseProxy = true };
				client = new HttpClient(handler) { Timeout = timeout };
			} else {
				client = new HttpClient () { Timeout = timeout };
			}
				
		}
		#endregion


		#region Operations
		/// <summary>
		/// Sets the access policy.
		/// </summary>
		/// <returns>The access policy.</returns>
		/// <param name="bucketName">Bucket name.</param>
		/// <param name="policyId">Policy identifier.</param>
		/// <param name="start">Start date.</param>
		/// <param name="end">End date.</param>
		/// <param name="permission">Permission.</param>
		public async Task SetAccessPolicyAsync(string bucketName, string policyId, DateTime start, DateTime end, Access permission) 
		{
			// build date info
			string dateStamp = AzureBlobStorage.GetAmzDate ();

			// build request
			HttpRequestMessage request = new HttpRequestMessage (HttpMethod.Put, 
				string.Format ("https://{0}.blob.core.windows.net/{1}?restype=container&comp=acl",
					this.account, bucketName));
			// The version sent here must equal the x-ms-version line in the signed string below.
			request.Headers.Add ("x-ms-date", dateStamp);
			request.Headers.Add ("x-ms-version", "2014-02-14");
			string headers = string.Empty;

			// build permission list
			string perm = string.Empty;
			// Letters are appended in the fixed order r, w, d, l; for example Read|List gives
			// "rl".
			if ((permission & Access.Read) != 0)
				perm += "r";
			if ((permission & Access.Write) != 0)
				perm += "w";
			if ((permission & Access.Delete) != 0)
				perm += "d";
			if ((permission & Access.List) != 0)
				perm += "l";
			string content = string.Format(@"<?xml version=""1.0"" encoding=""utf-8""?>
<SignedIdentifiers>
  <SignedIdentifier> 
    <Id>{0}</Id>
    <AccessPolicy>
      <Start>{1}</Start>
      <Expiry>{2}</Expiry>
      <Permission>{3}</Permission>
    </AccessPolicy>
  </SignedIdentifier>
</SignedIdentifiers>",
					policyId, 
					start.ToUniversalTime().ToString ("yyyy-MM-ddTHH:mm:ssZ"), 
					end.ToUniversalTime().ToString ("yyyy-MM-ddTHH:mm:ssZ"), 
					perm);
			// sign request
			string toSign = string.Format ("PUT\n\n\n{0}\n\ntext/plain; charset=utf-8\n\n\n\n\n\n\n{1}x-ms-date:{2}\nx-ms-version:2014-02-14\n/{3}/{4}\ncomp:acl\nrestype:container",
				content.Length, headers, dateStamp, account, bucketName);
			// The fourth field is Content-Length and the sixth is Content-Type, which must match
			// what StringContent sends (text/plain; charset=utf-8). content.Length counts
			// characters, so it equals the sent byte count only while the XML stays ASCII.
			SetAuthorization (request, toSign);

			// send content request
			request.Content = new StringContent(content);
			HttpResponseMessage response = await client.SendAsync(request);

			// analyze output
			string result = await response.Content.ReadAsStringAsync ();
			// A successful call returns an empty body, so this throws only when the service
			// returns an Error document.
			ProcessError(result);
		}
		/// <summary>
		/// Deletes the specified object.
		/// </summary>
		/// <returns>The specified object.</returns>
		/// <param name="bucket">Bucket of the object.</param>
		/// <param name="name">Name of the object.</param>
		public async Task DeleteObjectAsync(string bucket, string name) 
		{
			// build date info
			string dateStamp = GetAmzDate();

			// build request
			HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Delete, 
				string.Format("https://{0}.blob.core.windows.net/{1}/{2}",
					account, bucket, name));
			// x-ms-date is the only x-ms-* header sent, so it forms the single canonical header
			// line in the signed string.
			request.Headers.Add("x-ms-date", dateStamp);

			// build authorization header
			string toSign = string.Format ("DELETE\n\n\n\nx-ms-date:{0}\n/{1}/{2}/{3}",
				dateStamp, account, bucket, name);
			SetAuthorization(request, toSign);

			// read response
			HttpResponseMessage response = await client.SendAsync(request);
			var result = await response.Content.ReadAsStringAsync();
			ProcessError(result);
		}
		/// <summary>
		/// Deletes the bucket.
		/// </summary>
		/// <returns>The bucket.</returns>
		/// <param name="name">Name.</param>
		public async Task DeleteBucketAsync(string name) 
		{
			// build date info
			string dateStamp = GetAmzDate();

			// build request
			HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Delete, 
				string.Format("https://{0}.blob.core.windows.net/{1}?restype=container", account, name));
			request.Headers.Add("x-ms-date", dateStamp);

			// build authorization header
			string toSign = string.Format ("DELETE\n\n\n\nx-ms-date:{0}\n/{1}/{2}", dateStamp, account, name);
			SetAuthorization(request, toSign);

			// read response
			HttpResponseMessage response = await client.SendAsync(request);
			var result = await response.Content.ReadAsStringAsync();
			ProcessError(result);
		}
		/// <summary>
		/// Checks the bucket async.
		/// </summary>
		/// <returns>The bucket async.</returns>
		/// <param name="name">Bucket name.</param>
		public async Task CheckBucketAsync(string name) 
		{
			// build date info
			string dateStamp = GetAmzDate();

			// build request
			HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Head, 
				string.Format("https://{0}.blob.core.windows.net/{1}?restype=container", account, name));
			request.Headers.Add("x-ms-date", dateStamp);

			// build authorization header
			string toSign = string.Format ("HEAD\n\n\n\nx-ms-date:{0}\n/{1}/{2}", dateStamp, account, name);
			SetAuthorization(request, toSign);

			// read response
			HttpResponseMessage response = await client.SendAsync(request);
			var result = await response.Content.ReadAsStringAsync();
			// A HEAD response has no body, so ProcessError cannot see a failure here; the status
			// checks below report it.
			ProcessError(result);

			// analyze response
			if(response.StatusCode == HttpStatusCode.NotFound) 
				throw new AzureException("NoSuchBucket", string.Format("Bucket {0} was not found.", name));
			if(response.StatusCode == HttpStatusCode.Forbidden) 
				throw new AzureException("AccessDenied", string.Format("You don't have sufficient rights to use bucket {0}.", name));
		}
		/// <summary>
		/// Checks the object async.
		/// </summary>
		/// <returns>The object async.</returns>
		/// <param name="bucket">Bucket name.</param>
		/// <param name="name">Object name.</param>
		public async Task CheckObjectAsync(string bucket, string name) 
		{
			// check the whole object
			await CheckObjectAsync (bucket, name, 0, 0);
		}
		/// <summary>
		/// Checks the object async.
		/// </summary>
		/// <returns>The object async.</returns>
		/// <param name="bucket">Bucket.</param>
		/// <param name="name">Name.</param>
		/// <param name="from">From.</param>
		/// <param name="to">To.</param>
		public async Task CheckObjectAsync(string bucket, string name, long from, long to) 
		{
			// build date info
			string dateStamp = AzureBlobStorage.GetAmzDate();

			// build request
			HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Head, 
				string.Format("https://{0}.blob.core.windows.net/{1}/{2}",
					this.account, bucket, name));
			request.Headers.Add("x-ms-date", dateStamp);

			// build authorization header
			string toSign = string.Format ("HEAD\n\n\n\nx-ms-date:{0}\n/{1}/{2}/{3}",
				dateStamp, account, bucket, name);
			SetAuthorization(request, toSign);

			// check range
			if(to > from)
				request.Headers.Range = new RangeHeaderValue(from, to);

			// read response
			HttpResponseMessage response = await client.SendAsync(request);

			// analyze response
			if(response.StatusCode == HttpStatusCode.NotFound) 
				throw new AzureException("NoSuchObject", string.Format("Object {0} was not found.", name));
			if(response.StatusCode == HttpStatusCode.Forbidden) 
				throw new AzureException("AccessDenied", string.Format("You don't have sufficient rights to use object {0}.", name));
			if(response.StatusCode == HttpStatusCode.InternalServerError) 
				throw new AzureException("InternalServerError", string.Format("Internal server error. Please retry."));

			// get result
			string result = await response.Content.ReadAsStringAsync ();
			// Reached only when no listed status matched; any other failure surfaces only if the
			// body is an Error document.
			ProcessError(result);
		}
		/// <summary>
		/// Gets the object as stream async.
		/// </summary>
		/// <returns>The object as stream async.</returns>
		/// <param name="bucket">Bucket name.</param>
		/// <param name="name">Object name.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		public async Task<Stream> GetObjectAsStreamAsync(string bucket, string name, CancellationToken cancellationToken = new CancellationToken()) 
		{
			// read object binary data
			HttpContent content = await PrepareGetObjectAsync (bucket, name, 0, 0, cancellationToken);

			// return as stream
			Stream stream = await content.ReadAsStreamAsync ();
			// The caller owns the returned stream and disposes it to release the response.
			return stream;
		}
		/// <summary>
		/// Gets the object as stream async.
		/// </summary>
		/// <returns>The object as stream async.</returns>
		/// <param name="bucket">Bucket.</param>
		/// <param name="name">Name.</param>
		/// <param name="from">From.</param>
		/// <param name="to">To.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		public async Task<Stream> GetObjectAsStreamAsync(string bucket, string name, long from, long to, CancellationToken cancellationToken = new CancellationToken()) 
		{
			// read object binary data
			HttpContent content = await PrepareGetObjectAsync (bucket, name, from, to, cancellationToken);

			// return as stream
			Stream stream = await content.ReadAsStreamAsync ();
			return stream;
		}
		/// <summary>
		/// Gets the object as byte array async.
		/// </summary>
		/// <returns>The object as byte array async.</returns>
		/// <param name="bucket">Bucket name.</param>
		/// <param name="name">Object name.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		public async Task<byte[]> GetObjectAsByteArrayAsync(string bucket, string name, 
			CancellationToken cancellationToken = new CancellationToken())
		{
			// read object binary data
			HttpContent content = await PrepareGetObjectAsync (bucket, name, 0, 0, cancellationToken);

			// return as byte array
			byte[] bytes = await content.ReadAsByteArrayAsync ();
			return bytes;
		}
		/// <summary>
		/// Gets the object as string async.
		/// </summary>
		/// <returns>The object as string async.</returns>
		/// <param name="bucket">Bucket name.</param>
		/// <param name="name">Object name.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		public async Task<string> GetObjectAsStringAsync(string bucket, string name, 
			CancellationToken cancellationToken = new CancellationToken())
		{
			// read object binary data
			HttpContent content = await PrepareGetObjectAsync (bucket, name, 0, 0, cancellationToken);

			// return as string
			string str = await content.ReadAsStringAsync ();
			return str;
		}
		/// <summary>
		/// Lists the buckets async.
		/// </summary>
		/// <returns>The buckets async.</returns>
		public async Task<IEnumerable<string>> GetBucketsAsync()
		{
			// get list
			string date = AzureBlobStorage.GetAmzDate ();
			HttpRequestMessage request = new HttpRequestMessage (HttpMethod.Get, 
				string.Format ("https://{0}.blob.core.windows.net/?comp=list", account));
			request.Headers.Add("x-ms-date", date);

			// build authorization header
			string toSign = string.Format ("GET\n\n\n\nx-ms-date:{0}\n/{1}/?comp=list",
				date, account);
			SetAuthorization(request, toSign);

			// read bucket names
			// Note: it would be better to use a push stream here but WinPRT does not support XmlTextReader.AsyncReader.
			HttpResponseMessage response = await client.SendAsync(request);
			string result = await response.Content.ReadAsStringAsync ();
			ProcessError(result);

			// return result
			XDocument document = XDocument.Parse(result);

			// The query is lazy, so a Container without a Name element throws only when the caller
			// enumerates the result.
			return document.Descendants (XName.Get ("Container"))
				.Select (e => e.Element (XName.Get ("Name")).Value);
		}
		/// <summary>
		/// Lists the objects async.
		/// </summary>
		/// <returns>The objects async.</returns>
		/// <param name="bucket">Bucket name.</param>
		public async Task<IEnumerable<string>> ListObjectsAsync(string bucket)
		{
			// All pages are collected before returning, so memory grows with the number of blobs.
			List<string> objects = new List<string>();
			var enu = GetFileNamesAsyncEnumerator(bucket);
			while (await enu.Next()) {
				objects.Add(enu.Current);
			}
			return objects;
		}
		/// <summary>
		/// Creates the bucket.
		/// </summary>
		/// <returns>The bucket.</returns>
		/// <param name="name">Name.</param>
		/// <param name="acl">Acl.</param>
		public async Task CreateBucketAsync(string name, BucketAcl acl = null) 
		{
			string dateStamp = GetAmzDate();

			// build request
			HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Put, 
				string.Format("https://{0}.blob.core.windows.net/{1}?restype=container", account, name));
			request.Headers.Add("x-ms-date", dateStamp);
			request.Headers.Add("x-ms-version", "2014-02-14");
			string headers = string.Empty;
			if (acl != null) 
			{
				// x-ms-blob-public-access sorts before x-ms-date, so it goes ahead of it in the
				// canonical headers. Its value must match the header added next.
				headers = "x-ms-blob-public-access:" + acl + "\n";
				request.Headers.Add ("x-ms-blob-public-access", acl.ToString ());
			}

			// build authorization header
			string toSign = string.Format("PUT\n\n\n0\n\n\n\n\n\n\n\n\n{0}x-ms-date:{1}\nx-ms-version:2014-02-14\n/{2}/{3}\nrestype:container",
				headers, dateStamp, account, name);
			// The fourth field signs Content-Length 0 because the request carries no body.
			SetAuthorization(request, toSign);

			// read response
			HttpResponseMessage response = await client.SendAsync(request);
			var result = await response.Content.ReadAsStringAsync();
			ProcessError(result);
		}
		#endregion

		#region Shared access
		/// <summary>
		/// Gets the shared access signature of a bucket for a stored access policy.
		/// </summary>
		/// <returns>The signed url.</returns>
		/// <param name="bucketName">Bucket name.</param>
		/// <param name="policyId">Policy identifier.</param>
		public string GetSharedAccessSignature(string bucketName, string policyId)
		{
			// build signature info
			string resource = "c";
			// A null policyId signs an empty identifier, and the URL then carries an empty si
			// value.
			string identifier = policyId ?? string.Empty;
			string version = "2014-02-14";

			// sign
			string toSign = string.Format("\n\n\n/{0}/{1}\n{2}\n{3}\n\n\n\n\n", account, bucketName, identifier, version);
			// Permissions, start and expiry are left empty because they come from the stored
			// policy named by si. The trailing empty fields stand for the response-header
			// overrides.
			HMACSHA256 encryptor = new HMACSHA256(Convert.FromBase64String(accessKey));
			string signature = Convert.ToBase64String(encryptor.ComputeHash(Encoding.UTF8.GetBytes(toSign)));

			// return signed url
			return string.Format("https://{0}.blob.core.windows.net/{1}?sv={2}&sr={3}&sig={4}&si={5}",
				account, bucketName, version, resource, WebUtility.UrlEncode(signature), policyId);
		}
		/// <summary>
		/// Gets the shared access signature of an object for a stored access policy.
		/// </summary>
		/// <returns>The signed url.</returns>
		/// <param name="bucketName">Bucket name.</param>
		/// <param name="objectName">Object name.</param>
		/// <param name="policyId">Policy identifier.</param>
		public string GetSharedAccessSignature(string bucketName, string objectName, string policyId)
		{
			// build signature info
			string resource = "b";
			string identifier = policyId ?? string.Empty;
			string version = "2014-02-14";

			// sign
			string toSign = string.Format("{0}\n{1}\n{2}\n/{3}/{4}/{5}\n{6}\n{7}\n\n\n\n\n",
				string.Empty, string.Empty, string.Empty, account, bucketName, objectName, identifier, version);
			HMACSHA256 encryptor = new HMACSHA256(Convert.FromBase64String(accessKey));
			string signature = Convert.ToBase64String(encryptor.ComputeHash(Encoding.UTF8.GetBytes(toSign)));

			// return signed url
			return string.Format("https://{0}.blob.core.windows.net/{1}/{2}?sv={3}&sr={4}&sig={5}&si={6}",
				account, bucketName, objectName, version, resource, WebUtility.UrlEncode(signature), policyId);
		}
		/// <summary>
		/// Gets the shared access signature of a bucket for a period.
		/// </summary>
		/// <returns>The signed url.</returns>
		/// <param name="bucketName">Bucket name.</param>
		/// <param name="start">Start date.</param>
		/// <param name="end">End date.</param>
		/// <param name="permission">Permission.</param>
		public string GetSharedAccessSignature(string bucketName, DateTime start, DateTime end, Access permission)
		{
			// build signature info
			string startTime = start.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
			// Times are formatted in UTC with InvariantCulture, so the signed values equal the st
			// and se parameters once the service URL-decodes them.
			string endTime = end.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
			string resource = "c";
			string identifier = string.Empty;
			string version = "2014-02-14";

			// build permission list
			string perm = string.Empty;
			// Letters are appended in the fixed order r, w, d, l, and the same string is both
			// signed and sent as sp.
			if ((permission & Access.Read) != 0)
				perm += "r";
			if ((permission & Access.Write) != 0)
				perm += "w";
			if ((permission & Access.Delete) != 0)
				perm += "d";
			if ((permission & Access.List) != 0)
				perm += "l";

			// sign
			string toSign = string.Format("{0}\n{1}\n{2}\n/{3}/{4}\n{5}\n{6}\n\n\n\n\n",
				perm, startTime, endTime, account, bucketName, identifier, version);
			// Fields must appear in this order and match the query values exactly: sp, st, se,
			// canonical resource, si (empty here), then sv.
			HMACSHA256 encryptor = new HMACSHA256(Convert.FromBase64String(accessKey));
			string signature = Convert.ToBase64String(encryptor.ComputeHash(Encoding.UTF8.GetBytes(toSign)));

			// return signed url
			return string.Format("https://{0}.blob.core.windows.net/{1}?sv={2}&sr={3}&sig={4}&st={5}&se={6}&sp={7}",
				account, bucketName, version, resource, WebUtility.UrlEncode(signature),
				WebUtility.UrlEncode(startTime), WebUtility.UrlEncode(endTime), perm);
		}
		/// <summary>
		/// Gets the shared access signature of an object for a period.
		/// </summary>
		/// <returns>The signed url.</returns>
		/// <param name="bucketName">Bucket name.</param>
		/// <param name="objectName">Object name.</param>
		/// <param name="start">Start date.</param>
		/// <param name="end">End date.</param>
		/// <param name="permission">Permission.</param>
		public string GetSharedAccessSignature(string bucketName, string objectName, DateTime start, DateTime end, Access permission)
		{
			// build signature info
			string startTime = start.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
			string endTime = end.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
			string resource = "b";
			string identifier = string.Empty;
			string version = "2014-02-14";

			// build permission list
			string perm = string.Empty;
			// List does not apply to a single blob, so only r, w and d can appear.
			if ((permission & Access.Read) != 0)
				perm += "r";
			if ((permission & Access.Write) != 0)
				perm += "w";
			if ((permission & Access.Delete) != 0)
				perm += "d";

			// sign
			string toSign = string.Format("{0}\n{1}\n{2}\n/{3}/{4}/{5}\n{6}\n{7}\n\n\n\n\n",
				perm, startTime, endTime, account, bucketName, objectName, identifier, version);
			HMACSHA256 encryptor = new HMACSHA256(Convert.FromBase64String(accessKey));
			string signature = Convert.ToBase64String(encryptor.ComputeHash(Encoding.UTF8.GetBytes(toSign)));

			// return signed url
			return string.Format("https://{0}.blob.core.windows.net/{1}/{2}?sv={3}&sr={4}&sig={5}&st={6}&se={7}&sp={8}",
				account, bucketName, objectName, version, resource, WebUtility.UrlEncode(signature),
				WebUtility.UrlEncode(startTime), WebUtility.UrlEncode(endTime), perm);
		}
		/// <summary>
		/// Gets the url of an object.
		/// </summary>
		/// <returns>The url.</returns>
		/// <param name="bucket">Bucket name.</param>
		/// <param name="name">Object name.</param>
		public string GetUrl(string bucket, string name)
		{
			// The URL carries no signature.
			return string.Format("https://{0}.blob.core.windows.net/{1}/{2}", account, bucket, name);
		}
		#endregion

		#region Upload
		/// <summary>
		/// Puts the object async.
		/// </summary>
		/// <returns>The object async.</returns>
		/// <param name="bucket">Bucket name.</param>
		/// <param name="name">Object name.</param>
		/// <param name="data">Data to upload.</param>
		/// <param name="acl">Acl.</param>
		/// <param name="contentType">Content type.</param>
		/// <param name="progress">Progress action.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		/// <param name="maxRetry">Max retry.</param>
		public async Task PutObjectAsync(string bucket, string name, byte[] data, Acl acl = null, 
			string contentType = "binary/octet-stream", Action<long> progress = null,
			CancellationToken cancellationToken = new CancellationToken(), int maxRetry = 3)
		{
			// A MemoryStream is seekable, so the block size is derived from the array length.
			await PutObjectAsync(bucket, name, new MemoryStream(data), acl, contentType, progress
				, cancellationToken, maxRetry);
		}
		/// <summary>
		/// Puts the object async.
		/// </summary>
		/// <returns>The object async.</returns>
		/// <param name="bucket">Bucket name.</param>
		/// <param name="name">Object name.</param>
		/// <param name="stream">Stream of data to upload.</param>
		/// <param name="acl">Acl.</param>
		/// <param name="contentType">Content type.</param>
		/// <param name="progress">Progress action.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		/// <param name="maxRetry">Max retry.</param>
		public async Task PutObjectAsync(string bucket, string name, Stream stream, Acl acl = null, 
			string contentType = "binary/octet-stream", Action<long> progress = null,
			CancellationToken cancellationToken = new CancellationToken(), int maxRetry = 3)
		{
			await PutLargeObjectAsync(bucket, name, stream, acl, contentType, progress
				, cancellationToken, maxRetry);
		}
		/// <summary>
		/// Puts the object async.
		/// </summary>
		/// <returns>The object async.</returns>
		/// <param name="bucket">Bucket name.</param>
		/// <param name="name">Object name.</param>
		/// <param name="data">Data to  upload.</param>
		/// <param name="acl">Acl.</param>
		/// <param name="contentType">Content type.</param>
		/// <param name="progress">Progress action.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		/// <param name="maxRetry">Max retry.</param>
		public async Task PutObjectAsync(string bucket, string name, string data, Acl acl = null, 
			string contentType = "binary/octet-stream", Action<long> progress = null,
			CancellationToken cancellationToken = new CancellationToken(), int maxRetry = 3)
		{
			await PutObjectAsync (bucket, name, Encoding.UTF8.GetBytes (data),
				acl, contentType, progress, cancellationToken, maxRetry);
		}
		/// <summary>
		/// Puts the large object async.
		/// </summary>
		/// <returns>The large object async.</returns>
		/// <param name="bucket">Bucket name.</param>
		/// <param name="name">Object name.</param>
		/// <param name="stream">Stream of data.</param>
		/// <param name="acl">Acl.</param>
		/// <param name="contentType">Content type.</param>
		/// <param name="progress">Progress action.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		/// <param name="maxRetry">Max retry.</param>
		async Task PutLargeObjectAsync(string bucket, string name, Stream stream, Acl acl = null, 
			string contentType = "binary/octet-stream", Action<long> progress = null,
			CancellationToken cancellationToken = new CancellationToken(), int maxRetry = 3)
		{
			// create blocks
			// constant block sizes
			// check for block size
			long blockSize;
			// The block size keeps the block count at or under 50,000. A 10 GiB stream gives
			// 10,737,418,240 / 50,000 = 214,748 bytes per block, while anything under 65,536 ×
			// 50,000 = 3,276,800,000 bytes uses the 64 KiB floor.
			if (stream.CanSeek)
				blockSize = Math.Max (65536, stream.Length / 50000);
			else // a non-seekable stream cannot be measured, so default to max block size of azure.
				blockSize = 4 * 1024 * 1024;

			// push each block
			byte[] bytes = new byte[blockSize];
			// Captured once, so progress callbacks run on the caller's context rather than on
			// whatever thread resumes the loop.
			var context = SynchronizationContext.Current;
			int count = 0;
			long uploadedBytes = 0;
			while (true) {
				// Stays true until a block is accepted. A failed attempt leaves it set, so the
				// loop waits and rebuilds the request with a fresh date and signature.
				bool recalculateSignature = true;

				// The post-decrement in the checks below allows maxRetry retries after the first
				// try; with 3, a block is sent at most 4 times.
				int maximumRetries = maxRetry;

				// The same buffer is reused for every block. A read may return fewer bytes than
				// the buffer holds, and only bytesRead bytes are sent.
				int bytesRead = await stream.ReadAsync(bytes, 0, bytes.Length, cancellationToken);

				//If the stream has been emptied, break out of the loop.
				if (bytesRead == 0) break;

				//Continuously retry the request until MaximumRetries reached.
				while (true)
				{
					try
					{
						// build date info
						string dateStamp = AzureBlobStorage.GetAmzDate();

						// build request
						HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Put, 
							string.Format("https://{0}.blob.core.windows.net/{1}/{2}?comp=block&blockid={3}",
								this.account, bucket, name, Uri.EscapeDataString(Convert.ToBase64String(Encoding.UTF8.GetBytes(count.ToString("D5"))))));
						request.Headers.Add("x-ms-date", dateStamp);
						string headers = string.Empty;

						// build authorization header
						string toSign = string.Format ("PUT\n\n{0}\n\n{1}x-ms-date:{2}\n/{3}/{4}/{5}?comp=block",
							contentType, headers, dateStamp, account, bucket, name);
						// The signed string puts contentType in the Content-Type slot, so the
						// header set next must carry the same value.
						request.Content = new ByteArrayContent (bytes, 0, bytesRead);
						request.Content.Headers.ContentType = new MediaTypeHeaderValue (contentType);
						SetAuthorization(request, toSign);

						// read response
						HttpResponseMessage response = await client.SendAsync(request, cancellationToken);
						var result = await response.Content.ReadAsStringAsync();
						// An Error document throws AzureException, which neither catch below
						// handles, so it is never retried.
						ProcessError(result);

						// count uploaded bytes
						uploadedBytes += bytesRead;
						// count advances only after a block is accepted, so ids stay contiguous
						// from 0 and match the list built in CompleteMultipartUploadAsync. Ids are
						// the base64 of count padded to five digits (7 gives "00007"), so all ids
						// up to 99999 have equal length.
						count++;
						if (progress != null) {
							// Copied so that later blocks cannot change the value a posted
							// callback reports.
							var capture = uploadedBytes;
							if (context != null) {
								context.Post((b) => progress(capture), null);
							} else
								progress(capture);
						}
						recalculateSignature = false;
					}
					catch (WebException e)
					{
						// A cancelled request is turned into a cancellation and not retried.
						if (e.Status == WebExceptionStatus.RequestCanceled)
							throw new TaskCanceledException();
						if (maximumRetries-- == 0)
						{
							throw;
						}
					}
					catch (HttpRequestException)
					{
						if (maximumRetries-- == 0)
						{
							throw;
						}
					}

					if (recalculateSignature)
					{
						// Waits 50 to 249 ms before retrying; the token can cancel the wait.
						await Task.Delay(50 + random.Next(200), cancellationToken);
					}
					else
						break;
				}
			}

			// The commit retries the same way, with its own counter.
			int rmaximumRetries = maxRetry;
			while (true)
			{
				try
				{
					// Commits blocks 0 to count - 1 in upload order; an empty stream commits zero
					// blocks.
					await CompleteMultipartUploadAsync(bucket, name, count, cancellationToken);
					break;
				}
				catch (WebException e)
				{
					if (e.Status == WebExceptionStatus.RequestCanceled)
						throw new TaskCanceledException();
					if (rmaximumRetries-- == 0)
					{
						throw;
					}
				}
				catch (HttpRequestException)
				{
					if (rmaximumRetries-- == 0)
					{
						throw;
					}
				}

				await Task.Delay(50 + random.Next(200), cancellationToken);
			}
		}
		static Random random = new Random ();
		async Task CompleteMultipartUploadAsync(string bucket, string name, int partCount, CancellationToken cancellationToken = new CancellationToken()) 
		{
			// build date info
			string dateStamp = AzureBlobStorage.GetAmzDate();

			// build request
			HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Put, 
				string.Format("https://{0}.blob.core.windows.net/{1}/{2}?comp=blocklist",
					this.account, bucket, name));
			request.Headers.Add("x-ms-date", dateStamp);
			request.Headers.Add("x-ms-version", "2014-02-14");
			StringBuilder content = new StringBuilder();
			content.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<BlockList>");
			for(int i = 0; i < partCount; i++) 
			{
				content.Append("<Latest>");
				// Must use the same id encoding as the block upload, or the listed ids will not
				// match the uploaded blocks.
				content.Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(i.ToString("D5"))));
				content.Append("</Latest>");
			}
			content.Append("</BlockList>");
			request.Content = new StringContent (content.ToString ());
			string toSign = string.Format ("PUT\n\n\n{0}\n\ntext/plain; charset=utf-8\n\n\n\n\n\n\nx-ms-date:{1}\nx-ms-version:2014-02-14\n/{2}/{3}/{4}\ncomp:blocklist",
				content.Length, dateStamp, account, bucket, name);
			// content.Length counts characters. The XML holds only ASCII tags and base64, so it
			// equals the UTF-8 byte length that StringContent sends with type text/plain;
			// charset=utf-8.
			SetAuthorization(request, toSign);

			// send request
			HttpResponseMessage response = await client.SendAsync(request, cancellationToken);
			string result = await response.Content.ReadAsStringAsync ();
			ProcessError(result);
		}
		#endregion

		#region Tools
		internal static string GetAmzDate()
		{
			DateTime now = DateTime.UtcNow;
			// The fields are copied from UtcNow, so the string shows UTC time; GMT is a literal
			// suffix and formatting performs no conversion. InvariantCulture keeps English day and
			// month names whatever the thread culture.
			return new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, now.Millisecond, DateTimeKind.Local)
				.ToString("ddd, dd MMM yyyy HH:mm:ss \\G\\M\\T", CultureInfo.InvariantCulture);
		}
		/// <summary>
		/// Decodes accessKey on every call; a key that is not base64 throws FormatException here.
		/// </summary>
		string GetAuthorization (string toSign)
		{
			// get signature
			HMACSHA256 encryptor = new HMACSHA256(Convert.FromBase64String (accessKey));
			byte[] hash = encryptor.ComputeHash(Encoding.UTF8.GetBytes(toSign));

			// return formatted signature
			return "SharedKey " + account + ":" + Convert.ToBase64String(hash);
		}
		void SetAuthorization (HttpRequestMessage request, string toSign)
		{
			try
			{
				request.Headers.Add("Authorization", GetAuthorization (toSign));
			}
			catch (FormatException)
			{
				// Replaces the FormatException raised while decoding the key.
				throw new Exception("Format - Invalid key format.");
			}
		}
		async Task<FileList> GetFileListAsync(string bucket, string marker = null)
		{
			// get list
			string date = AzureBlobStorage.GetAmzDate ();
			HttpRequestMessage request = new HttpRequestMessage (HttpMethod.Get, 
				string.Format ("https://{0}.blob.core.windows.net/{1}?restype=container&comp=list", account, bucket) + (marker == null ? "" : "&marker=" + Uri.EscapeDataString(marker)));
			request.Headers.Add("x-ms-date", date);

			// build authorization header
			string toSign = string.Format ("GET\n\n\n\nx-ms-date:{0}\n/{1}/{2}?comp=list",
				date, account, bucket);
			SetAuthorization(request, toSign);

			// read objetc names
			// Note: it would be better to use a push stream here but WinPRT does not support XmlTextReader.AsyncReader.
			HttpResponseMessage response = await client.SendAsync(request);
			string result = await response.Content.ReadAsStringAsync ();
			ProcessError(result);

			// return result
			XDocument document = XDocument.Parse(result);
			// An empty or missing NextMarker becomes null, which ends paging in the enumerator.
			string nextMarker = (string)document.Root.Element (XName.Get ("NextMarker"));
			FileList list = new FileList() { items = document.Descendants (XName.Get ("Blob")).Select (e => e.Element (XName.Get ("Name")).Value).ToArray(),
				nextLink = string.IsNullOrEmpty (nextMarker) ? null : nextMarker };

			return list;
		}
		/// <summary>
		/// Gets the async enumerator.
		/// </summary>
		/// <returns>The async enumerator.</returns>
		/// <param name="bucket">Bucket name.</param>
		public FileNamesAsyncEnumerator GetFileNamesAsyncEnumerator(string bucket)
		{
			return new FileNamesAsyncEnumerator(this, bucket);
		}
		class FileList
		{
			public string[] items { get; set;}
			public string nextLink { get; set; }
		}
		static void ProcessError(string result)
		{
			// check if there is an error message
			if (!string.IsNullOrEmpty (result)) 
			{
				// Any non-empty body is parsed as XML, so a body that is not XML throws
				// XmlException instead. Only a root Error element raises AzureException, and it
				// must have Code and Message children.
				XElement error = XDocument.Parse (result).Element ("Error");
				if (error != null)
					throw new AzureException (error.Element ("Code").Value, error.Element ("Message").Value);
			}
		}
		async Task<HttpContent> PrepareGetObjectAsync (string bucket, string name, long from, long to, CancellationToken cancellationToken)
		{
			// build date info
			string dateStamp = AzureBlobStorage.GetAmzDate();

			// build request
			HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, 
											string.Format("https://{0}.blob.core.windows.net/{1}/{2}", account, bucket, name));
			request.Headers.Add("x-ms-date", dateStamp);

			// build authorization header
			string toSign = string.Format ("GET\n\n\n\nx-ms-date:{0}\n/{1}/{2}/{3}",
				dateStamp, account, bucket, name);
			SetAuthorization(request, toSign);

			// check range
			if(to > from)
				request.Headers.Range = new RangeHeaderValue(from, to);

			// read response
			HttpResponseMessage response = await client.SendAsync(request, cancellationToken);

			// analyze response
			if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.PartialContent)
			{
				string result = await response.Content.ReadAsStringAsync ();
				ProcessError (result);
				// Reached when the body was empty or held no Error element.
				throw new Exception ();
			}

			// The content is returned undisposed; the caller reads it and owns its lifetime.
			return response.Content;
		}
		/// <summary>
		/// Current is valid only after Next has returned true.
		/// </summary>
		public class FileNamesAsyncEnumerator : IAsyncEnumerator<string>
		{
			string bucket;
			AzureBlobStorage drive;
			FileList list;
			int index;

			public FileNamesAsyncEnumerator(AzureBlobStorage drive, string bucket)
			{
				this.drive = drive;
				this.bucket = bucket;
			}

			public async Task<bool> Next()
			{
				if (list == null)
				{
					list = await drive.GetFileListAsync(bucket);
					// The first call loads the first page, with index at 0.
					return list.items.Length > 0;
				}

				index++;
				if (index < list.items.Length) return true;

				// Paging stops once no marker remains.
				if (list.nextLink == null) return false;

				// with Azure, we have to load all file names before
				// we can push them (on some platforms, we could push
				// the file names as soon as we have the request response
				// and keep loading them togenther but Azure  interface
				// has been optimized towards web applications)
				index = 0;
				list = await drive.GetFileListAsync(bucket, list.nextLink);
				// An empty page returns false and ends the enumeration.
				return list.items.Length > 0;
			}

			public string Current
			{
				// Before the first Next, list is null and this throws.
				get { return list.items[index]; }
			}
		}
		#endregion
	}
}
