using System;
using System.Collections.Generic;
using Firebase.Database;
using Newtonsoft.Json;

namespace DCCore.Logic
{
    /// <summary>Listens on chat paths of the Firebase Realtime Database and raises each message added there as a T.</summary>
    public class FirebaseChatting<T>
    {
        public event Action<T> OnChatReceived;

        /// <summary>Listens on the path of the hierarchy as it is now; later changes to the list do not move the listener.</summary>
        public void registerListening(List<string> path)
        {
            string listenedPath = string.Join("/", path);
            FirebaseDatabase.DefaultInstance.GetReference(listenedPath).ChildAdded += (sender, args) =>
            {
                if (OnChatReceived != null)
                    OnChatReceived(JsonConvert.DeserializeObject<T>(args.Snapshot.GetRawJsonValue()));
            };
        }
    }
}
