// Stands in for the phone platform (no renderer; nothing is drawn): a main-thread loop and Xamarin.Forms' platform services.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Headless
{
    public static class HeadlessPlatform
    {
        static readonly object initLock = new object();
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static readonly ManualResetEventSlim quit = new ManualResetEventSlim();
        static Thread loop;
        static Exception lastUnhandled;

        public static void Init()
        {
            lock (initLock)
            {
                if (loop != null) return;
                loop = new Thread(Loop) { IsBackground = true, Name = "Main thread" };
                loop.Start();
                Device.PlatformServices = new Services();
                Device.Info = new Info();
                Device.SetIdiom(TargetIdiom.Phone);
                Device.SetFlags(new string[0]);
                DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            }
        }

        /// <summary>
        /// Unlike a phone, where an exception escaping the main thread ends the app, the loop
        /// prints it, keeps the last one for timeout messages and goes on with the next action.
        /// </summary>
        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new LoopContext());
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception e)
                {
                    lastUnhandled = e;
                    Console.Error.WriteLine("Unhandled exception on the main thread: " + e);
                }
            }
        }

        internal static void Post(Action action) => queue.Add(action);

        public static bool IsMainThread => Thread.CurrentThread == loop;

        public static void Invoke(Action action) => Invoke<object>(() => { action(); return null; });

        public static T Invoke<T>(Func<T> func)
        {
            Init();
            if (IsMainThread) return func();
            T result = default;
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { result = func(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            error?.Throw();
            return result;
        }

        public static void InvokeAsync(Func<Task> func, TimeSpan? timeout = null)
        {
            if (IsMainThread) throw new InvalidOperationException("InvokeAsync would block the main thread it waits for.");
            var task = Invoke(func);
            if (!((IAsyncResult)task).AsyncWaitHandle.WaitOne(timeout ?? TimeSpan.FromSeconds(10)))
                throw new TimeoutException("The task started on the main thread did not end in time." + LastUnhandled());
            task.GetAwaiter().GetResult();
        }

        public static void WaitUntil(Func<bool> condition, TimeSpan? timeout = null, string what = null)
        {
            if (IsMainThread) throw new InvalidOperationException("WaitUntil would block the main thread it polls.");
            var watch = Stopwatch.StartNew();
            while (!Invoke(condition))
            {
                if (watch.Elapsed > (timeout ?? TimeSpan.FromSeconds(10)))
                    throw new TimeoutException($"Timed out waiting for {what ?? "a condition"}." + LastUnhandled());
                Thread.Sleep(20);
            }
        }

        static string LastUnhandled() =>
            lastUnhandled == null ? "" : " Last unhandled exception on the main thread: " + lastUnhandled;

        public static void Run(Action start)
        {
            quit.Reset();
            Invoke(start);
            quit.Wait();
        }

        public static void Quit() => quit.Set();

        class LoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => HeadlessPlatform.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }

        class LoopTicker : Ticker
        {
            Timer timer;
            int pending;

            protected override void EnableTimer()
            {
                timer?.Dispose();
                timer = new Timer(_ =>
                {
                    if (Interlocked.Exchange(ref pending, 1) == 0)
                        Post(() => { pending = 0; SendSignals(); });
                }, null, 16, 16);
            }

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }

        class Info : DeviceInfo
        {
            public Info() => CurrentOrientation = DeviceOrientation.Portrait;
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class Services : IPlatformServices
        {
            static readonly HashSet<Timer> timers = new HashSet<Timer>();

            public bool IsInvokeRequired => !IsMainThread;
            public string RuntimePlatform => Device.Android;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public void BeginInvokeOnMainThread(Action action) => Post(action);
            public Ticker CreateTicker() => new LoopTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                    return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Header: return 96;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Caption: return 12;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            /// <summary>
            /// Only file URIs give a stream here; any other address gives a null stream instead of
            /// being downloaded as on a device.
            /// </summary>
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
                Task.FromResult<Stream>(uri.IsFile ? File.OpenRead(uri.LocalPath) : null);

            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("No isolated storage on the headless platform.");
            /// <summary>
            /// Empty: the address is not opened, whereas the platform hands it to the system.
            /// </summary>
            public void OpenUriAction(Uri uri) { }

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => Post(() =>
                {
                    bool again = false;
                    try { again = callback(); }
                    finally
                    {
                        if (again) timer.Change(interval, Timeout.InfiniteTimeSpan);
                        else lock (timers) { timers.Remove(timer); timer.Dispose(); }
                    }
                }));
                lock (timers) timers.Add(timer);
                timer.Change(interval, Timeout.InfiniteTimeSpan);
            }

            public void QuitApplication() => Quit();

            /// <summary>
            /// Every native view measures as 40 by 20 whatever its content or constraints, where a
            /// renderer would measure the actual control.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
                new SizeRequest(new Size(40, 20));
        }
    }
}
