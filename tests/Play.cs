using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Wind.Advertisements;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Launches the game through the start's scene, as a player would, and clicks through it.</summary>
static class Play
{
    public static string NewSave() => Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    /// <summary>Starts (or restarts) the program on a save folder and runs its first frames.</summary>
    public static mainGame Launch(string save, int seed = 1)
    {
        Host.Reset(save, seed);
        Host.Quiet = true;
        Host.SceneBuilder = () => Program.BuildScene();
        var mg = Program.BuildScene();
        Host.Run(0.2f);
        return mg;
    }

    /// <summary>A player past the guide: a first launch, then the guide step saved as done.</summary>
    public static mainGame Returning(string save, int guideStep = 4, int seed = 1)
    {
        Launch(save, seed);
        ES3.Save("guideStep", guideStep);
        return Launch(save, seed);
    }

    public static bool Click(string path)
    {
        var go = Program.Find(path);
        Assert.True(go != null, "no " + path + " on screen:\n" + Program.Screen());
        return Host.Click(go);
    }

    public static string Screen => Program.Screen();

    public static void Wait(float seconds) => Host.Run(seconds);

    public static void AdReady() => WindRewardVideoAdvertisement.Instance().MakeAvailable("YOUR_PLACEMENT_ID");

    public static void NoErrors() => Assert.True(Host.Errors.Count == 0, string.Join("\n", Host.Errors));
}
