// Stands in for the Firestore backend: documents kept as JSON field maps by path, and the listeners on them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Docs = System.Collections.Generic.SortedDictionary<string, Newtonsoft.Json.Linq.JObject>;
using Found = System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, Newtonsoft.Json.Linq.JObject>>;

namespace Plugin.CloudFirestore
{
    // The database. Stored field maps are never changed in place, so a snapshot keeps its data;
    // callbacks go by Post to the listener's SynchronizationContext, or run in order on the writer's thread.
    static class Store
    {
        internal static readonly object Gate = new object();
        internal static readonly Docs Docs = new Docs(StringComparer.Ordinal);
        internal static readonly List<Watch> Watches = new List<Watch>();
        internal static readonly StandIns.Callbacks Callbacks = new StandIns.Callbacks(Gate);

        internal static JToken Plain(object value) => JToken.Parse(JsonConvert.SerializeObject(value));

        /// <summary>
        /// Every write is taken as given, since this stub applies no security rules, whereas
        /// Firestore can reject a write that its rules do not permit.
        /// </summary>
        internal static void Change(Action<Docs> apply)
        {
            lock (Gate)
            {
                apply(Docs);
                foreach (var w in Watches.ToArray()) w.Check(false);
            }
            Callbacks.Drain();
        }

    }

    sealed class Watch : IListenerRegistration
    {
        readonly Func<Docs, Found> eval;
        readonly Action<Found, Found> fire;
        readonly SynchronizationContext context = SynchronizationContext.Current;
        Found last = new Found();
        volatile bool disposed;

        internal Watch(Func<Docs, Found> eval, Action<Found, Found> fire)
        {
            this.eval = eval;
            this.fire = fire;
            lock (Store.Gate)
            {
                Store.Watches.Add(this);
                Check(true);
            }
            Store.Callbacks.Drain();
        }

        internal void Check(bool always)
        {
            var now = eval(Store.Docs);
            if (!always && now.Count == last.Count && now.Zip(last, (a, b) => a.Key == b.Key && a.Value == b.Value).All(same => same))
                return;
            var prev = last;
            last = now;
            Store.Callbacks.Deliver(context, () => { if (!disposed) fire(prev, now); });
        }

        public void Dispose()
        {
            disposed = true;
            lock (Store.Gate) Store.Watches.Remove(this);
        }
    }

    sealed class Firestore : ICloudFirestore, IFirestore
    {
        public IFirestore Instance => this;
        public ICollectionReference Collection(string collectionPath) => new Query(collectionPath, null, new (string, JToken)[0]);
        public IQuery CollectionGroup(string collectionId) => new Query(null, collectionId, new (string, JToken)[0]);
        public IWriteBatch Batch() => new WriteBatch();
    }

    // A collection (path set) or a collection group (group set), with equality filters that must all hold.
    sealed class Query : ICollectionReference
    {
        readonly string path, group;
        readonly (string Field, JToken Value)[] filters;

        internal Query(string path, string group, (string, JToken)[] filters)
        {
            this.path = path;
            this.group = group;
            this.filters = filters;
        }

        public IQuery WhereEqualsTo(string field, object value) =>
            new Query(path, group, filters.Append((field, Store.Plain(value))).ToArray());

        public IDocumentReference Document(string documentPath) => new DocumentReference(path + "/" + documentPath);

        Found Eval(Docs docs) => docs.Where(d => InCollection(d.Key) && filters.All(f => JToken.DeepEquals(d.Value[f.Field], f.Value))).ToList();

        bool InCollection(string documentPath)
        {
            var parent = documentPath.Substring(0, documentPath.LastIndexOf('/'));
            return group == null ? parent == path : parent.Substring(parent.LastIndexOf('/') + 1) == group;
        }

        public async Task<IQuerySnapshot> GetAsync()
        {
            lock (Store.Gate) return new QuerySnapshot(new Found(), Eval(Store.Docs));
        }

        /// <summary>
        /// The error argument is always null here, both for this listener and for a document
        /// listener, whereas Firestore reports a failed listen, such as one its security rules
        /// deny, through that argument.
        /// </summary>
        public IListenerRegistration AddSnapshotListener(QuerySnapshotHandler listener) =>
            new Watch(Eval, (prev, now) => listener(new QuerySnapshot(prev, now), null));
    }

    sealed class DocumentReference : IDocumentReference
    {
        internal readonly string Path;
        internal DocumentReference(string path) { Path = path; }

        public ICollectionReference Collection(string collectionPath) => new Query(Path + "/" + collectionPath, null, new (string, JToken)[0]);

        Found Eval(Docs docs) => docs.TryGetValue(Path, out var data) ? new Found { new KeyValuePair<string, JObject>(Path, data) } : new Found();

        public async Task<IDocumentSnapshot> GetAsync()
        {
            lock (Store.Gate) return new DocumentSnapshot(Eval(Store.Docs).FirstOrDefault().Value);
        }

        public async Task SetAsync<T>(T documentData)
        {
            var data = (JObject)Store.Plain(documentData);
            Store.Change(docs => docs[Path] = data);
        }

        public async Task UpdateAsync(FieldPath field, object value)
        {
            var plain = Store.Plain(value);
            Store.Change(docs => Update(docs, field, plain));
        }

        internal void Update(Docs docs, FieldPath field, JToken value)
        {
            if (!docs.TryGetValue(Path, out var data))
                throw new CloudFirestoreException($"No document to update: {Path}");
            var copy = (JObject)data.DeepClone();
            copy[field.Name] = value;
            docs[Path] = copy;
        }

        public async Task DeleteAsync() => Store.Change(docs => docs.Remove(Path));

        public IListenerRegistration AddSnapshotListener(DocumentSnapshotHandler listener) =>
            new Watch(Eval, (prev, now) => listener(new DocumentSnapshot(now.FirstOrDefault().Value), null));
    }

    sealed class WriteBatch : IWriteBatch
    {
        readonly List<(DocumentReference Document, FieldPath Field, JToken Value)> updates = new List<(DocumentReference, FieldPath, JToken)>();

        public IWriteBatch Update(IDocumentReference document, FieldPath field, object value)
        {
            updates.Add(((DocumentReference)document, field, Store.Plain(value)));
            return this;
        }

        public async Task CommitAsync() => Store.Change(docs =>
        {
            var missing = updates.FirstOrDefault(u => !docs.ContainsKey(u.Document.Path));
            if (missing.Document != null)
                throw new CloudFirestoreException($"No document to update: {missing.Document.Path}");
            foreach (var u in updates) u.Document.Update(docs, u.Field, u.Value);
        });
    }

    sealed class DocumentSnapshot : IDocumentSnapshot
    {
        readonly JObject data;
        internal DocumentSnapshot(JObject data) { this.data = data; }
        public T ToObject<T>() => data == null ? default : data.ToObject<T>();
    }

    sealed class DocumentChange : IDocumentChange
    {
        internal DocumentChange(JObject data, DocumentChangeType type) { Document = new DocumentSnapshot(data); Type = type; }
        public IDocumentSnapshot Document { get; }
        public DocumentChangeType Type { get; }
    }

    // The documents now matching, and how they differ from the previous snapshot of the same listener.
    sealed class QuerySnapshot : IQuerySnapshot
    {
        readonly Found now;

        internal QuerySnapshot(Found prev, Found now)
        {
            this.now = now;
            var before = prev.ToDictionary(d => d.Key, d => d.Value);
            var after = now.ToDictionary(d => d.Key, d => d.Value);
            DocumentChanges = now.Where(d => !before.TryGetValue(d.Key, out var old) || old != d.Value)
                .Select(d => new DocumentChange(d.Value, before.ContainsKey(d.Key) ? DocumentChangeType.Modified : DocumentChangeType.Added))
                .Concat(prev.Where(d => !after.ContainsKey(d.Key)).Select(d => new DocumentChange(d.Value, DocumentChangeType.Removed)))
                .ToList();
        }

        public IEnumerable<T> ToObjects<T>() => now.Select(d => d.Value.ToObject<T>()).ToList();
        public IEnumerable<IDocumentChange> DocumentChanges { get; }
    }
}
