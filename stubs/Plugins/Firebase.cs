// Stand-in for the Firebase Realtime Database: kept in memory in the process; a value set under a path reaches the listeners of its parent path.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Database
{
    public class FirebaseDatabase
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();
        readonly Dictionary<string, EventHandler<ChildChangedEventArgs>> listeners = new Dictionary<string, EventHandler<ChildChangedEventArgs>>();
        long lastKey;

        public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();

        public DatabaseReference GetReference(string path) => new DatabaseReference(this, path.Trim('/'));

        /// <summary>For the example host: pushes a value under the path, as another client would.</summary>
        public static void Push(string path, string json)
        {
            Debug.Log($"[Firebase] {path} {json}");
            DefaultInstance.GetReference(path).Push().SetRawJsonValueAsync(json);
        }

        internal string NewKey()
        {
            // A counter makes these keys, while Firebase push IDs are 20-character, time-based
            // strings.
            lock (values) return "-K" + (++lastKey).ToString("D10");
        }

        internal void Listen(string path, EventHandler<ChildChangedEventArgs> handler, bool add)
        {
            lock (values)
            {
                listeners.TryGetValue(path, out var current);
                listeners[path] = add ? current + handler : current - handler;
            }
        }

        // A new child reaches the listeners of its parent path, on the caller's thread.
        internal void Set(DatabaseReference reference, string json)
        {
            EventHandler<ChildChangedEventArgs> handlers;
            int slash = reference.Path.LastIndexOf('/');
            lock (values)
            {
                bool added = !values.ContainsKey(reference.Path);
                values[reference.Path] = json;
                listeners.TryGetValue(slash < 0 ? string.Empty : reference.Path.Substring(0, slash), out handlers);
                if (!added) handlers = null;
            }
            // Listeners run synchronously here, before the completed task returns; Firebase raises
            // events later.
            handlers?.Invoke(reference, new ChildChangedEventArgs(new DataSnapshot(reference.Key, json)));
        }
    }

    public class DatabaseReference
    {
        readonly FirebaseDatabase database;

        internal DatabaseReference(FirebaseDatabase database, string path)
        {
            this.database = database;
            Path = path;
        }

        internal string Path { get; }
        public string Key => Path.Substring(Path.LastIndexOf('/') + 1);

        public event EventHandler<ChildChangedEventArgs> ChildAdded
        {
            // Only children added after subscribing are reported; Firebase also raises ChildAdded
            // once for each existing child.
            add => database.Listen(Path, value, true);
            remove => database.Listen(Path, value, false);
        }

        public DatabaseReference Child(string path) => new DatabaseReference(database, Path.Length == 0 ? path.Trim('/') : Path + "/" + path.Trim('/'));

        public DatabaseReference Push() => Child(database.NewKey());

        public Task SetRawJsonValueAsync(string json)
        {
            database.Set(this, json);
            return Task.CompletedTask;
        }
    }

    public class ChildChangedEventArgs : EventArgs
    {
        public ChildChangedEventArgs(DataSnapshot snapshot) => Snapshot = snapshot;

        public DataSnapshot Snapshot { get; }
    }

    public class DataSnapshot
    {
        readonly string json;

        public DataSnapshot(string key, string json)
        {
            Key = key;
            this.json = json;
        }

        public string Key { get; }

        public string GetRawJsonValue() => json;
    }
}
