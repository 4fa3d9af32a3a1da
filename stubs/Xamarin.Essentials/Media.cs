// Stand-in for Xamarin.Essentials' Permissions, MediaPicker and Screenshot: the camera is granted, pictures come from a file, screenshots are blank.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message) { }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message) : base(message) { }
    }

    public static class Permissions
    {
        public abstract class BasePermission { }
        public class Camera : BasePermission { }

        /// <summary>
        /// Every permission is granted at once without asking, where Xamarin.Essentials reports or
        /// requests the device's actual status.
        /// </summary>
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            Task.FromResult(PermissionStatus.Granted);

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
            Task.FromResult(PermissionStatus.Granted);
    }

    public class FileResult
    {
        public FileResult(string fullPath) => FullPath = fullPath;
        public string FullPath { get; }
        public string FileName => Path.GetFileName(FullPath);
        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public static class MediaPicker
    {
        /// <summary>
        /// No picker or camera appears: both calls return the file named by DEVICE_CAMERA_PICTURE,
        /// or null when it is unset, as Xamarin.Essentials does when the user cancels.
        /// </summary>
        static Task<FileResult> Picture()
        {
            var path = Environment.GetEnvironmentVariable("DEVICE_CAMERA_PICTURE");
            return Task.FromResult(string.IsNullOrEmpty(path) ? null : new FileResult(path));
        }

        public static Task<FileResult> PickPhotoAsync() => Picture();
        public static Task<FileResult> CapturePhotoAsync() => Picture();
    }

    public class ScreenshotResult
    {
        const int Width = 36, Height = 64;

        // A white RGB PNG: signature, IHDR, one zlib-compressed IDAT, IEND.
        public Task<Stream> OpenReadAsync()
        {
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            Chunk(png, "IHDR", BigEndian(Width).Concat(BigEndian(Height)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
            var row = Enumerable.Repeat((byte)255, 1 + 3 * Width).ToArray();
            row[0] = 0; // filter: none
            var raw = Enumerable.Range(0, Height).SelectMany(_ => row).ToArray();
            var zlib = new MemoryStream();
            zlib.Write(new byte[] { 0x78, 0x9C }, 0, 2);
            using (var deflate = new DeflateStream(zlib, CompressionMode.Compress, true)) deflate.Write(raw, 0, raw.Length);
            uint a = 1, b = 0;
            foreach (var x in raw) { a = (a + x) % 65521; b = (b + a) % 65521; }
            zlib.Write(BigEndian((int)(b << 16 | a)), 0, 4);
            Chunk(png, "IDAT", zlib.ToArray());
            Chunk(png, "IEND", new byte[0]);
            png.Position = 0;
            return Task.FromResult<Stream>(png);
        }

        static byte[] BigEndian(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        static void Chunk(Stream png, string type, byte[] data)
        {
            var body = type.Select(c => (byte)c).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (var x in body)
            {
                crc ^= x;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            png.Write(BigEndian(data.Length), 0, 4);
            png.Write(body, 0, body.Length);
            png.Write(BigEndian((int)~crc), 0, 4);
        }
    }

    public static class Screenshot
    {
        /// <summary>
        /// Nothing is captured: each call gives the same blank 36 by 64 image instead of the
        /// screen.
        /// </summary>
        public static Task<ScreenshotResult> CaptureAsync() => Task.FromResult(new ScreenshotResult());
    }
}
