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

    /// <summary>Clicks as the start's click command does: the button, then one frame.</summary>
    public static bool Click(string path)
    {
        var go = Program.Find(path);
        Assert.True(go != null, "no " + path + " on screen:\n" + Program.Screen());
        bool clicked = Host.Click(go);
        Host.Frame();
        return clicked;
    }

    public static string Screen => Program.Screen();

    /// <summary>Runs frames until the condition holds, for at most the given seconds of frames.</summary>
    public static bool Until(Func<bool> condition, float seconds = 30)
    {
        for (float t = 0; t < seconds && !condition(); t += 1 / 30f) Host.Frame();
        return condition();
    }

    /// <summary>From the home screen: start a new run, take the first route and wait for the hand.</summary>
    public static mainGame StartRoad(mainGame mg)
    {
        Click("startNode/step1/startButtonNode");
        Assert.True(Until(() => Program.Find("chooseRoute(Clone)/startRoute(Clone)/go") != null));
        Click("chooseRoute(Clone)/startRoute(Clone)/go");
        return Fight(mg);
    }

    /// <summary>Waits for the road's fight to start and closes the enemy's introduction.</summary>
    public static mainGame Fight(mainGame mg)
    {
        Assert.True(Until(() => mg.startState));
        Until(() => Program.Find("enemyMessage(Clone)/yes") != null, 2);
        Click("enemyMessage(Clone)/yes");
        return mg;
    }

    /// <summary>Fills the energy bar to the given number of energy points (5 is a full bar).</summary>
    public static void Energy(mainGame mg, float points) => mg.energyBar.transform.localScale = new Vector3(points / 5f, 1, 1);

    public static void Wait(float seconds) => Host.Run(seconds);

    public static void AdReady() => WindRewardVideoAdvertisement.Instance().MakeAvailable("YOUR_PLACEMENT_ID");

    public static void NoErrors() => Assert.True(Host.Errors.Count == 0, string.Join("\n", Host.Errors));
}
