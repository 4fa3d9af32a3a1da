// Stand-in for Xamarin.Essentials' Browser, Email and Share: each records what it would open in DeviceLog.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class DeviceLog
    {
        static readonly List<string> entries = new List<string>();

        public static IReadOnlyList<string> Entries { get { lock (entries) return entries.ToArray(); } }
        public static event Action<string> Written;

        internal static Task Write(string entry)
        {
            lock (entries) entries.Add(entry);
            Written?.Invoke(entry);
            return Task.CompletedTask;
        }
    }

    public enum BrowserLaunchMode { SystemPreferred, External }

    public static class Browser
    {
        /// <summary>
        /// Nothing opens and the launch mode is ignored: the address is only appended to DeviceLog,
        /// where Xamarin.Essentials hands it to a browser.
        /// </summary>
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode) => DeviceLog.Write("Browser: " + uri);
    }

    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; }
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message) => DeviceLog.Write(
            $"Email: to={string.Join(";", message.To ?? new List<string>())} subject={message.Subject} body={message.Body}");
    }

    public class ShareTextRequest
    {
        public string Text { get; set; }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath) => FullPath = fullPath;
        public string FullPath { get; }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }
        public ShareFile File { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request) => DeviceLog.Write("Share text: " + request.Text);
        public static Task RequestAsync(ShareFileRequest request) => DeviceLog.Write($"Share file: {request.File?.FullPath} ({request.Title})");
    }
}
