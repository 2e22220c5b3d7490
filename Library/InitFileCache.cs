/*
 * Keeps one InitFile per name so each is parsed once, and writes all of them back with Flush. Each
 * cached object gets the shared parent only during its load or save, so when a parent is given,
 * names resolve to the parent's tokens rather than to files.
 */
using System.Collections;


namespace Library {
    public class InitFileCache {
        private InitFile         Parent;
        private Hashtable        Cache;

        public InitFileCache(InitFile parent) {
            Parent = parent;
            Cache = new Hashtable();
        }

        public InitFile Load(string name) {
            InitFile inix;

            // A Hashtable returns null for a missing name, which triggers the load; a hit returns
            // the same object, so every caller sees the same changes.
            inix = (InitFile)Cache[name];
            if (inix == null) {
                inix = new InitFile();
                inix.Parent = Parent;
                inix.FileLoad(name);
                // Cleared again so the cached object stands alone between loads and flushes.
                inix.Parent = null;
                Cache[name] = inix;
            }
            return inix;
        }

        /// <summary>
        /// Saves every cached object under its own name and keeps the cache; when a parent is set,
        /// that parent must be saved separately.
        /// </summary>
        public void Flush() {
            IDictionaryEnumerator   entries;
            InitFile                ini;

            entries = Cache.GetEnumerator();
            while (entries.MoveNext()) {
                ini = (InitFile)entries.Value;
                ini.Parent = Parent;
                ini.FileSave((string)entries.Key);
                ini.Parent = null;
            }
        }

        public void Clear() {
            Cache.Clear();
        }
    }
}
