// Stand-in for the Aliyun OSS object-storage SDK and its server, which can't be had here.
// It keeps only the types and members that osshelper calls and does their work on a
// local folder: the endpoint names the folder, each bucket is a subfolder and each object a
// file at its key ("docs/a.txt" is the file docs/a.txt inside the bucket's folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Aliyun.OSS
{
    public class OssClient
    {
        private readonly string root;

        /// <summary>
        /// The endpoint is taken as a local folder and both credentials are ignored, whereas the
        /// SDK's client signs its requests with them and sends them to the endpoint's URL.
        /// </summary>
        public OssClient(string endpoint, string accessKeyId, string accessKeySecret)
        {
            root = endpoint;
        }

        /// <summary>
        /// A missing bucket throws DirectoryNotFoundException here and a missing object
        /// FileNotFoundException, where the SDK throws OssException with the service's error code.
        /// </summary>
        private string BucketPath(string bucketName)
        {
            var path = Path.Combine(root, bucketName);
            if (!Directory.Exists(path))
                throw new DirectoryNotFoundException("No such bucket: " + bucketName);
            return path;
        }

        private string ObjectPath(string bucketName, string key)
        {
            return Path.Combine(BucketPath(bucketName), key.Replace('/', Path.DirectorySeparatorChar));
        }

        /// <summary>
        /// Keys that start with Prefix and come after Marker, in key order, at most MaxKeys of
        /// them; NextMarker is the last key returned and IsTruncated tells that more remain.
        /// </summary>
        public ObjectListing ListObjects(ListObjectsRequest request)
        {
            var bucket = BucketPath(request.BucketName);
            var prefix = request.Prefix ?? string.Empty;
            var marker = request.Marker ?? string.Empty;
            var keys = Directory.GetFiles(bucket, "*", SearchOption.AllDirectories)
                .Select(f => f.Substring(bucket.Length + 1).Replace(Path.DirectorySeparatorChar, '/'))
                .Where(k => k.StartsWith(prefix, StringComparison.Ordinal) && string.CompareOrdinal(k, marker) > 0)
                .OrderBy(k => k, StringComparer.Ordinal)
                .ToList();
            var page = keys.Take(request.MaxKeys ?? 1000).ToList();
            return new ObjectListing
            {
                ObjectSummaries = page.Select(k =>
                {
                    var info = new FileInfo(ObjectPath(request.BucketName, k));
                    return new OssObjectSummary { Key = k, Size = info.Length, LastModified = info.LastWriteTime };
                }).ToList(),
                NextMarker = page.Count > 0 ? page[page.Count - 1] : marker,
                IsTruncated = keys.Count > page.Count
            };
        }

        /// <summary>
        /// The content is read from the object's file; StreamTransferProgress is raised as the
        /// caller reads it.
        /// </summary>
        public OssObject GetObject(GetObjectRequest request)
        {
            var file = File.OpenRead(ObjectPath(request.BucketName, request.Key));
            return new OssObject { Content = new ProgressStream(file, file.Length, request.RaiseProgress) };
        }

        public void PutObject(PutObjectRequest request)
        {
            var path = ObjectPath(request.BucketName, request.Key);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var total = request.Content.CanSeek ? request.Content.Length - request.Content.Position : -1;
            using (var file = new ProgressStream(File.Create(path), total, request.RaiseProgress))
            {
                request.Content.CopyTo(file);
            }
        }

        public void DeleteObject(string bucketName, string key)
        {
            File.Delete(ObjectPath(bucketName, key));
        }

        /// <summary>
        /// ACL and DataRedundancyType are not applied, while the SDK sends both with the create
        /// request; an existing folder makes this a no-op.
        /// </summary>
        public void CreateBucket(CreateBucketRequest request)
        {
            Directory.CreateDirectory(Path.Combine(root, request.BucketName));
        }

        /// <summary>
        /// Location is the root folder and the owner is the local user name, where the SDK reports
        /// the bucket's region and its account owner.
        /// </summary>
        public IEnumerable<Bucket> ListBuckets()
        {
            return Directory.GetDirectories(root).OrderBy(d => d, StringComparer.Ordinal).Select(d => new Bucket
            {
                Name = Path.GetFileName(d),
                Location = root,
                Owner = new Owner { DisplayName = Environment.UserName },
                CreationDate = Directory.GetCreationTime(d)
            }).ToList();
        }
    }

    public class ListObjectsRequest
    {
        public ListObjectsRequest(string bucketName) { BucketName = bucketName; }
        public string BucketName { get; }
        public string Prefix { get; set; }
        public string Marker { get; set; }
        public int? MaxKeys { get; set; }
    }

    public class ObjectListing
    {
        public IEnumerable<OssObjectSummary> ObjectSummaries { get; set; }
        public string NextMarker { get; set; }
        public bool IsTruncated { get; set; }
    }

    public class OssObjectSummary
    {
        public string Key { get; set; }
        public long Size { get; set; }
        public DateTime LastModified { get; set; }
    }

    public class GetObjectRequest
    {
        public GetObjectRequest(string bucketName, string key) { BucketName = bucketName; Key = key; }
        public string BucketName { get; }
        public string Key { get; }
        public event EventHandler<StreamTransferProgressArgs> StreamTransferProgress;
        internal void RaiseProgress(StreamTransferProgressArgs args) { StreamTransferProgress?.Invoke(this, args); }
    }

    public class PutObjectRequest
    {
        public PutObjectRequest(string bucketName, string key, Stream content) { BucketName = bucketName; Key = key; Content = content; }
        public string BucketName { get; }
        public string Key { get; }
        public Stream Content { get; }
        public event EventHandler<StreamTransferProgressArgs> StreamTransferProgress;
        internal void RaiseProgress(StreamTransferProgressArgs args) { StreamTransferProgress?.Invoke(this, args); }
    }

    public class OssObject
    {
        public Stream Content { get; set; }
    }

    public class StreamTransferProgressArgs : EventArgs
    {
        public StreamTransferProgressArgs(long transferredBytes, long totalBytes) { TransferredBytes = transferredBytes; TotalBytes = totalBytes; }
        public long TransferredBytes { get; }
        public long TotalBytes { get; }
    }

    public enum CannedAccessControlList { PublicRead }

    public enum DataRedundancyType { ZRS }

    public class CreateBucketRequest
    {
        public CreateBucketRequest(string bucketName) { BucketName = bucketName; }
        public string BucketName { get; }
        public CannedAccessControlList ACL { get; set; }
        public DataRedundancyType DataRedundancyType { get; set; }
    }

    public class Bucket
    {
        public string Name { get; set; }
        public string Location { get; set; }
        public Owner Owner { get; set; }
        public DateTime CreationDate { get; set; }
    }

    public class Owner
    {
        public string DisplayName { get; set; }
    }

    /// <summary>
    /// Counts the bytes read from or written to the inner stream and reports each step.
    /// </summary>
    internal class ProgressStream : Stream
    {
        private readonly Stream inner;
        private readonly long total;
        private readonly Action<StreamTransferProgressArgs> progress;
        private long transferred;

        public ProgressStream(Stream inner, long total, Action<StreamTransferProgressArgs> progress)
        {
            this.inner = inner;
            this.total = total;
            this.progress = progress;
        }

        private void Step(int count)
        {
            if (count <= 0) return;
            transferred += count;
            progress(new StreamTransferProgressArgs(transferred, total < 0 ? transferred : total));
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            var read = inner.Read(buffer, offset, count);
            Step(read);
            return read;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            inner.Write(buffer, offset, count);
            Step(count);
        }

        public override bool CanRead => inner.CanRead;
        public override bool CanSeek => false;
        public override bool CanWrite => inner.CanWrite;
        public override long Length => inner.Length;
        public override long Position { get => inner.Position; set => throw new NotSupportedException(); }
        public override void Flush() => inner.Flush();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            if (disposing) inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
