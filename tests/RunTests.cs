/*
 * Runs the game end to end through its real screens and fields. Most tests open a fresh save with
 * Play.Returning(Play.NewSave()) and often start a road with Play.StartRoad. They then set
 * mainGame fields directly or click UI paths, and move game time on with Play.Wait, Play.Until or
 * Host.Frame. Checks read mainGame state or the text dump in Play.Screen. Card and Deal build a
 * card from the config table and put it in a chosen hand slot, so each test knows exactly which
 * card playACard will play. Visit starts a building or event through the private actEvent
 * coroutine, and many tests end with Play.NoErrors so that errors logged during the scenario fail
 * them.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RunTests
{
    /// <summary>
    /// The config entry is copied with copy() and then copied again through CopyObject, so tests
    /// can change fields such as dept or useEffect on the result while the shared cardConfig entry
    /// stays as it was.
    /// </summary>
    static card Card(mainGame mg, int id) => (card)mg.tools.CopyObject(mg.tools.cardConfig[id].copy());

    // Puts a card into a hand slot as the game deals one, replacing the slot's node.
    static void Deal(mainGame mg, int id, int pos) => Deal(mg, Card(mg, id), pos);

    /// <summary>
    /// This overload takes a card that is already built, so a test can edit its fields before
    /// dealing it. The other overload builds the card from its id with Card.
    /// </summary>
    static void Deal(mainGame mg, card c, int pos)
    {
        UnityEngine.Object.Destroy(mg.handNode[pos]);
        mg.drawCard(c, pos);
    }

    [Fact]
    public void RouteChoiceOffersThreeRoutesAndTheChosenOneAddsItsCardsAndSkill()
    {
        var mg = Play.Returning(Play.NewSave());
        Play.Click("startNode/step1/startButtonNode");
        Play.Until(() => Program.Find("chooseRoute(Clone)/startRoute(Clone)/go") != null);
        // The route screen pauses the game: timeScale is 0 while it is open and goes back to 1
        // once a route is picked.
        Assert.Equal(0f, Time.timeScale);
        // Each offered route adds one Screen line that ends in "/go [button]", so counting those
        // lines gives the number of routes.
        Assert.Equal(3, Play.Screen.Split('\n').Count(l => l.EndsWith("/go [button]")));
        // The [2] index picks the third startRoad clone. Host.Frame then lets the click take
        // effect before the pack sizes are read.
        Play.Click("chooseRoute(Clone)/startRoute(Clone)[2]/go");
        Host.Frame();
        Assert.Equal(10, mg.goodPackNow.Count);
        Assert.Single(mg.skillPack);
        Assert.Equal(1f, Time.timeScale);
        Assert.DoesNotContain("chooseRoute", Play.Screen);
    }

    [Fact]
    public void RoadStartWalksSpawnsTheRoadsEnemiesAndDealsTheHand()
    {
        var mg = Play.Returning(Play.NewSave());
        // Starting at roadNum 2 shows that StartRoad moves the road on by one, to 3, and that this
        // road has two enemies.
        mg.roadNum = 2;
        // Adding skill 0 must make skillDamageUp at least 2, and the road start must copy that
        // value into damageChange.
        mg.addSkillEffect(mg.tools.skillConfig[0]);
        Play.StartRoad(mg);
        Assert.Equal(3, mg.roadNum);
        Assert.Equal(new[] { 999, 999 }, mg.enemyThisRoad);
        Assert.Equal(2, mg.enemyNow.Count);
        Assert.All(mg.handPack, c => Assert.NotNull(c));
        // The draw pile is the whole goods pack, plus one if a start skill gives a card, minus the
        // four cards dealt to the hand. For example, 10 goods and no start card leave 10 + 0 - 4 =
        // 6 in fightPack.
        Assert.Equal(mg.goodPackNow.Count + (mg.skillStartGiveACard != 0 ? 1 : 0) - 4, mg.fightPack.Count);
        Assert.Equal(mg.skillDamageUp, mg.damageChange);
        Assert.True(mg.skillDamageUp >= 2);
        Assert.True(mg.enemyNode[mg.target].transform.Find("target").gameObject.activeSelf);
        var screen = Play.Screen;
        // The next-card preview shows fightPack[0], the card that the next refill will draw.
        Assert.Contains("nextCardName: " + mg.fightPack[0].cardName, screen);
        Assert.Contains("changeTargetButton [button]", screen);
        Assert.True(mg.playerNow.GetComponentInChildren<Animator>().GetBool("walk"));
        Play.NoErrors();
    }

    [Fact]
    public void PlayingACardPaysItsCostRunsItsEffectAndRefillsTheSlot()
    {
        var mg = Play.StartRoad(Play.Returning(Play.NewSave()));
        Deal(mg, -1, 0);
        // With an empty energy bar a card can't be played, so the click must report that nothing
        // happened.
        Play.Energy(mg, 0);
        Host.Frame();
        Assert.False(Play.Click("cardsNode/cardTrans/card(Clone)[3]"));
        // With 3 energy, the play below leaves 2 of 5, so the bar's x scale reads 2/5 = 0.4
        // (checked to one decimal place).
        Play.Energy(mg, 3);
        Host.Frame();
        // These values are read before the play because it changes them. fightPack[0] must become
        // the very object that refills slot 0, and the blood and damage values are needed to check
        // the hit later.
        var next = mg.fightPack[0];
        var enemy = mg.enemyNow[0];
        int blood = enemy.attr.bloodNow;
        int damage = mg.trueDamageFactor[0];
        Assert.True(Host.Click(mg.handNode[0]));
        Assert.Equal(2 / 5f, mg.energyBar.transform.localScale.x, 1);
        Assert.Same(next, mg.handPack[0]);
        // The hit lands a while after the click, so a second of game time passes before blood is
        // compared.
        Play.Wait(1f);
        Assert.Equal(blood - damage, enemy.attr.bloodNow);
        Play.NoErrors();
    }

    [Fact]
    public void CardEffectFamiliesChangeTheFight()
    {
        var mg = Play.StartRoad(Play.Returning(Play.NewSave()));
        // Giving the enemy 999 blood means none of the plays below ends the fight.
        mg.enemyNow[0].attr.bloodNow = mg.enemyNow[0].attr.bloodMax = 999;
        // Armour, from the hand's computed number.
        Deal(mg, -4, 0);
        mg.playACard(0);
        Play.Wait(0.5f);
        // The armour card gives 3 plus armorChange. With armorChange at 0, the player ends with 3
        // armour.
        Assert.Equal(3 + mg.armorChange, mg.playerNow.attr.armorNow);
        // A state card comes into the slot and its effect holds while it is there.
        int damageChange = mg.damageChange;
        Deal(mg, 3003, 1);
        mg.playACard(1);
        Assert.Equal(30001, mg.handPack[1].id);
        Assert.Equal(damageChange + 1, mg.damageChange);
        // Noise: the first noise card puts the noise card in the slot.
        Deal(mg, 6006, 2);
        mg.playACard(2);
        Assert.Equal(10000, mg.handPack[2].id);
        Assert.Equal(2, mg.noiseNum);
        // Copies: a free random goods card comes into the slot.
        Deal(mg, 3002, 3);
        mg.playACard(3);
        // A cost of 0 in useCostBase[0] on the new card is what makes the copy free.
        Assert.Equal(0, mg.handPack[3].useCostBase[0]);
        // Coins and energy.
        Deal(mg, 35, 3);
        mg.playACard(3);
        Assert.Equal(20, mg.coin);
        // The bar is emptied first, so after card 78 the reading is only what that card adds: 2 of
        // 5.
        Play.Energy(mg, 0);
        Deal(mg, 78, 3);
        mg.playACard(3);
        Assert.Equal(2 / 5f, mg.energyBar.transform.localScale.x, 3);
        // A worry card that is played leaves the fight.
        int inFight = mg.fightPack.Count;
        Deal(mg, 20002, 3);
        mg.playACard(3);
        Assert.Equal(inFight - 1, mg.fightPack.Count);
        Play.NoErrors();
    }

    [Fact]
    public void WhatFollowsAPlayGoesByThePlayedCardNotTheOneDrawnIntoItsSlot()
    {
        var mg = Play.StartRoad(Play.Returning(Play.NewSave()));
        var enemy = mg.enemyNow[0];
        enemy.attr.bloodNow = enemy.attr.bloodMax = 999;
        // A toy whose play draws a state card into its slot is still the toy just played.
        var toy = Card(mg, 3003);
        // dept is changed on this copy only. After the play, toyCardState must be true even though
        // slot 0 now holds the state card.
        toy.dept = 4;
        Deal(mg, toy, 0);
        mg.playACard(0);
        Assert.Equal(30001, mg.handPack[0].id);
        Assert.True(mg.toyCardState);
        // The double shot hits again with the played card's damage, whatever the pile puts in its
        // slot: an armour card, then a worry.
        foreach (var refill in new[] { -4, 20001 })
        {
            mg.doubleState = 1;
            Deal(mg, -1, 2);
            // The damage is read from slot 2 before the play, while card -1 still sits there. The
            // check then uses the played card's number, whatever replaces it.
            int damage = mg.trueDamageFactor[2];
            mg.fightPack.Insert(0, Card(mg, refill));
            int blood = enemy.attr.bloodNow;
            mg.playACard(2);
            Play.Wait(1.5f);
            // Two hits of the played card's damage. For example, with damage 3 and 999 blood,
            // blood falls to 993.
            Assert.Equal(blood - 2 * damage, enemy.attr.bloodNow);
        }
        // A worry refunds energy, whatever card the pile puts in its place.
        mg.skillGarbageEnergy = 1;
        Play.Energy(mg, 0);
        Deal(mg, 20002, 1);
        mg.playACard(1);
        Assert.Equal(1 / 5f, mg.energyBar.transform.localScale.x, 3);
        Play.NoErrors();
    }

    [Fact]
    public void EffectRowsHitTheirCountAndReadTheirOwnSlot()
    {
        var mg = Play.StartRoad(Play.Returning(Play.NewSave()));
        var enemy = mg.enemyNow[0];
        enemy.attr.bloodNow = enemy.attr.bloodMax = 999;
        // The basketball hits three times.
        Deal(mg, 1002, 0);
        // The damage is read before the play. Three hits of it must land; for example, 4 each
        // gives 999 - 12 = 987.
        int damage = mg.trueDamageFactor[0];
        mg.playACard(0);
        Play.Wait(1f);
        Assert.Equal(999 - 3 * damage, enemy.attr.bloodNow);
        // A summon row repeats once more for its own slot's short bonus.
        var summon = Card(mg, -4);
        // The card's effect rows are replaced with a summon row and a second row. Setting
        // shortFactorChange2[2] to 1 gives slot 2 its bonus, so the summon adds trueArmorFactor[2]
        // twice.
        summon.useEffect = new[] { new[] { 0, 111, 2, 3 }, new[] { 0, 11, 1, 0 } };
        Deal(mg, summon, 2);
        mg.shortFactorChange2[2] = 1;
        // Armour and slot 2's armour factor are both read before the play, so the check measures
        // only what this play adds.
        int armour = mg.playerNow.attr.armorNow, each = mg.trueArmorFactor[2];
        mg.playACard(2);
        Assert.Equal(armour + 2 * each, mg.playerNow.attr.armorNow);
        // The energy row fills the bar only when every hand card is an animal.
        card Energy()
        {
            var c = Card(mg, 5000);
            c.useEffect = new[] { new[] { 0, 119, 0, 0 } };
            return c;
        }
        // First pass: slot 1 holds card -1, so not every hand card is an animal and the bar stays
        // at 0. Second pass: all four slots hold card 5000 copies and the bar fills to 1.
        foreach (var (second, full) in new[] { (-1, 0f), (5000, 1f) })
        {
            Deal(mg, 5000, 0);
            Deal(mg, second, 1);
            Deal(mg, 5000, 2);
            Deal(mg, Energy(), 3);
            // The bar is emptied before each play, so the reading comes only from the energy row.
            Play.Energy(mg, 0);
            mg.playACard(3);
            Assert.Equal(full, mg.energyBar.transform.localScale.x, 3);
        }
        Play.NoErrors();
    }

    [Fact]
    public void TheBookCardFliesBackAndIsPlayedAgainFree()
    {
        var mg = Play.StartRoad(Play.Returning(Play.NewSave()));
        mg.enemyNow[0].attr.bloodNow = mg.enemyNow[0].attr.bloodMax = 999;
        Deal(mg, 3012, 0);
        mg.playACard(0);
        Assert.Equal(1, mg.bookFlyState);
        Play.Wait(1.8f);
        Assert.Equal(1, mg.bookFlyState);
        // At least two hits of 3 have landed by now, so blood is at most 999 - 6 = 993.
        Assert.True(mg.enemyNow[0].attr.bloodNow <= 999 - 2 * 3);
        Play.NoErrors();
    }

    [Fact]
    public void CostsFollowTheHandsModifiersAndStayBetweenZeroAndFive()
    {
        var mg = Play.StartRoad(Play.Returning(Play.NewSave()));
        // shortEnergyChange and badCostChange are cleared so that only the long modifiers set
        // below move card 24 away from its base cost of 2.
        mg.shortEnergyChange = new int[4];
        mg.badCostChange = 0;
        for (int i = 0; i < 4; i++) Deal(mg, 24, i);
        Assert.Equal(new[] { 2, 2, 2, 2 }, mg.handCost);
        // A change of 2, then doubled, pushes the cost past 5, and setHandCost holds it at 5.
        mg.longEnergyChange = 2;
        mg.longEnergyDouble = 2;
        mg.setHandCost();
        Assert.Equal(5, mg.handCost[0]);
        // A change of -4 on a base of 2 would give -2, and setHandCost holds the cost at 0.
        mg.longEnergyChange = -4;
        mg.longEnergyDouble = 1;
        mg.setHandCost();
        Assert.Equal(0, mg.handCost[0]);
        mg.longEnergyChange = 0;
        // Card 20003 goes in slot 1. badCostDouble 2 drives its cost up to the cap of 5, then
        // badCost0State forces it to 0 despite the doubling. The card's cost label must show the
        // same 0.
        Deal(mg, 20003, 1);
        mg.badCostDouble = 2;
        mg.setHandCost();
        Assert.Equal(5, mg.handCost[1]);
        mg.badCost0State = true;
        mg.setHandCost();
        Assert.Equal(0, mg.handCost[1]);
        Assert.Equal("0", mg.handNode[1].GetComponent<card>().cardCostText.text);
    }

    [Fact]
    public void DamageGoesThroughIgnoreChargesThenArmourThenBlood()
    {
        var mg = Play.StartRoad(Play.Returning(Play.NewSave()));
        var p = mg.playerNow;
        // One ignore charge soaks up the whole first hit: after changeBlood(0, 5) the charge is
        // used up and blood is still 80.
        p.changeIgnore(1);
        p.changeBlood(0, 5);
        Assert.Equal(0, p.ignoreNum);
        Assert.Equal(80, p.attr.bloodNow);
        // changeBlood(2, 4) gives 4 armour. The next 10-point hit takes those 4 armour first and
        // then 6 blood: 80 - 6 = 74.
        p.changeBlood(2, 4);
        p.changeBlood(0, 10);
        Assert.Equal(0, p.attr.armorNow);
        Assert.Equal(74, p.attr.bloodNow);
        // Mode 6 won't take the last point. Asking for 74 when blood is 74 returns false and
        // changes nothing, while 73 returns true and leaves 1.
        Assert.False(p.changeBlood(6, 74));
        Assert.True(p.changeBlood(6, 73));
        Assert.Equal(1, p.attr.bloodNow);
        // A 500-point heal in mode 1 stops at 80.
        p.changeBlood(1, 500);
        Assert.Equal(80, p.attr.bloodNow);
        // With getArmorMax at 3, asking for 10 armour keeps only 3.
        p.getArmorMax = 3;
        p.changeBlood(2, 10);
        Assert.Equal(3, p.attr.armorNow);
    }

    [Fact]
    public void MidFightControlsWork()
    {
        var mg = Play.Returning(Play.NewSave());
        // Road 3 has two enemies, so target starts at 1 and the change-target button moves it to
        // 0.
        mg.roadNum = 2;
        Play.StartRoad(mg);
        Assert.Equal(1, mg.target);
        Play.Click("changeTargetButton");
        Assert.Equal(0, mg.target);
        // The enemies' introduction steps through them, each arrow hidden at its end.
        Assert.True(Host.Click(mg.enemyNow[0].transform.Find("player").gameObject));
        Assert.Null(Program.Find("enemyMessage(Clone)/left"));
        Play.Click("enemyMessage(Clone)/right");
        Assert.Null(Program.Find("enemyMessage(Clone)/right"));
        Play.Click("enemyMessage(Clone)/left");
        Assert.Null(Program.Find("enemyMessage(Clone)/left"));
        Play.Click("enemyMessage(Clone)/yes");
        // The speed button cycles: one click gives timeScale 0.5, and two more bring it back to 1.
        Play.Click("speedButtonNode");
        Assert.Equal(0.5f, Time.timeScale);
        Play.Click("speedButtonNode");
        Play.Click("speedButtonNode");
        Assert.Equal(1f, Time.timeScale);

        // The pack and skill lists pause the game (timeScale 0), and closing them brings it back
        // to 1.
        Play.Click("packButtonNode");
        Assert.Contains("showCard(Clone)/title: 物品与烦恼", Play.Screen);
        Assert.Equal(0f, Time.timeScale);
        Play.Click("showCard(Clone)/close");
        Play.Click("skillButtonNode");
        Assert.Contains("showCard(Clone)/title: 技能一览", Play.Screen);
        Play.Click("showCard(Clone)/close");
        Assert.Equal(1f, Time.timeScale);

        // Answering no to the pause question keeps playing. Answering yes goes back to the start
        // screen after a frame.
        Play.Click("topNode/pauseButton");
        Play.Click("ask(Clone)/no");
        Assert.Equal(1f, Time.timeScale);
        Play.Click("topNode/pauseButton");
        Play.Click("ask(Clone)/yes");
        Host.Frame();
        // The failure message carries the screen dump and the logged errors.
        Assert.True(Play.Screen.Contains("startNode/step1/startButtonNode [button]"), Play.Screen + string.Join("\n", Host.Errors));
        Play.NoErrors();
    }

    [Fact]
    public void EnemiesCloseInAttackAndUseTheirSkills()
    {
        var mg = Play.StartRoad(Play.Returning(Play.NewSave()));
        var enemy = mg.enemyNow[0];
        float x = mg.enemysTrans.GetComponent<RectTransform>().anchoredPosition.x;
        int blood = mg.playerNow.attr.bloodNow;
        // The wait covers one attack period plus 1.5 s. By then the enemy group has moved right
        // and the player has lost attackBase blood exactly once.
        Play.Wait(enemy.trueAttackSpeed + 1.5f);
        Assert.True(mg.enemysTrans.GetComponent<RectTransform>().anchoredPosition.x > x);
        Assert.Equal(blood - enemy.attr.attackBase, mg.playerNow.attr.bloodNow);

        // On entry: attack +1 for every enemy; timed: a heal every 10 seconds.
        enemy.effect = new[] { new[] { 1, 1, 0 }, new[] { 4, 1, 3 } };
        int attack = enemy.attr.attackBase;
        enemy.activeEnemy();
        Assert.Equal(attack + 1, enemy.attr.attackBase);
        enemy.attr.bloodNow = 1;
        mg.enemysTrans.GetComponent<RectTransform>().anchoredPosition = new Vector2(-450, -20);
        Play.Wait(1.2f);
        // The timed row has healed 3 by now: 1 + 3 = 4.
        Assert.Equal(4, enemy.attr.bloodNow);

        // The enemy introduction shows this enemy type's name and description text.
        Assert.True(Host.Click(enemy.transform.Find("player").gameObject));
        var screen = Play.Screen;
        Assert.Contains("enemyMessage(Clone)/name: 小喽啰", screen);
        Assert.Contains("enemyMessage(Clone)/des: 没什么本事", screen);
    }

    [Fact]
    public void StateCardsCountDownAndLeaveTheHand()
    {
        var mg = Play.StartRoad(Play.Returning(Play.NewSave()));
        mg.enemyNow[0].attackCantTime = 100;
        int damageChange = mg.damageChange;
        Deal(mg, 3003, 0);
        mg.playACard(0);
        Assert.Equal(30001, mg.handPack[0].id);
        // The test allows up to 20 s for the state card to leave slot 0. Once it is gone,
        // damageChange must be back to its value before the play.
        Assert.True(Play.Until(() => mg.handPack[0].id != 30001, 20));
        Assert.Equal(damageChange, mg.damageChange);
    }

    [Fact]
    public void FourComboCardsInHandStrikeEveryEnemy()
    {
        var mg = Play.StartRoad(Play.Returning(Play.NewSave()));
        mg.enemyNow[0].attr.bloodMax = 500;
        mg.enemyNow[0].attr.bloodNow = 500;
        // The slots alternate cards 3008 and 44. With these four in hand, 0.6 s later the first
        // enemy must have lost 2 blood without any card being played.
        foreach (var i in new[] { 0, 1, 2, 3 }) Deal(mg, i % 2 == 0 ? 3008 : 44, i);
        Play.Wait(0.6f);
        Assert.Equal(500 - 2, mg.enemyNow[0].attr.bloodNow);
    }

    [Fact]
    public void CaughtWithNoAdEndsTheRunInTheSummary()
    {
        var mg = Play.StartRoad(Play.Returning(Play.NewSave()));
        // Putting the enemy group on the player's position triggers the caught question within 2
        // s.
        mg.enemysTrans.GetComponent<RectTransform>().anchoredPosition = mg.playerNow.GetComponent<RectTransform>().anchoredPosition;
        Play.Until(() => Program.Find("ask(Clone)/yes") != null, 2);
        Play.Click("ask(Clone)/yes");
        // With no ad ready, yes only shows the no-ad tip. Answering no then sets player state -1,
        // shows the end screen and clears haveSaveData.
        Assert.Contains("当前没有广告", Play.Screen);
        Play.Click("ask(Clone)/no");
        Assert.Equal(-1, mg.playerNow.state);
        Assert.True(Play.Until(() => mg.endNode.activeSelf, 5));
        Assert.Contains("endNode/endNodetitle: 失败……", Play.Screen);
        Assert.False(ES3.Load<bool>("haveSaveData"));
    }

    [Fact]
    public void CaughtWithAnAdPushesTheEnemiesBack()
    {
        var mg = Play.Returning(Play.NewSave());
        // A home-screen ad watched first gives its reward once only.
        Play.AdReady();
        Play.Click("startNode/step1/mainAdsButton");
        Play.Wait(0.1f);
        Play.StartRoad(mg);
        mg.enemysTrans.GetComponent<RectTransform>().anchoredPosition = mg.playerNow.GetComponent<RectTransform>().anchoredPosition;
        Play.Until(() => Program.Find("ask(Clone)/yes") != null, 2);
        Play.AdReady();
        float x = mg.enemysTrans.GetComponent<RectTransform>().anchoredPosition.x;
        Play.Click("ask(Clone)/yes");
        Assert.True(mg.haveReborn);
        // The revive pushes the enemies back by 400, and the one-unit range allows for float
        // error.
        Assert.InRange(mg.enemysTrans.GetComponent<RectTransform>().anchoredPosition.x, x - 400, x - 399);
        Assert.Equal(1f, Time.timeScale);
        Play.Wait(0.1f);
        // After both ads, adsDiamondTimes is 1, so the home-screen reward was counted only once.
        Assert.Equal(1, mg.adsDiamondTimes);
    }

    [Fact]
    public void DeathOffersTheAdThenEndsTheRun()
    {
        var mg = Play.StartRoad(Play.Returning(Play.NewSave()));
        // Mode 5 takes all 80 blood at once, which opens the death question.
        mg.playerNow.changeBlood(5, 80);
        Assert.Contains("ask(Clone)/name: 你的生命为0了", Play.Screen);
        Play.Click("ask(Clone)/no");
        Assert.True(Play.Until(() => mg.endNode.activeSelf, 10));
        Assert.Contains("endNode/endNodetitle: 失败……", Play.Screen);
    }

    // The offered building whose name holds the given text.
    static Transform Building(mainGame mg, string name) =>
        mg.nextSceneOnNode.transform.Cast<Transform>().First(t => t.Find("name").GetComponent<TMPro.TextMeshProUGUI>().text.Contains(name));

    [Fact]
    public void AWonRoadPaysHealsAndLeadsToTheBuildingChoiceAndTheNextRoad()
    {
        var mg = Play.Returning(Play.NewSave());
        mg.addSkillEffect(mg.tools.skillConfig[0]);
        mg.addSkillEffect(mg.tools.skillConfig[18]);
        Play.StartRoad(mg);
        Deal(mg, -1, 0);
        // The damage text shown on road 1 is saved so it can be compared with the same card on
        // road 2.
        var damageShown = mg.handNode[0].GetComponent<card>().cardDesText.text;
        mg.coin = 1000;
        // Three copies each of the workshop (water bar) and the net bar among eight ids, six of which
        // are offered, so both always are.
        mg.tools.extraBuildIds = new[] { 2, 3, 2, 3 };
        mg.playerNow.attr.bloodNow = 50;
        // Mode 5 with 999 kills the only enemy and ends the road at once. startState goes false,
        // skillEndRecover heals the player and missionRewardCoin is paid.
        mg.enemyNow[0].changeBlood(5, 999);
        Assert.False(mg.startState);
        Assert.Equal(50 + mg.skillEndRecover, mg.playerNow.attr.bloodNow);
        Assert.Equal(1000 + mg.missionRewardCoin, mg.coin);
        Assert.True(Play.Until(() => mg.randEndBuild != null && mg.otherButton.gameObject.activeSelf, 10));
        Assert.Equal(6, mg.nextSceneOnNode.transform.childCount);
        // The net bar with no worries to remove is refused before anything is paid.
        Assert.True(Host.Click(Building(mg, "Netbar").gameObject));
        Assert.Contains("没有烦恼可以移除了", Play.Screen);
        Assert.Equal(1000 + mg.missionRewardCoin, mg.coin);
        // The workshop: pay 100, heal, then move on.
        mg.playerNow.attr.bloodNow = 10;
        Assert.True(Host.Click(Building(mg, "Workshop").gameObject));
        Assert.Equal(900 + mg.missionRewardCoin, mg.coin);
        Assert.True(Play.Until(() => mg.playerNow.attr.bloodNow > 10, 6));
        // The test waits until only the chosen building's node is left and otherButton is shown
        // before moving on.
        Play.Until(() => mg.otherButton.gameObject.activeSelf && mg.nextSceneOnNode.transform.childCount == 1, 3);
        Host.Click(mg.otherButton.gameObject);
        Assert.True(Play.Until(() => mg.startState, 15));
        Assert.Equal(2, mg.roadNum);
        Assert.Equal(0, mg.nextSceneOnNode.transform.childCount);
        // The next road starts from the same per-fight values: the same card shows the same damage.
        Deal(mg, -1, 0);
        Assert.Equal(damageShown, mg.handNode[0].GetComponent<card>().cardDesText.text);
    }

    static void Visit(mainGame mg, int building)
    {
        // Fills randEndBuild with one building and sets ind to 0, the state that actEvent reads.
        // It then starts that private coroutine by reflection and gives its screen 1.1 s to open.
        // GetMethod returns null if no private instance method named actEvent exists, and Invoke
        // then throws.
        mg.randEndBuild = new[] { building };
        mg.ind = 0;
        mg.StartCoroutine((IEnumerator)typeof(mainGame).GetMethod("actEvent", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(mg, null));
        Play.Wait(1.1f);
    }

    [Fact]
    public void EachBuildingRunsItsEvent()
    {
        var mg = Play.StartRoad(Play.Returning(Play.NewSave()));
        mg.startState = false;
        mg.enemyNow[0].moveState = false;
        // Gym: upgrade a card.
        Visit(mg, 1);
        Play.Click("showCard(Clone)/scroll/view/content/card(Clone)");
        Play.Click("upgrade(Clone)/yes");
        // After one upgrade, exactly one deck card must have haveUp set.
        Assert.Single(mg.goodPackNow, c => c.haveUp);
        // Net bar: remove a worry.
        mg.badPackNow.Add(Card(mg, 20001));
        Visit(mg, 3);
        Play.Click("showCard(Clone)/scroll/view/content/card(Clone)");
        Assert.Empty(mg.badPackNow);
        // School: learn a skill.
        Visit(mg, 5);
        Play.Wait(0.5f);
        Play.Click("chooseCard(Clone)/skill(Clone)");
        Assert.True(Play.Until(() => mg.skillPack.Count == 2, 3));
        // Shop: a card bought for its price, swapped for one of the deck.
        mg.coin = 500;
        Visit(mg, 4);
        Play.Click("shop(Clone)/items/card(Clone)");
        Play.Wait(0.5f);
        Assert.True(Play.Click("shop(Clone)/exchange/card(Clone)[1]"));
        // After one purchase, the coin count must fall by between 90 and 220.
        Assert.InRange(mg.coin, 500 - 220, 500 - 90);
        // The new card replaces one deck card, so the deck stays at 10.
        Assert.Equal(10, mg.goodPackNow.Count);
        Play.Click("shop(Clone)/close");
        Assert.Equal("好像买到了不错的东西", mg.otherTitle.text);
        // Rest: full health, then straight on to the next road.
        mg.playerNow.attr.bloodNow = 5;
        Assert.Equal(1f, Time.timeScale);
        Visit(mg, -1);
        Assert.True(mg.playerNow.attr.bloodMax == mg.playerNow.attr.bloodNow, mg.playerNow.state + " " + string.Join("\n", Host.Errors));
        Assert.True(Play.Until(() => mg.roadNum == 2, 3));
        Play.NoErrors();
    }

    [Fact]
    public void EventsApplyTheirCostAndEffect()
    {
        var mg = Play.StartRoad(Play.Returning(Play.NewSave()));
        mg.startState = false;
        mg.enemyNow[0].moveState = false;
        // randEvent lists every event index in order, so after event n, randEventNow becomes n + 1
        // (2 gives 3, and 6 gives 7).
        mg.randEvent = Enumerable.Range(0, mg.tools.eventConfig.Count).ToList();
        // Event 2: pay 20 coins, earn 40.
        mg.randEventNow = 2;
        mg.coin = 30;
        // Building 0 runs the event that randEventNow selects.
        Visit(mg, 0);
        Play.Click("eventNode(Clone)/suck2");
        // 30 - 20 + 40 = 50.
        Assert.Equal(50, mg.coin);
        Assert.Equal(3, mg.randEventNow);
        // Event 6 costs 10 coins that are not there: nothing happens until the player leaves.
        mg.randEventNow = 6;
        mg.coin = 5;
        Visit(mg, 0);
        Play.Click("eventNode(Clone)/suck2");
        Assert.Empty(mg.badPackNow);
        Play.Click("eventNode(Clone)/end");
        Assert.Equal(7, mg.randEventNow);
        // Event 1: pay 5 blood, heal 10.
        mg.randEventNow = 1;
        mg.playerNow.attr.bloodNow = 50;
        Visit(mg, 0);
        Play.Click("eventNode(Clone)/suck2");
        // 50 - 5 + 10 = 55.
        Assert.Equal(55, mg.playerNow.attr.bloodNow);
        // Event 12: all coins gone, full health.
        mg.randEventNow = 12;
        mg.coin = 70;
        Visit(mg, 0);
        Play.Click("eventNode(Clone)/suck");
        Assert.Equal(0, mg.coin);
        Assert.Equal(mg.playerNow.attr.bloodMax, mg.playerNow.attr.bloodNow);
        Play.NoErrors();
    }

    [Fact]
    public void ABossRoadOffersTwoSkillChoicesThenTheNextStreet()
    {
        var mg = Play.Returning(Play.NewSave());
        // Road 5 is the boss road, with one enemy of type 1.
        mg.roadNum = 4;
        Play.StartRoad(mg);
        Assert.Equal(5, mg.roadNum);
        Assert.Equal(1, mg.enemyNow.Single().type);
        int skills = mg.skillPack.Count;
        // On road 5 every house reads as the rest room; only the rest itself is offered here.
        mg.tools.extraBuildIds = new[] { -1, -1, -1 };
        mg.enemyNow[0].changeBlood(5, 999);
        Assert.True(Play.Until(() => Program.Find("chooseCard(Clone)/skill(Clone)") != null, 10));
        Assert.Contains("chooseCard(Clone)/title: 选择1个技能学习", Play.Screen);
        // Two choices, or three once the double-learn skill is among them; a skill picked once
        // can't be picked again.
        for (int i = 0; i < 3 && Program.Find("chooseCard(Clone)/skill(Clone)") != null; i++)
            Play.Click(Play.Screen.Split('\n').First(l => l.StartsWith("chooseCard(Clone)/skill(Clone)") && l.EndsWith(" [button]"))[..^" [button]".Length]);
        Assert.InRange(mg.skillPack.Count, skills + 2, skills + 3);
        Assert.True(Host.Click(Building(mg, "休息室").gameObject));
        Assert.True(Play.Until(() => mg.startState, 20));
        Assert.Equal(2, mg.streetNum);
        // After the rest the run moves to street 2, road 1, and the building nodes are cleared.
        Assert.Equal(1, mg.roadNum);
        Assert.Equal(0, mg.nextSceneOnNode.transform.childCount);
        Play.NoErrors();
    }

    [Fact]
    public void ACardChoiceSwapsTheOfferedCardForOneOfTheDeckAndASkillChoiceOffersWhatIsLeft()
    {
        var mg = Play.Returning(Play.NewSave());
        // The deck ends as just the offered card after the swap, so before the swap it must hold
        // this card alone.
        mg.goodPackNow.Add(Card(mg, -1));
        mg.chooseACard(3, 0, () => { }, -1, new[] { 66, 33 });
        Play.Wait(0.4f);
        var offered = Program.Find("chooseCard(Clone)/card(Clone)[1]").GetComponent<card>().cardName;
        Play.Click("chooseCard(Clone)/card(Clone)[1]");
        Play.Click("chooseCard(Clone)/exchange/card(Clone)");
        Assert.Equal(offered, mg.goodPackNow.Single().cardName);
        Assert.DoesNotContain("chooseCard(Clone)", Play.Screen);
        // After the choice closes, the coin text colour must be opaque black.
        Assert.Equal(new Color(0, 0, 0, 1), mg.mainCoinNum.color);

        // Two skills are left to learn at this step, though more are unowned: the choice offers
        // one of them, and once both are learned a draw still ends.
        var learnable = mg.tools.skillConfig.Values.Where(s => s.unlock == 0).ToList();
        // Owning every learnable skill except the first two leaves only those two to offer.
        mg.skillPack = learnable.Skip(2).ToList();
        // The call runs on a task with a 5 s limit, so a draw that never ends fails the test
        // instead of hanging it.
        Assert.True(Task.Run(() => mg.chooseACard(3, 1, () => { }, 1)).Wait(5000));
        Assert.Contains(Program.Find("chooseCard(Clone)/skill(Clone)").GetComponent<skill>().skillName, learnable.Take(2).Select(s => s.skillName));
        mg.skillPack = learnable;
        Assert.True(Task.Run(() => mg.randomASkill()).Wait(5000));
    }

    [Fact]
    public void TheLastBossRoadEndsInTheWinEndingAndUnlocksTheNextStep()
    {
        var mg = Play.Returning(Play.NewSave());
        // Street 3, road 4 leads to the last boss road.
        mg.streetNum = 3;
        mg.roadNum = 4;
        Play.StartRoad(mg);
        Assert.Equal(5, mg.roadNum);
        Assert.Equal(1, mg.enemyNow.Single().type);
        mg.enemyNow[0].changeBlood(5, 999);
        Assert.True(Play.Until(() => mg.endNode.activeSelf, 30));
        Assert.Contains("endNode/endNodetitle: 胜利……了吗？", Play.Screen);
        Play.Wait(3f);
        Assert.Equal(1, mg.stepNumHigh);
        Assert.Equal(1, ES3.Load<int>("stepNumHigh"));
        // The saved buffNum entries must add up to 3.
        Assert.Equal(3 * 1, ES3.Load<int[]>("buffNum").Sum());
        Assert.Contains("endNode/endNodeUnlock/text: 解锁第1阶段！", Play.Screen);
        Play.Click("endNode/endNodeButton");
        Host.Frame();
        Assert.Contains("startNode/step1/stepNumText: 1", Play.Screen);
        Play.NoErrors();
    }

    [Fact]
    public void TheGuideWalksAFirstPlayerThroughItsSteps()
    {
        var save = Play.NewSave();
        // Play.Launch is used instead of Play.Returning, so this save goes through the guide for a
        // first player.
        var mg = Play.Launch(save);
        Play.Click("guideNode/guideTalkNode/guideTalkButton");
        Play.Click("guideNode/guideButton");
        Assert.True(Play.Until(() => mg.startState, 15));
        Assert.Equal(10, mg.goodPackNow.Count);
        Play.Until(() => Play.Screen.Contains("能量条填满后"), 3);
        Play.Click("guideNode/guideTalkNode/guideTalkButton");
        Play.Click("guideNode/guideTalkNode/guideTalkButton");
        // Each guide stage is saved as guideStep: 1 after the fight hints and 2 after the building
        // hint.
        Assert.Equal(1, ES3.Load<int>("guideStep"));
        Assert.Equal(1f, Time.timeScale);
        mg.enemyNow[0].changeBlood(5, 999);
        Assert.True(Play.Until(() => Play.Screen.Contains("选择一座建筑"), 15));
        Play.Click("guideNode/guideTalkNode/guideTalkButton");
        Assert.Equal(2, ES3.Load<int>("guideStep"));
        Play.NoErrors();
    }
}
