// Stands in for Acr.UserDialogs: every dialog is recorded; a confirm or an action sheet waits for a tap on one of its buttons.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        IDisposable Alert(string message, string title = null, string okText = null);
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null);
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);
        IDisposable Toast(string title, TimeSpan? dismissTimer = null);
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; }
        public string CancelText { get; set; }
    }

    public class Dialog
    {
        readonly TaskCompletionSource<string> tapped = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);

        internal Dialog(string kind, string title, string message, IEnumerable<string> buttons)
        {
            Kind = kind; Title = title; Message = message; Buttons = buttons.ToArray();
        }

        public string Kind { get; }
        public string Title { get; }
        public string Message { get; }
        public IReadOnlyList<string> Buttons { get; }
        public bool IsOpen => !tapped.Task.IsCompleted;
        /// <summary>The text of the tapped button; null for an alert or a toast, which close at once.</summary>
        public Task<string> Tapped => tapped.Task;

        public void Tap(string button)
        {
            if (!Buttons.Contains(button)) throw new ArgumentException($"\"{button}\" is not a button of this {Kind}.");
            if (!tapped.TrySetResult(button)) throw new InvalidOperationException($"This {Kind} is closed.");
        }

        internal void Close() => tapped.TrySetResult(null);
        internal void Cancel() => tapped.TrySetCanceled();
    }

    public static class UserDialogs
    {
        static readonly List<Dialog> shown = new List<Dialog>();

        public static IUserDialogs Instance { get; } = new Dialogs();

        public static IReadOnlyList<Dialog> Shown { get { lock (shown) return shown.ToArray(); } }

        public static event Action<Dialog> DialogShown;

        static Task<string> Show(string kind, string title, string message, bool waits, CancellationToken? cancelToken, params string[] buttons)
        {
            var dialog = new Dialog(kind, title, message, buttons.Where(b => b != null));
            if (!waits) dialog.Close();
            cancelToken?.Register(dialog.Cancel);
            lock (shown) shown.Add(dialog);
            DialogShown?.Invoke(dialog);
            return dialog.Tapped;
        }

        sealed class Dialogs : IUserDialogs, IDisposable
        {
            public IDisposable Alert(string message, string title = null, string okText = null)
            {
                Show("Alert", title, message, false, null, okText ?? "OK");
                return this;
            }

            /// <summary>
            /// The alert is closed as soon as it is shown and cancelToken is ignored, so this task
            /// completes at once with no tap, unlike Acr.UserDialogs, where it completes only when
            /// the alert is dismissed.
            /// </summary>
            public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null) =>
                Show("Alert", title, message, false, null, okText ?? "OK");

            public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null) =>
                ConfirmAsync(new ConfirmConfig { Message = message, Title = title, OkText = okText, CancelText = cancelText }, cancelToken);

            public async Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null)
            {
                var ok = config.OkText ?? "OK";
                return await Show("Confirm", config.Title, config.Message, true, cancelToken, ok, config.CancelText ?? "Cancel") == ok;
            }

            public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons) =>
                Show("ActionSheet", title, null, true, cancelToken, buttons.Concat(new[] { destructive, cancel }).ToArray());

            /// <summary>
            /// dismissTimer is ignored and the toast is closed on showing, unlike Acr.UserDialogs,
            /// which keeps it on screen until its duration runs out.
            /// </summary>
            public IDisposable Toast(string title, TimeSpan? dismissTimer = null)
            {
                Show("Toast", title, null, false, null);
                return this;
            }

            // Alerts and toasts are closed already, so there is nothing to dismiss.
            public void Dispose() { }
        }
    }
}
