// Stands in for Plugin.CloudFirestore's public API: the members the app calls, over one in-memory database.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Plugin.CloudFirestore
{
    public static class CrossCloudFirestore
    {
        public static ICloudFirestore Current { get; } = new Firestore();
    }

    public interface ICloudFirestore { IFirestore Instance { get; } }

    public interface IFirestore
    {
        ICollectionReference Collection(string collectionPath);
        IQuery CollectionGroup(string collectionId);
        IWriteBatch Batch();
    }

    public interface IQuery
    {
        IQuery WhereEqualsTo(string field, object value);
        Task<IQuerySnapshot> GetAsync();
        IListenerRegistration AddSnapshotListener(QuerySnapshotHandler listener);
    }

    public interface ICollectionReference : IQuery { IDocumentReference Document(string documentPath); }

    public interface IDocumentReference
    {
        ICollectionReference Collection(string collectionPath);
        Task<IDocumentSnapshot> GetAsync();
        Task SetAsync<T>(T documentData);
        Task UpdateAsync(FieldPath field, object value);
        Task DeleteAsync();
        IListenerRegistration AddSnapshotListener(DocumentSnapshotHandler listener);
    }

    public interface IDocumentSnapshot { T ToObject<T>(); }

    public interface IQuerySnapshot
    {
        IEnumerable<T> ToObjects<T>();
        IEnumerable<IDocumentChange> DocumentChanges { get; }
    }

    public enum DocumentChangeType { Added, Modified, Removed }

    public interface IDocumentChange
    {
        IDocumentSnapshot Document { get; }
        DocumentChangeType Type { get; }
    }

    public interface IWriteBatch
    {
        IWriteBatch Update(IDocumentReference document, FieldPath field, object value);
        Task CommitAsync();
    }

    public interface IListenerRegistration : IDisposable { }

    public delegate void DocumentSnapshotHandler(IDocumentSnapshot snapshot, Exception error);
    public delegate void QuerySnapshotHandler(IQuerySnapshot snapshot, Exception error);

    public class CloudFirestoreException : Exception
    {
        public CloudFirestoreException(string message) : base(message) { }
    }

    public sealed class FieldPath
    {
        internal string Name { get; }
        FieldPath(string name) { Name = name; }

        public static FieldPath CreateFrom<T, TMember>(Expression<Func<T, TMember>> member)
        {
            var body = member.Body is UnaryExpression u ? u.Operand : member.Body;
            return new FieldPath(((MemberExpression)body).Member.Name);
        }
    }
}
