// Stand-in for Unity's files, saved settings and downloads (UnityEngine): Application paths,
// PlayerPrefs kept in a file, WWW over HttpClient, AssetBundle and Resources. A bundle file here is
// a placeholder text file with one sprite name a line; an empty one is corrupt and fails to load.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine {

    /// <summary>The paths are set by the host.</summary>
    public static class Application {
        public static string dataPath;
        public static string persistentDataPath;
        public static string temporaryCachePath;
    }

    public static class PlayerPrefs {
        static Dictionary<string, object> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        // Read again whenever the host points persistentDataPath somewhere else.
        static Dictionary<string, object> Values {
            get {
                if (loadedFrom != FilePath) {
                    loadedFrom = FilePath;
                    values = new Dictionary<string, object>();
                    if (File.Exists(FilePath)) {
                        foreach (KeyValuePair<string, JsonElement> pair in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))) {
                            values[pair.Key] = pair.Value.ValueKind == JsonValueKind.Number ? pair.Value.GetInt32() : (object)pair.Value.GetString();
                        }
                    }
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) {
            object value;
            return Values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
        }

        public static void SetInt(string key, int value) {
            Values[key] = value;
        }

        public static string GetString(string key, string defaultValue = "") {
            object value;
            return Values.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
        }

        public static void SetString(string key, string value) {
            Values[key] = value;
        }

        public static void Save() {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    public class WWW : IDisposable {
        static readonly HttpClient client = new HttpClient();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        long received;
        long length;
        byte[] data;
        string errorText;

        public WWW(string url) {
            Task.Run(() => Download(url));
        }

        async Task Download(string url) {
            try {
                using (HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancel.Token)) {
                    if (!response.IsSuccessStatusCode) {
                        errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
                    } else {
                        length = response.Content.Headers.ContentLength ?? 0;
                        MemoryStream memory = new MemoryStream();
                        Stream stream = await response.Content.ReadAsStreamAsync(cancel.Token);
                        byte[] buffer = new byte[16384];
                        int read;
                        while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0) {
                            memory.Write(buffer, 0, read);
                            Interlocked.Add(ref received, read);
                        }
                        data = memory.ToArray();
                    }
                }
            } catch (Exception e) {
                errorText = e.Message;
            }
            done = true;
        }

        public bool isDone { get { return done; } }

        public float progress { get { return done ? 1 : length > 0 ? (float)Interlocked.Read(ref received) / length : 0; } }

        public string error { get { return done ? errorText : null; } }

        public byte[] bytes { get { return data; } }

        public void Dispose() {
            cancel.Cancel();
        }
    }

    public class AssetBundle : Object {
        internal static readonly HashSet<string> loadedFiles = new HashSet<string>();
        string file;
        string[] assetNames;

        // "jar:file://" + dataPath + "!/assets/X" names the file dataPath/assets/X.
        public static AssetBundle LoadFromFile(string path) {
            string file = Path.GetFullPath(path.Replace("jar:file://", string.Empty).Replace("!/", "/"));
            if (!File.Exists(file)) {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            string[] names = File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
            if (names.Length == 0) {
                Debug.LogError("Failed to read data for the AssetBundle '" + path + "'.");
                return null;
            }
            if (!loadedFiles.Add(file)) {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            return new AssetBundle { file = file, assetNames = names, name = Path.GetFileName(file) };
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path) {
            // Loads at once on the calling thread and logs any error then; Unity's request
            // finishes over later frames and also has isDone and progress, which this one lacks.
            return new AssetBundleCreateRequest(LoadFromFile(path));
        }

        public T[] LoadAllAssets<T>() where T : Object, new() {
            // Makes a new T for every listed name on each call, whatever T is; Unity returns only
            // the bundle's assets of type T, and the same objects on each call.
            return assetNames.Select(n => new T { name = n }).ToArray();
        }

        public void Unload(bool unloadAllLoadedObjects) {
            // The argument is ignored, so assets already loaded stay alive, whereas Unity's
            // Unload(true) also destroys them.
            loadedFiles.Remove(file);
            destroyed = true;
        }
    }

    public class AssetBundleCreateRequest {
        public AssetBundleCreateRequest(AssetBundle assetBundle) {
            this.assetBundle = assetBundle;
        }

        public AssetBundle assetBundle { get; }
    }

    public class TextAsset : Object {
        public string text { get; internal set; }
    }

    /// <summary>Resources are the text files under dataPath/Resources.</summary>
    public static class Resources {
        public static T Load<T>(string path) where T : Object {
            string file = Path.Combine(Application.dataPath, "Resources", path + ".txt");
            // Always builds a TextAsset, so any other T throws on the cast, where Unity's
            // Resources.Load gives null.
            return File.Exists(file) ? (T)(Object)new TextAsset { text = File.ReadAllText(file), name = path } : null;
        }

        // Assets here are plain objects: those no longer referenced go with a collection.
        public static void UnloadUnusedAssets() {
            GC.Collect();
        }
    }
}
