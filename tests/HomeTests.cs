/*
 * Xunit tests that drive the game's home screen the way a player would, through the Play helpers:
 * every test starts on a new temporary save folder, launches the scene, clicks objects by their
 * on-screen path, and then checks three things: the text dump of the screen, fields of the
 * returned mainGame, and values stored through ES3. Play.Launch resets the host on the save folder
 * and runs 0.2 seconds of frames. A second launch on the same folder therefore reads back what the
 * first launch and the test's own ES3.Save calls wrote, which is how tests set up a later guide
 * step, an earlier date or a used-up ad count. Ads go through the stub SDK, where nothing is ready
 * until Play.AdReady. Test parallelization is off for the assembly because the host, the ES3 store
 * and the ad singleton are all static and shared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HomeTests
{
    [Fact]
    public void FirstLaunchShowsTheHomeScreenAndTheGuide()
    {
        // A folder name no earlier run used makes this a first launch, so the test expects step 0,
        // no coins, all 10 of 10 ads and the guide's opening talk line.
        Play.Launch(Play.NewSave());
        var screen = Play.Screen;
        Assert.Contains("startNode/step1/stepNumText: 0", screen);
        Assert.Contains("mainCoinNode/mainCoinNum: 0", screen);
        Assert.Contains("startNode/step1/mainAdsNumText: 10/10", screen);
        Assert.Contains("guideNode/guideTalkNode/guideTalkText: 欢迎来到街头", screen);
        // Fails with every error the host logged during the launch, joined into the assertion
        // message.
        Play.NoErrors();
    }

    [Fact]
    public void LaunchWritesEveryKeyThenLoadsThem()
    {
        var save = Play.NewSave();
        Play.Launch(save);
        // The first launch is expected to have stored all twelve keys; the key is the assertion
        // message, so a failure names the missing one.
        foreach (var key in new[] { "saveState", "haveSaveData", "buffNum", "guideStep", "stepNumHigh", "bgmVolume", "sfxVolume",
                     "codeDoneList", "isCode", "lastDate", "adsDiamondTimes", "haveReborn" })
            Assert.True(ES3.KeyExists(key), key);
        // Writing the save between launches checks that the next launch reads the keys instead of
        // rewriting them: a highest step of 3 becomes the shown step, and guide step 2 selects a
        // different guide line.
        ES3.Save("stepNumHigh", 3);
        ES3.Save("guideStep", 2);
        var mg = Play.Launch(save);
        Assert.Equal(3, mg.stepNumNow);
        Assert.Contains("startNode/step1/stepNumText: 3", Play.Screen);
        Assert.Contains("guideTalkText: 这次从头开始", Play.Screen);
    }

    [Fact]
    public void DailyResetClearsTheAdCountAndCodeFlagOnlyOnANewDay()
    {
        var save = Play.NewSave();
        Play.Launch(save);
        ES3.Save("adsDiamondTimes", 4);
        ES3.Save("isCode", true);
        // Today's date means no new day, so the saved count of 4 and the code flag must survive,
        // leaving 10 - 4 = 6 ads shown.
        ES3.Save("lastDate", DateTime.Now);
        var mg = Play.Launch(save);
        Assert.Equal(4, mg.adsDiamondTimes);
        Assert.True(mg.isCode);
        Assert.Contains("mainAdsNumText: 6/10", Play.Screen);

        // Yesterday's date makes the next launch a new day; the count and flag are expected to
        // reset in memory and in the save, with lastDate moved to today.
        ES3.Save("lastDate", DateTime.Now.AddDays(-1));
        mg = Play.Launch(save);
        Assert.Equal(0, mg.adsDiamondTimes);
        Assert.False(mg.isCode);
        Assert.Equal(0, ES3.Load<int>("adsDiamondTimes"));
        Assert.Equal(DateTime.Now.Date, ES3.Load<DateTime>("lastDate").Date);
    }

    [Fact]
    public void StepArrowsMoveBetweenZeroAndTheHighestStep()
    {
        var save = Play.NewSave();
        Play.Launch(save);
        // With a highest step of 2 the launch opens on step 2, so the right arrow starts disabled;
        // two left clicks reach 0, where the left arrow is gone from the screen entirely.
        ES3.Save("stepNumHigh", 2);
        var mg = Play.Launch(save);
        Assert.Contains("startNode/step1/stepRightNode [button, disabled]", Play.Screen);
        Play.Click("startNode/step1/stepLeftNode");
        Assert.Contains("startNode/step1/stepRightNode [button]", Play.Screen);
        Play.Click("startNode/step1/stepLeftNode");
        Assert.Equal(0, mg.stepNumNow);
        Assert.DoesNotContain("stepLeftNode", Play.Screen);
        Play.Click("startNode/step1/stepRightNode");
        Play.Click("startNode/step1/stepRightNode");
        Assert.Equal(2, mg.stepNumNow);
        Assert.Contains("startNode/step1/stepNumText: 2", Play.Screen);
        // Play.Click passes on Host.Click's result, and at the top step the test expects it to
        // report false for the disabled right arrow.
        Assert.False(Play.Click("startNode/step1/stepRightNode"));
    }

    [Fact]
    public void StepTipsOpenAndClose()
    {
        // Play.Returning launches twice and saves guide step 4 in between, giving a player past
        // the guide.
        Play.Returning(Play.NewSave());
        Play.Click("startNode/step1/stepTips");
        Play.Click("stepTips(Clone)/close");
        // Play.Wait runs 0.1 seconds of frames, so a close that finishes on later frames is done
        // before the check.
        Play.Wait(0.1f);
        Assert.DoesNotContain("stepTips(Clone)", Play.Screen);
    }

    [Fact]
    public void SettingsSaveTheVolumesAcrossALaunch()
    {
        var save = Play.NewSave();
        Play.Returning(save);
        Play.Click("startNode/step1/openSetting");
        // Set commands fill the settings panel's bgm and sfx controls by path; after closing the
        // panel, a relaunch checks that 0.25 and 0.5 were saved and read back.
        Program.Command("set settingNode(Clone)/bgm 0.25", Console.Out);
        Program.Command("set settingNode(Clone)/sfx 0.5", Console.Out);
        Play.Click("settingNode(Clone)/close");
        var mg = Play.Launch(save);
        Assert.Equal(0.25f, mg.bgmVolume);
        Assert.Equal(0.5f, mg.sfxVolume);
    }

    /// <summary>
    /// Opens settings, enters the code, presses its button, closes the panel and runs 2.5 seconds
    /// of frames before returning the tip that showed.
    /// </summary>
    static string EnterCode(string code)
    {
        Play.Click("startNode/step1/openSetting");
        Program.Command("set settingNode(Clone)/code " + code, Console.Out);
        Play.Click("settingNode(Clone)/code/button");
        // The tip is read after the button's frame and before closing, as the last line starting
        // with smallTips; LastOrDefault gives null when there is none, which the return turns into
        // an empty string.
        var tip = Play.Screen.Split('\n').LastOrDefault(l => l.StartsWith("smallTips"));
        Play.Click("settingNode(Clone)/close");
        Play.Wait(2.5f);
        return tip ?? "";
    }

    [Fact]
    public void MysteryCodeIsAcceptedOnceADayAndRefusedWhenWrongShortOrUsed()
    {
        var save = Play.NewSave();
        var mg = Play.Returning(save);
        // An empty tip means the code was taken without a refusal; one accepted code is expected
        // to add one buff in all, set isCode and record one entry in codeDoneList.
        Assert.Equal("", EnterCode("23450185"));
        Assert.Equal(1, mg.buffNum.Sum());
        Assert.True(ES3.Load<bool>("isCode"));
        Assert.Single(ES3.Load<List<int[]>>("codeDoneList"));

        // With isCode set, four more entries are expected to be refused, with three different
        // tips: a new 8-digit code, the code already in codeDoneList, an unknown code and a
        // 4-digit one; the buff total stays 1.
        Assert.Contains("今天已经兑换过", EnterCode("11110011"));
        Assert.Contains("已经被兑换过了", EnterCode("23450185"));
        Assert.Contains("神秘代码错误", EnterCode("12345678"));
        Assert.Contains("神秘代码错误", EnterCode("2345"));
        Assert.Equal(1, mg.buffNum.Sum());
    }

    [Fact]
    public void AdRewardAddsABuffUpToTenADay()
    {
        var save = Play.NewSave();
        var mg = Play.Returning(save);
        // The stub SDK has no ad ready before Play.AdReady, so this click is expected to show the
        // no-ad tip and leave the count at 0.
        Play.Click("startNode/step1/mainAdsButton");
        Assert.Contains("当前没有广告", Play.Screen);
        Assert.Equal(0, mg.adsDiamondTimes);

        Play.AdReady();
        Play.Click("startNode/step1/mainAdsButton");
        // The stub's PlayAd calls the closed listener through Host.Later, so frames must run
        // before the reward shows: count 1, one buff, 9 of 10 left.
        Play.Wait(0.1f);
        Assert.Equal(1, mg.adsDiamondTimes);
        Assert.Equal(1, mg.buffNum.Sum());
        Assert.Contains("mainAdsNumText: 9/10", Play.Screen);

        // At the limit of 10 the click is expected to show a refusal tip and leave the ready ad
        // unplayed.
        ES3.Save("adsDiamondTimes", 10);
        Play.Launch(save);
        Play.Wait(2f);
        Play.AdReady();
        Play.Click("startNode/step1/mainAdsButton");
        Assert.Contains("今天已经看过10次广告了", Play.Screen);
        // PlayAd removes a placement from the ready set, so the ad being still ready means the
        // game did not play it.
        Assert.True(UnityEngineAdStillReady());
    }

    /// <summary>
    /// Reports whether the test placement has a ready ad, then plays it, which takes it out of the
    /// shared singleton's ready set; PlayAd returns at once when none is ready.
    /// </summary>
    static bool UnityEngineAdStillReady()
    {
        var ads = Wind.Advertisements.WindRewardVideoAdvertisement.Instance();
        bool ready = ads.Ready("YOUR_PLACEMENT_ID");
        ads.PlayAd("YOUR_PLACEMENT_ID");
        return ready;
    }

    [Fact]
    public void HandbookListsGoodsAndSkillsWithLockedEntries()
    {
        Play.Returning(Play.NewSave());
        // The handbook is expected to open on goods, with locked entries shown as hideCard clones;
        // tag2 switches to skills, where no goods card remains and locked skills are hideSkill
        // clones.
        Play.Click("startNode/step1/openCardShowAll");
        var screen = Play.Screen;
        Assert.Contains("showAll(Clone)/title: 物品图鉴", screen);
        Assert.Contains("hideCard(Clone)/type/typeName: 到达阶段2解锁", screen);
        Assert.Contains("showAll(Clone)/scroll/view/content/card(Clone)/cardNameText: 木棍", screen);
        Play.Click("showAll(Clone)/tag2");
        Play.Wait(0.1f);
        screen = Play.Screen;
        Assert.Contains("showAll(Clone)/title: 技能图鉴", screen);
        Assert.DoesNotContain("card(Clone)", screen);
        Assert.Contains("skill(Clone)/skillNameText: 伤害强化", screen);
        Assert.Contains("hideSkill(Clone)/type/typeName: 到达阶段2解锁", screen);
        Play.Click("showAll(Clone)/close");
        Play.Wait(0.1f);
        Assert.DoesNotContain("showAll(Clone)", Play.Screen);
    }

    [Fact]
    public void StartingARunBuildsTheBaseDeckOrContinuesTheSavedRun()
    {
        var save = Play.NewSave();
        var mg = Play.Returning(save);
        // A new run is expected to start with 8 goods and hide the start button; taking the first
        // route brings the deck to 10 and saves the run, with the id as the first element of each
        // saved int array.
        Play.Click("startNode/step1/startButtonNode");
        Assert.Equal(8, mg.goodPackNow.Count);
        Assert.DoesNotContain("startButtonNode", Play.Screen);
        Play.Wait(1f);
        Play.Click("chooseRoute(Clone)/startRoute(Clone)/go");
        Assert.Equal(10, mg.goodPackNow.Count);
        Assert.True(ES3.Load<bool>("haveSaveData"));
        var saved = ES3.Load<List<int[]>>("goodPackNow").Select(c => c[0]).ToList();

        // The relaunch asks whether to continue; yes is expected to restore the same ids in the
        // same order, one skill and road 1.
        mg = Play.Launch(save);
        Play.Click("startNode/step1/startButtonNode");
        Play.Click("ask(Clone)/yes");
        Assert.Equal(saved, mg.goodPackNow.Select(c => c.id).ToList());
        Assert.Single(mg.skillPack);
        Assert.Equal(1, mg.roadNum);
        // The continued road goes on to the next one, whose enemy comes from the saved pool.
        Play.Fight(mg).enemyNow[0].changeBlood(5, 999);
        Assert.True(Play.Until(() => mg.otherButton.gameObject.activeSelf, 10));
        // Host.Click is called directly, so no frame runs after it; the Until below runs the
        // frames, for up to 15 seconds.
        Host.Click(mg.otherButton.gameObject);
        Assert.True(Play.Until(() => mg.roadNum == 2 && mg.enemyNow.Count == 1, 15));
        Assert.Equal(mg.randCommonEnemyArray[0], mg.enemyNow[0].id);
        Play.NoErrors();

        mg = Play.Launch(save);
        Play.Click("startNode/step1/startButtonNode");
        // Answering no is expected to drop the saved run: haveSaveData is cleared and a fresh
        // 8-card deck with no skills is built.
        Play.Click("ask(Clone)/no");
        Assert.False(ES3.Load<bool>("haveSaveData"));
        Assert.Equal(8, mg.goodPackNow.Count);
        Assert.Empty(mg.skillPack);
        Play.NoErrors();
    }

    [Fact]
    public void BuffsSpendOneSavedBuffEachDuringTheWalk()
    {
        var save = Play.NewSave();
        Play.Launch(save);
        // Guide step 4 plus one each of three saved buffs; the buff buttons are not on the home
        // screen and only appear on the walk after the route is taken.
        ES3.Save("guideStep", 4);
        ES3.Save("buffNum", new[] { 1, 1, 1 });
        var mg = Play.Launch(save);
        Assert.DoesNotContain("buffButton", Play.Screen);
        Play.Click("startNode/step1/startButtonNode");
        Play.Until(() => Program.Find("chooseRoute(Clone)/startRoute(Clone)/go") != null);
        Play.Click("chooseRoute(Clone)/startRoute(Clone)/go");
        Assert.Contains("startNode/step2/buffNumText0: 1", Play.Screen);
        // Each of the three buttons is expected to spend its saved buff, giving max blood 90, a
        // damage buff of 1, 100 coins and saved counts of all zero.
        Play.Click("startNode/step2/buffButton0");
        Play.Click("startNode/step2/buffButton1");
        Play.Click("startNode/step2/buffButton2");
        Assert.Equal(90, mg.playerNow.attr.bloodMax);
        Assert.Equal(1, mg.buffDamage);
        Assert.Equal(100, mg.coin);
        Assert.Equal(new[] { 0, 0, 0 }, ES3.Load<int[]>("buffNum"));

        // With no buffs left, pressing buttons 0 and 2 again must leave max blood and coins
        // unchanged.
        Play.Click("startNode/step2/buffButton0");
        Play.Click("startNode/step2/buffButton2");
        Assert.Equal(90, mg.playerNow.attr.bloodMax);
        Assert.Equal(100, mg.coin);

        // The fourth buff is a skill for watching an ad.
        Play.Click("startNode/step2/buffButton3");
        // With no ad ready, the skill pack is expected to hold one skill; with an ad ready, the
        // second click adds one more once the ad closes on a later frame.
        Assert.Single(mg.skillPack);
        Play.AdReady();
        Play.Click("startNode/step2/buffButton3");
        Play.Wait(0.1f);
        Assert.Equal(2, mg.skillPack.Count);
        // After the ad reward, button 3 is expected to take no more clicks, and once startState
        // turns true within 10 seconds the buff buttons leave the screen.
        Assert.False(Play.Click("startNode/step2/buffButton3"));
        Assert.True(Play.Until(() => mg.startState, 10));
        Assert.DoesNotContain("buffButton", Play.Screen);
    }
}
