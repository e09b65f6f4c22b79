// The start. Unity would load the boot scene and run its player loop; this does that part and no more:
// it builds the scene's objects the way scene loading does (serialized fields set before Awake), then
// runs frames until Application.Quit.
using UnityEngine;
using UnityEngine.UI;

public static class Boot
{
    /// <summary>args[0], when given, is the init.json address.</summary>
    public static void Main(string[] args)
    {
        LoadScene(args.Length > 0 ? args[0] : null);
        Engine.Run();
    }

    public static void LoadScene(string initUrl)
    {
        GameObject app = new GameObject("GameApplication");
        app.SetActive(false);
        GameApplication game = app.AddComponent<GameApplication>();
        game.musicSource = Child<AudioSource>(app, "musicSource");
        game.voiceSource = Child<AudioSource>(app, "voiceSource");
        VerCheck check = app.AddComponent<VerCheck>();
        if (initUrl != null)
            check.initUrl = initUrl;

        GameObject view = new GameObject("ViewLoading");
        view.SetActive(false);
        ViewLoading loading = view.AddComponent<ViewLoading>();
        loading.textUpdate = Child<Text>(view, "textUpdate");
        loading.textLoad = Child<Text>(view, "textLoad");
        loading.btnUpdate = Child<Button>(view, "btnUpdate");
        loading.bar = Child<Scrollbar>(view, "bar");

        app.SetActive(true);
        view.SetActive(true);
    }

    private static T Child<T>(GameObject parent, string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go.AddComponent<T>();
    }
}
