// Plain stand-ins for the security SDKs (AppVest, DxyVest) and their connection record. CheckNet clears
// both of its flags, so nothing reaches them; they answer failure. Not the SDKs' code.
public struct securityConnection
{
    public string ip;
    public int port;
}

public static class AppVest
{
    public static int init(string appId, string appKey) => -1;

    public static int getServerIPAndPort(ref securityConnection conn, string host, int port) => -1;
}

public static class DxyVest
{
    public static int Start(string key) => -1;
}
