// Stands in for FirebaseDatabase.net: an in-memory Realtime Database, one tree per process whatever URL is named.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Firebase.Database.Query;
using Firebase.Database.Streaming;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Items = System.Collections.Generic.SortedDictionary<string, Newtonsoft.Json.Linq.JToken>;

namespace Firebase.Database
{
    public class FirebaseClient
    {
        // The URL names the remote project this stands in for; every client shares the one tree.
        public FirebaseClient(string baseUrl) { }
        public ChildQuery Child(string resourceName) => new ChildQuery(resourceName);
    }

    public class FirebaseObject<T>
    {
        internal FirebaseObject(string key, T obj) { Key = key; Object = obj; }
        public string Key { get; }
        public T Object { get; }
    }

    // Posted values by full path ("Chats/{id}/{pushKey}"); a node's children are the values one level below it.
    // Stored values are never changed in place. Callbacks go by Post to the listener's
    // SynchronizationContext, or run in order on the writer's thread.
    static class Tree
    {
        internal static readonly object Gate = new object();
        static readonly Items Items = new Items(StringComparer.Ordinal);
        static readonly List<Watch> Watches = new List<Watch>();
        internal static readonly StandIns.Callbacks Callbacks = new StandIns.Callbacks(Gate);
        static long lastKey;

        internal static JToken Plain(object value) => JToken.Parse(JsonConvert.SerializeObject(value));

        // Push keys: increasing tick counts in fixed-width hex, so they sort in posting order.
        internal static string NewKey()
        {
            lock (Gate) return "-" + (lastKey = Math.Max(lastKey + 1, DateTime.UtcNow.Ticks)).ToString("x16");
        }

        internal static List<KeyValuePair<string, JToken>> Children(string path) =>
            Items.Where(i => i.Key.StartsWith(path + "/", StringComparison.Ordinal) && i.Key.IndexOf('/', path.Length + 1) < 0)
                .Select(i => new KeyValuePair<string, JToken>(i.Key.Substring(path.Length + 1), i.Value)).ToList();

        internal static void Change(Action<Items> apply)
        {
            lock (Gate)
            {
                apply(Items);
                foreach (var w in Watches.ToArray()) w.Check();
            }
            Callbacks.Drain();
        }

        internal static void Add(Watch watch)
        {
            lock (Gate)
            {
                Watches.Add(watch);
                watch.Check();
            }
            Callbacks.Drain();
        }

        internal static void Remove(Watch watch)
        {
            lock (Gate) Watches.Remove(watch);
        }
    }

    // A listener on one node: InsertOrUpdate for each child new or changed since the last check, Delete for each one gone.
    sealed class Watch : IDisposable
    {
        readonly string path;
        readonly Action<string, JToken, FirebaseEventType> fire;
        readonly SynchronizationContext context = SynchronizationContext.Current;
        Dictionary<string, JToken> last = new Dictionary<string, JToken>();
        volatile bool disposed;

        internal Watch(string path, Action<string, JToken, FirebaseEventType> fire)
        {
            this.path = path;
            this.fire = fire;
            Tree.Add(this);
        }

        internal void Check()
        {
            var now = Tree.Children(path);
            var events = now.Where(c => !last.TryGetValue(c.Key, out var old) || old != c.Value)
                .Select(c => (c.Key, c.Value, FirebaseEventType.InsertOrUpdate))
                .Concat(last.Where(c => !now.Any(n => n.Key == c.Key)).Select(c => (c.Key, c.Value, FirebaseEventType.Delete)))
                .ToList();
            last = now.ToDictionary(c => c.Key, c => c.Value);
            if (events.Count > 0)
                Tree.Callbacks.Deliver(context, () =>
                {
                    foreach (var e in events)
                        if (!disposed) fire(e.Item1, e.Item2, e.Item3);
                });
        }

        public void Dispose()
        {
            disposed = true;
            Tree.Remove(this);
        }
    }
}

namespace Firebase.Database.Query
{
    public class FirebaseQuery
    {
        internal readonly string Path;
        internal FirebaseQuery(string path) { Path = path; }

        public async Task<IReadOnlyCollection<FirebaseObject<T>>> OnceAsync<T>()
        {
            lock (Tree.Gate) return Tree.Children(Path).Select(c => new FirebaseObject<T>(c.Key, c.Value.ToObject<T>())).ToList();
        }

        public IObservable<FirebaseEvent<T>> AsObservable<T>() =>
            Observable.Create<FirebaseEvent<T>>(o => new Watch(Path, (key, value, type) => o.OnNext(new FirebaseEvent<T>(key, value.ToObject<T>(), type))));

        public async Task DeleteAsync() =>
            Tree.Change(items =>
            {
                foreach (var key in items.Keys.Where(k => k == Path || k.StartsWith(Path + "/", StringComparison.Ordinal)).ToList())
                    items.Remove(key);
            });
    }

    public class ChildQuery : FirebaseQuery
    {
        internal ChildQuery(string path) : base(path) { }
    }

    public class OrderQuery : FirebaseQuery
    {
        internal OrderQuery(string path) : base(path) { }
    }

    public static class QueryExtensions
    {
        public static ChildQuery Child(this ChildQuery query, string path) => new ChildQuery(query.Path + "/" + path);

        // Children are always read in key order, which for push keys is posting order.
        public static OrderQuery OrderByKey(this ChildQuery query) => new OrderQuery(query.Path);

        public static async Task<FirebaseObject<T>> PostAsync<T>(this FirebaseQuery query, T obj)
        {
            var key = Tree.NewKey();
            var value = Tree.Plain(obj);
            Tree.Change(items => items[query.Path + "/" + key] = value);
            return new FirebaseObject<T>(key, value.ToObject<T>());
        }
    }
}

namespace Firebase.Database.Streaming
{
    public enum FirebaseEventType { InsertOrUpdate, Delete }

    public class FirebaseEvent<T> : FirebaseObject<T>
    {
        internal FirebaseEvent(string key, T obj, FirebaseEventType eventType) : base(key, obj) { EventType = eventType; }
        public FirebaseEventType EventType { get; }
    }
}
