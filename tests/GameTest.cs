using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine's state is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a clean engine with the example's builders registered and the level made, as
// the start does; the game's log is kept, and a test fails if the engine logged an error.
public abstract class GameTest : IDisposable
{
    protected readonly StringWriter log = new StringWriter();
    private readonly TextWriter console = Console.Out;

    protected GameTest()
    {
        UnityEngine.Engine.Reset();
        Console.SetOut(log);
        SceneBuilders.Register();
        SceneBuilders.CreateLevelManager();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Assert.DoesNotContain("Error:", log.ToString());
    }

    protected static void LoadGarage()
    {
        SceneManager.LoadScene("Garage");
    }

    // Garage first (it makes its car the active car), then the gameplay scene in the given mode.
    protected static void Play(LevelType mode)
    {
        LoadGarage();
        LevelManager.instance.activeLevel.activeMode = mode;
        LoadingManager.instance.LoadScene("Scene", false, false);
        Frames(1);
    }

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            UnityEngine.Engine.Frame();
    }

    protected static void Run(float seconds)
    {
        UnityEngine.Engine.Run(seconds);
    }

    protected static void Key(KeyCode key, bool down)
    {
        Input.SetKey(key, down);
    }

    // "Root/child/grandchild": the root must be active, the rest may be inactive.
    protected static GameObject Obj(string path)
    {
        int split = path.IndexOf('/');
        GameObject root = GameObject.Find(split < 0 ? path : path.Substring(0, split));
        return split < 0 ? root : root.transform.Find(path.Substring(split + 1)).gameObject;
    }

    protected static void Click(string path)
    {
        Obj(path).GetComponent<Button>().onClick.Invoke();
    }

    protected static string TextOf(string path)
    {
        return Obj(path).GetComponent<Text>().text;
    }
}
