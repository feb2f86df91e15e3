// Stand-ins for the Google Analytics and UniClipboard plugins: print what they are asked to log or copy.
using UnityEngine;

public static class GoogleAnalyticsLS
{
    public static void LogEvent(string category, string action, string label) => Debug.Log($"[Analytics] {category}/{action}/{label}");
}

public static class UniClipboard
{
    public static void SetText(string text) => Debug.Log("[Clipboard] " + text);
}
