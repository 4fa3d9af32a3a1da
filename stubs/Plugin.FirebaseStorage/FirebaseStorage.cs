// Stands in for Plugin.FirebaseStorage: bytes kept in memory by path; a download URL is the file:// URL of a copy.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Plugin.FirebaseStorage
{
    public static class CrossFirebaseStorage
    {
        public static IFirebaseStorage Current { get; } = new Storage();
    }

    public interface IFirebaseStorage { IStorage Instance { get; } }

    public interface IStorage { IStorageReference RootReference { get; } }

    public interface IStorageReference
    {
        IStorageReference Child(string path);
        Task PutStreamAsync(Stream stream);
        Task<Uri> GetDownloadUrlAsync();
    }

    sealed class Storage : IFirebaseStorage, IStorage
    {
        public IStorage Instance => this;
        public IStorageReference RootReference { get; } = new Reference("");
    }

    sealed class Reference : IStorageReference
    {
        static readonly Dictionary<string, byte[]> Objects = new Dictionary<string, byte[]>();
        readonly string path;

        internal Reference(string path) { this.path = path; }

        public IStorageReference Child(string path) => new Reference(this.path == "" ? path : this.path + "/" + path);

        public async Task PutStreamAsync(Stream stream)
        {
            var bytes = new MemoryStream();
            await stream.CopyToAsync(bytes);
            lock (Objects) Objects[path] = bytes.ToArray();
        }

        // Each call writes a fresh copy under its own folder, so a new upload never shows an old picture.
        public async Task<Uri> GetDownloadUrlAsync()
        {
            byte[] bytes;
            lock (Objects)
                if (!Objects.TryGetValue(path, out bytes))
                    throw new FileNotFoundException("No object at " + path);
            var file = Path.Combine(Path.GetTempPath(), "firebase-storage", Guid.NewGuid().ToString("N"), path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, bytes);
            return new Uri(file);
        }
    }
}
