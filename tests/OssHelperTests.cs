/*
 * Tests OSSHelper against a store whose buckets are folders under Setup.StoreRoot. Objects are
 * created as plain files and read back through GetListFiles. Each test uses a bucket with a fresh
 * random name, so tests never see each other's objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using osshelper;
using Xunit;

namespace Tests
{
    public class OssHelperTests
    {
        static readonly string Root = Setup.StoreRoot;

        static string NewBucket()
        {
            // A random name keeps the objects of different tests apart.
            var bucket = "b" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(Path.Combine(Root, bucket));
            return bucket;
        }

        static List<string> Keys(string bucket)
        {
            var keys = new List<string>();
            // Gathers every listed key through the callback, in listing order, using an empty
            // prefix.
            OSSHelper.GetListFiles(bucket, "", (key, size, modified) => keys.Add(key));
            return keys;
        }

        [Fact]
        public void DownloadFile_CopiesTheObjectAndReportsProgressUpToTheTotal()
        {
            var bucket = NewBucket();
            var content = Enumerable.Range(0, 10000).Select(i => (byte)i).ToArray();
            File.WriteAllBytes(Path.Combine(Root, bucket, "fw.bin"), content);
            var save = Path.Combine(Mono.NewFolder(), "fw.bin");
            var steps = new List<(long read, long total)>();

            OSSHelper.DownloadFile(bucket, "fw.bin", save, (read, total) => steps.Add((read, total)));

            Assert.Equal(content, File.ReadAllBytes(save));
            // More than one progress report shows the download reports as it goes. The last report
            // reaches the full 10000 bytes.
            Assert.True(steps.Count > 1);
            Assert.Equal((10000L, 10000L), steps.Last());
        }

        [Theory]
        [InlineData(null, "notes.txt")]
        [InlineData("docs", "docs/notes.txt")]
        [InlineData("docs/", "docs/notes.txt")]
        public void UploadFile_KeyIsTheFileNameUnderRemotePath(string remotePath, string key)
        {
            var bucket = NewBucket();
            var file = Path.Combine(Mono.NewFolder(), "notes.txt");
            File.WriteAllText(file, "hello");
            long last = 0;

            OSSHelper.UploadFile(bucket, file, remotePath, (sent, total) => last = sent);

            Assert.Equal(new[] { key }, Keys(bucket));
            // The last progress report equals the 5 bytes of hello.
            Assert.Equal(5, last);
        }

        [Fact]
        public void GetListFiles_PagesPastAHundredKeys()
        {
            var bucket = NewBucket();
            // Zero-padded names list in numeric order, so all 150 keys can be compared in
            // sequence.
            var names = Enumerable.Range(0, 150).Select(i => $"k{i:000}").ToList();
            foreach (var name in names)
                File.WriteAllText(Path.Combine(Root, bucket, name), name);

            Assert.Equal(names, Keys(bucket));
        }

        [Fact]
        public void CreateBucket_IsListedByGetListBuckets()
        {
            var bucket = "n" + Guid.NewGuid().ToString("N");
            var names = new List<string>();

            OSSHelper.CreateBucket(bucket);
            // Bucket names are gathered from the callback's first argument.
            OSSHelper.GetListBuckets((name, location, owner, created) => names.Add(name));

            Assert.Contains(bucket, names);
        }

        [Fact]
        public void DeleteFile_RemovesOnlyThatObject()
        {
            var bucket = NewBucket();
            File.WriteAllText(Path.Combine(Root, bucket, "a"), "a");
            File.WriteAllText(Path.Combine(Root, bucket, "b"), "b");

            OSSHelper.DeleteFile(bucket, "a");

            // Only b remains after the delete.
            Assert.Equal(new[] { "b" }, Keys(bucket));
        }
    }
}
