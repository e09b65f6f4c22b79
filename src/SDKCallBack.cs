using System;

/// <summary>
/// Where the platform layer answers: the SDK's sign-in and share results reach the callbacks that
/// GameApplication sets.
/// </summary>
public class SDKCallBack
{
    public static readonly SDKCallBack Instance = new SDKCallBack();

    public Action<int, string> AuthCallback;

    public Action ShareCallback;
}
