using LuaInterface;

/// <summary>
/// Registers the generated wraps with a Lua state, as tolua's generated binder does.
/// </summary>
public static class LuaBinder
{
    public static void Bind(LuaState L)
    {
        L.BeginModule(null);
        GameApplicationWrap.Register(L);
        VersionWrap.Register(L);
        VoiceWrap.Register(L);
        QRCodePictureWrap.Register(L);
        LuaUIHelperTextWrap.Register(L);
        DSAnimationCurveWrap.Register(L);
        L.EndModule();
    }
}
