using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

// Does what the Unity player does: builds the Garage (which picks the active car), and given a mode
// loads the gameplay scene in it; then runs frames and shows what is left on screen.
// Usage: example [mode] [seconds]   mode: Checkpoint, Drift, Park, Highway, FreeRide, FreeOneWay, FreeTwoWay
public static class Program
{
    public static int Main(string[] args)
    {
        LevelType? mode = null;
        float seconds = 5;
        int next = 0;
        foreach (LevelType type in Enum.GetValues(typeof(LevelType)))
        {
            if (args.Length > 0 && type.ToString().Equals(args[0], StringComparison.OrdinalIgnoreCase))
            {
                mode = type;
                next = 1;
            }
        }
        if (args.Length > next + 1 || (args.Length > next && !float.TryParse(args[next], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)))
        {
            Console.Error.WriteLine("Usage: example [mode] [seconds]; mode is one of " + string.Join(", ", Enum.GetNames(typeof(LevelType))));
            return 1;
        }

        SceneBuilders.Register();
        SceneBuilders.CreateLevelManager();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Garage");
        if (mode.HasValue)
        {
            LevelManager.instance.activeLevel.activeMode = mode.Value;
            LoadingManager.instance.LoadScene("Scene", false, false);
        }

        UnityEngine.Engine.Run(seconds);

        Console.WriteLine("Texts on screen:");
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            if (text.enabled && text.gameObject.activeInHierarchy)
                Console.WriteLine("  " + text.name + ": " + text.text);
        }
        return 0;
    }
}
