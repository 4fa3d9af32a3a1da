// Stands in for Plugin.CloudFirestore.Reactive: snapshot listeners as observables.
using System;
using System.Linq;
using System.Reactive.Linq;

namespace Plugin.CloudFirestore.Reactive
{
    public static class QueryExtensions
    {
        public static IObservable<IQuerySnapshot> AsObservable(this IQuery query) =>
            Observable.Create<IQuerySnapshot>(o => query.AddSnapshotListener((s, e) => { if (e != null) o.OnError(e); else o.OnNext(s); }));

        public static IObservable<IDocumentChange> ObserveRemoved(this IQuery query) =>
            query.AsObservable().SelectMany(s => s.DocumentChanges.Where(c => c.Type == DocumentChangeType.Removed));
    }

    public static class DocumentReferenceExtensions
    {
        public static IObservable<IDocumentSnapshot> AsObservable(this IDocumentReference document) =>
            Observable.Create<IDocumentSnapshot>(o => document.AddSnapshotListener((s, e) => { if (e != null) o.OnError(e); else o.OnNext(s); }));
    }
}
