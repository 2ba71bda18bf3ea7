/*
 * Wraps the Aliyun OSS client for bucket creation and listing, object listing, upload, download,
 * delete and a version lookup over keys that share a prefix. Every method builds its own OssClient
 * from the endpoint and key fields, so no client is shared between calls and they can run in any
 * order. Listing methods page through results 100 keys at a time, passing each page's NextMarker
 * back as the next Marker. Upload and download forward the SDK's progress events to an optional
 * callback as (transferred bytes, total bytes).
 */
using Aliyun.OSS;
using System;
using System.IO;

namespace osshelper
{
    public class OSSHelper
    {
        /// <summary>
        /// Read once when the type is initialized, with a fixed fallback when OSS_ENDPOINT is
        /// unset; changing the variable later has no effect.
        /// </summary>
        private static readonly string ENDPOINT = Environment.GetEnvironmentVariable("OSS_ENDPOINT") ?? "https://oss-cn-beijing.aliyuncs.com";
        private const string ACCESSKEYID = "YOUR_ACCESS_KEY_ID";
        private const string ACCESSKEYSECRET = "YOUR_ACCESS_KEY_SECRET";

        /// <summary>
        /// 判断文件版本
        /// </summary>
        /// <param name="bucketName"></param>
        /// <param name="file"></param>
        /// <param name="compareFunc"></param>
        /// <param name="lastFile">比对失败时,返回比他大的文件</param>
        /// <returns></returns>
        public static bool CheckVersion(string bucketName, string file, Func<string, string, bool> compareFunc, out string lastFile)
        {
            // If no listed key is accepted, including when the prefix matches nothing, the method
            // returns false and lastFile stays empty.
            bool flag = false;
            lastFile = string.Empty;
            OssClient ossClient = new OssClient(ENDPOINT, ACCESSKEYID, ACCESSKEYSECRET);
            string nextMarker = string.Empty;
            ObjectListing result;
            // The prefix is the text before the first space, for example "app 1.2.zip" gives
            // "app"; a name without a space is used whole as the prefix.
            string root = file.Split(' ')[0];
            do
            {
                ListObjectsRequest listObjectsRequest = new ListObjectsRequest(bucketName)
                {
                    Marker = nextMarker,
                    MaxKeys = 100,
                    Prefix = root
                };
                result = ossClient.ListObjects(listObjectsRequest);
                foreach (OssObjectSummary summary in result.ObjectSummaries)
                {
                    // compareFunc(current, candidate) decides whether the candidate replaces the
                    // current best. Because file is overwritten below, each later key is compared
                    // against the latest accepted key rather than the original name, so lastFile
                    // ends as the last key accepted across all pages.
                    if (compareFunc.Invoke(file, summary.Key))
                    {
                        flag = true;
                        lastFile = summary.Key;
                        file = lastFile;
                    }
                }
                // Paging ends when the service reports the listing is no longer truncated.
                nextMarker = result.NextMarker;
            }
            while (result.IsTruncated);

            return flag;
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="bucketName"></param>
        /// <param name="fileName"></param>
        /// <param name="saveFile"></param>
        public static void DownloadFile(string bucketName, string fileName, string saveFile, Action<long, long> progress = null)
        {
            var ossClient = new OssClient(ENDPOINT, ACCESSKEYID, ACCESSKEYSECRET);
            GetObjectRequest getObjectRequest = new GetObjectRequest(bucketName, fileName);
            // Attached before GetObject so progress fires during the transfer; a null callback is
            // skipped by the null-conditional call.
            getObjectRequest.StreamTransferProgress += (sender, args) => progress?.Invoke(args.TransferredBytes, args.TotalBytes); ;
            var ossObject = ossClient.GetObject(getObjectRequest);
            using (Stream stream = ossObject.Content)
            {
                byte[] buffer = new byte[4 * 1024];
                int length = 0;
                // FileMode.Create makes a new file or truncates an existing one at saveFile.
                var fileStream = File.Open(saveFile, FileMode.Create);
                // Copies in 4 KB chunks until Read returns 0 at the end of the object stream.
                while ((length = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    fileStream.Write(buffer, 0, length);
                }
                fileStream.Close();
            }
        }

        /// <summary>
        /// 创建存储空间
        /// </summary>
        /// <param name="bucketName"></param>
        public static void CreateBucket(string bucketName)
        {
            OssClient ossClient = new OssClient(ENDPOINT, ACCESSKEYID, ACCESSKEYSECRET);
            var createBucketRequest = new CreateBucketRequest(bucketName)
            {
                //指定存储空间访问权限为公共读
                ACL = CannedAccessControlList.PublicRead,
                //指定存储空间的冗余类型为同城冗余
                DataRedundancyType = DataRedundancyType.ZRS
            };
            // The bucket name must be available on the service; the request carries only the ACL
            // and redundancy settings above.
            ossClient.CreateBucket(createBucketRequest);
        }

        /// <summary>
        /// 获取存储空间列表
        /// </summary>
        public static void GetListBuckets(Action<string, string, string, DateTime> listBuckets = null)
        {
            OssClient ossClient = new OssClient(ENDPOINT, ACCESSKEYID, ACCESSKEYSECRET);
            var listBucketRequest = ossClient.ListBuckets();
            foreach (var bucket in listBucketRequest)
            {
                // With a null callback the buckets are still fetched but nothing is reported.
                listBuckets?.Invoke(bucket.Name, bucket.Location, bucket.Owner.DisplayName, bucket.CreationDate);
            }
        }

        /// <summary>
        /// 查询Bucket指定目录下的文件
        /// </summary>
        /// <param name="root">用于表示查询bucket指定目录下的文件，传空字符串表示扫描bucket下的所有文件 </param>
        public static void GetListFiles(string bucketName, string root = "", Action<string, long, DateTime> listFile = null)
        {
            OssClient ossClient = new OssClient(ENDPOINT, ACCESSKEYID, ACCESSKEYSECRET);
            string nextMarker = string.Empty;
            ObjectListing result;
            do
            {
                // An empty root lists the whole bucket; each object is reported with its key, size
                // in bytes and last-modified time.
                ListObjectsRequest listObjectsRequest = new ListObjectsRequest(bucketName)
                {
                    Marker = nextMarker,
                    MaxKeys = 100,
                    Prefix = root
                };
                result = ossClient.ListObjects(listObjectsRequest);
                foreach (var summary in result.ObjectSummaries)
                {
                    listFile?.Invoke(summary.Key, summary.Size, summary.LastModified);
                }
                nextMarker = result.NextMarker;
            } while (result.IsTruncated);
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="bucketName"></param>
        /// <param name="filePath"></param>
        public static void UploadFile(string bucketName, string filePath, string remotePath = "", Action<long, long> progress = null)
        {
            OssClient ossClient = new OssClient(ENDPOINT, ACCESSKEYID, ACCESSKEYSECRET);
            // The local file must already exist; the stream stays open until PutObject returns.
            using (var fileStream = File.Open(filePath, FileMode.Open))
            {
                // Key examples for local file "a.txt": empty or whitespace remotePath gives
                // "a.txt", "docs" and "docs/" both give "docs/a.txt".
                if (string.IsNullOrWhiteSpace(remotePath))
                {
                    remotePath = Path.GetFileName(filePath);
                }
                else
                {
                    if (!remotePath.EndsWith("/"))
                    {
                        remotePath += "/";
                    }
                    remotePath += Path.GetFileName(filePath);
                }
                var putObjectRequest = new Aliyun.OSS.PutObjectRequest(bucketName, remotePath,
                fileStream);
                putObjectRequest.StreamTransferProgress += (sender, args) => progress?.Invoke(args.TransferredBytes, args.TotalBytes);
                ossClient.PutObject(putObjectRequest);
            }
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="bucketName"></param>
        /// <param name="fileName"></param>
        public static void DeleteFile(string bucketName, string fileName)
        {
            var ossClient = new OssClient(ENDPOINT, ACCESSKEYID, ACCESSKEYSECRET);
            // Removes the single object whose key matches fileName exactly.
            ossClient.DeleteObject(bucketName, fileName);
        }

    }
}
