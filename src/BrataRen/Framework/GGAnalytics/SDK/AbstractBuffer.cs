/*
 * Base for analytics event buffers that keeps a list of pending events mirrored to one JSON file
 * under Unity's persistent data path. The constructor loads whatever the file holds, so a new
 * buffer resumes events saved by an earlier run. Subclasses decide when to send, persist and clear
 * through the abstract members, using Write to save the whole list and DeleteFile to drop it.
 */
namespace BrataRen.Framework.GGAnalytics.SDK
{
    using System.Collections.Generic;
    using System.IO;
    using Newtonsoft.Json;
    using UnityEngine;

    public abstract class AbstractBuffer : IBuffer
    {
        // pending events are kept in this file until the collector has taken them
        private const string FILE_NAME = "ga_pending_events.json";

        protected readonly GAConfig config;

        protected readonly SceneAdapter sceneAdapter;

        /// <summary>
        /// Filled from the file at construction; Write serializes this list whole, so it is the
        /// only source of the file's content.
        /// </summary>
        protected readonly List<Event> events;

        protected Event sending;

        protected AbstractBuffer(GAConfig config, SceneAdapter sceneAdapter)
        {
            this.config = config;
            this.sceneAdapter = sceneAdapter;
            events = Load();
        }

        public abstract void Send(Event anEvent);

        public abstract void Persist();

        public abstract void KickQueue();

        public abstract void DestroyBuffer();

        public abstract bool HasPendingEvents();

        /// <summary>
        /// Static, so every buffer instance reads and writes the same file.
        /// </summary>
        internal static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, FILE_NAME); }
        }

        /// <summary>
        /// Returns an empty list when the file is missing or deserializes to null, such as a file
        /// holding the JSON literal null; read or parse exceptions are not caught here and leave
        /// the constructor.
        /// </summary>
        private static List<Event> Load()
        {
            if(File.Exists(FilePath))
            {
                List<Event> persisted = JsonConvert.DeserializeObject<List<Event>>(File.ReadAllText(FilePath));

                if(persisted != null)
                {
                    return persisted;
                }
            }

            return new List<Event>();
        }

        /// <summary>
        /// Overwrites the file on each call; an empty list is saved as an empty JSON array rather
        /// than removing the file.
        /// </summary>
        protected void Write()
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(events));
        }

        protected void DeleteFile()
        {
            if(File.Exists(FilePath))
            {
                File.Delete(FilePath);
            }
        }
    }
}
