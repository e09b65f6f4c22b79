// Plain stand-ins for the Android device and the WeChat SDK (PlatformAndroid), Bugly (ExceptionReporter)
// and the location device (GPSAddress). Not the SDKs' code. Each keeps and prints what it is given; what
// a device would tell comes from the settings BATTERY_LEVEL, ROOM_ID, GPS_ENABLED and GPS_ADDRESS.
using System;
using System.Collections;
using LuaInterface;

public class PlatformAndroid
{
    public static readonly PlatformAndroid Instance = new PlatformAndroid();

    public string Clipboard { get; private set; }
    public string InstalledApp { get; private set; }

    /// <summary>The share completes at once.</summary>
    public void ShareLink(int id, string json)
    {
        Console.WriteLine($"PlatformAndroid: share {id} {json}");
        SDKCallBack.Instance.ShareCallback?.Invoke();
    }

    public void CopyTextToClipboard(string text)
    {
        Clipboard = text;
        Console.WriteLine("PlatformAndroid: clipboard " + text);
    }

    public float GetBatteryLevel() => float.Parse(Environment.GetEnvironmentVariable("BATTERY_LEVEL") ?? "100", System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>Sign-in isn't rebuilt: on a later frame, as the SDK answers, it says "not signed in" (WeChat's auth-denied code).</summary>
    public void WXLogin()
    {
        Console.WriteLine("PlatformAndroid: WeChat sign-in is not available");
        GameApplication.Instance.StartCoroutine(AnswerNotSignedIn());
    }

    private static IEnumerator AnswerNotSignedIn()
    {
        yield return null;
        SDKCallBack.Instance.AuthCallback?.Invoke(-4, "{}");
    }

    public string GetRoomID() => Environment.GetEnvironmentVariable("ROOM_ID") ?? string.Empty;

    public void UpdateApp(string path)
    {
        InstalledApp = path;
        Console.WriteLine("PlatformAndroid: would install " + path);
    }
}

public class ExceptionReporter
{
    public string AndroidID { get; private set; }
    public string UserID { get; private set; }
    public System.Collections.Generic.Dictionary<string, string> UserValues { get; } = new System.Collections.Generic.Dictionary<string, string>();

    public void init(string androidID, string iosID)
    {
        AndroidID = androidID;
        Console.WriteLine($"Bugly: init {androidID} {iosID}");
    }

    public void setUserID(string id)
    {
        UserID = id;
        Console.WriteLine("Bugly: user " + id);
    }

    public void AddUserValue(string key, string value)
    {
        UserValues[key] = value;
        Console.WriteLine($"Bugly: {key} = {value}");
    }
}

public static class GPSAddress
{
    public static bool IsGPSEnable() => Environment.GetEnvironmentVariable("GPS_ENABLED") == "true";

    public static void LocalAddress(LuaFunction callback)
    {
        callback.Call(Environment.GetEnvironmentVariable("GPS_ADDRESS") ?? string.Empty);
        callback.Dispose();
    }
}
