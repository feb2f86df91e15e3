// Stand-in for the Unity engine: PlayerPrefs, Application, SystemInfo, WWW, audio and canvas components.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UnityEngine;

public class Canvas : Behaviour
{
    public int sortingOrder { get; set; }
}

public class GUIText : Behaviour { }

public class AudioSource : Behaviour
{
    public AudioClip clip { get; set; }
    public float volume { get; set; } = 1f;
    public bool loop { get; set; }
    public bool mute { get; set; }

    /// <summary>
    /// Play and PlayOneShot only write the clip's name to the console, loop is ignored, and Stop
    /// does nothing. Unity plays, repeats and stops real sound.
    /// </summary>
    public void Play() => Sound(clip, volume);
    public void Stop() { }
    public void PlayOneShot(AudioClip clip, float volume = 1f) => Sound(clip, volume * this.volume);

    void Sound(AudioClip c, float v)
    {
        if (c != null && !mute && v > 0f) Console.WriteLine("[audio] " + c.name);
    }
}

// Kept in a JSON file so that values survive a restart.
public static class PlayerPrefs
{
    static string s_path;
    static Dictionary<string, object> s_data;

    public static string FilePath
    {
        get
        {
            var env = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
            return s_path ??= string.IsNullOrEmpty(env) ? Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json") : env;
        }
        set
        {
            s_path = value;
            s_data = null;
        }
    }

    static Dictionary<string, object> Data
    {
        get
        {
            if (s_data != null) return s_data;
            try { s_data = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)); }
            catch (Exception) { }
            return s_data ??= new Dictionary<string, object>();
        }
    }

    public static void SetInt(string key, int value) => Set(key, value);
    public static void SetString(string key, string value) => Set(key, value);
    public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && (v is long || v is int) ? System.Convert.ToInt32(v) : defaultValue;
    public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
    public static bool HasKey(string key) => Data.ContainsKey(key);

    public static void DeleteKey(string key)
    {
        if (Data.Remove(key)) Save();
    }

    public static void DeleteAll()
    {
        Data.Clear();
        Save();
    }

    /// <summary>
    /// Each set rewrites the whole file at once. Unity keeps changes in memory until Save or quit.
    /// </summary>
    static void Set(string key, object value)
    {
        Data[key] = value;
        Save();
    }

    public static void Save()
    {
        var dir = Path.GetDirectoryName(FilePath);
        if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
        File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, Formatting.Indented));
    }
}

public static class Application
{
    public static bool isQuitting { get; internal set; }
    public static int targetFrameRate { get; set; } = -1;

    /// <summary>
    /// Only prints the address; Unity opens it in the browser.
    /// </summary>
    public static void OpenURL(string url) => Console.WriteLine("[OpenURL] " + url);

    /// <summary>
    /// Only prints and sets isQuitting, which Unity's Application does not have. The process goes
    /// on, where Unity would close the player.
    /// </summary>
    public static void Quit()
    {
        Console.WriteLine("[Quit]");
        isQuitting = true;
    }
}

public static class SystemInfo
{
    public static string operatingSystem => RuntimeInformation.OSDescription;
    public static string deviceModel => Environment.MachineName;

    public static string deviceUniqueIdentifier
    {
        get
        {
            try { return File.ReadAllText("/etc/machine-id").Trim(); }
            catch (Exception) { return Environment.MachineName + "-" + Environment.UserName; }
        }
    }
}

// The old Unity web request: runs on a background task, its result lands on the main thread.
public class WWW : CustomYieldInstruction, IDisposable
{
    static readonly HttpClient s_http = new HttpClient();
    static readonly HashSet<WWW> s_running = new HashSet<WWW>();

    public bool isDone { get; private set; }
    public string error { get; private set; }
    public byte[] bytes { get; private set; } = new byte[0];
    public string text => Encoding.UTF8.GetString(bytes);
    public override bool keepWaiting => !isDone;

    internal static bool InFlight
    {
        get { lock (s_running) return s_running.Count > 0; }
    }

    internal static void Forget()
    {
        lock (s_running) s_running.Clear();
    }

    public static string EscapeURL(string s) => Uri.EscapeDataString(s).Replace("%20", "+");

    public WWW(string url) : this(url, null, null) { }

    public WWW(string url, byte[] postData, Dictionary<string, string> headers)
    {
        lock (s_running) s_running.Add(this);
        Task.Run(async () =>
        {
            byte[] body = null;
            string err = null;
            try
            {
                var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null) req.Content = new ByteArrayContent(postData);
                req.Content?.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                foreach (var h in headers ?? new Dictionary<string, string>())
                {
                    if (req.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                    {
                        req.Content.Headers.Remove(h.Key);
                        req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using var res = await s_http.SendAsync(req);
                body = await res.Content.ReadAsByteArrayAsync();
                if (!res.IsSuccessStatusCode) err = $"{(int)res.StatusCode} {res.ReasonPhrase}";
            }
            catch (Exception e)
            {
                err = e.Message;
            }
            FrameLoop.Post(() =>
            {
                bytes = body ?? new byte[0];
                error = err;
                isDone = true;
                lock (s_running) s_running.Remove(this);
            });
        });
    }

    /// <summary>
    /// Does nothing here; in Unity it aborts a request still running and frees it.
    /// </summary>
    public void Dispose() { }
}
