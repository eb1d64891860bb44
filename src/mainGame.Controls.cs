/*
 * Runs the battle loop each frame and handles the battle's UI actions: pause, settings, ads,
 * buffs, card rewards and saving. Update moves the energy bar and the enemy group, checks whether
 * the last living enemy has reached the player, cycles cards in the four hand slots, fires the
 * timed skills and scrolls two building layers. pauseGame and setBuildingMoveState keep pause
 * counters, so nested windows stack and each close undoes one open. changeSpeed owns
 * gameTimeScale, and pauseGame puts it back into Time.timeScale when the last pause ends.
 * addRandomBuff banks charges in buffNum and buyABuff spends them; both write the array to ES3
 * under the same key.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using Newtonsoft.Json;
using System;
using UnityEngine.SceneManagement;
using TMPro;
using Wind.Advertisements;
using System.Runtime.CompilerServices;

public partial class mainGame : MonoBehaviour
{
    /// <summary>
    /// The battle block runs only while startState is set. The building scroll at the end is gated
    /// only by buildingMoveState, so the buildings keep moving outside a battle unless something is
    /// paused.
    /// </summary>
    void Update()
    {
        if (startState)
        {
            // The cap is checked before the growth is added, so the last frame under the cap can
            // carry the scale slightly past it.
            if (energyBar.transform.localScale.x < 1 + energyMaxChange / 5)
            {
                // Energy gain per second has three parts: a base rate, minus energyRunSpeed scaled
                // by (900 - playerX + enemiesX) / 900, plus a bonus scaled by the fraction of
                // health lost. For example, with the player at 300 and the enemy group at -450 the
                // middle term is 150/900 of energyRunSpeed. As the enemies move right, that term
                // grows and gain drops.
                float energyAdd = energyMoveSpeed - energyRunSpeed * (900 - playerNow.GetComponent<RectTransform>().anchoredPosition.x + enemysTrans.GetComponent<RectTransform>().anchoredPosition.x) / 900 + skillHurtEnergyRatio / 100 * (playerNow.attr.bloodMax - playerNow.attr.bloodNow) / playerNow.attr.bloodMax;
                // The clamp stops a close enemy group from draining the bar. Energy only ever
                // grows here.
                if (energyAdd < 0)
                {
                    energyAdd = 0;
                }
                // playerEnergySpeed * 5 sets how many seconds of unit gain it takes to add one
                // full bar width.
                energyBar.transform.localScale = new Vector2(energyBar.transform.localScale.x + 1 / (playerEnergySpeed*5) * Time.deltaTime * energyAdd, 1);
            }
            // playerSpeed grows with lost health and later scales how fast the enemy group drifts
            // back (see the move below).
            float playerSpeed = speedMoveSpeed + skillHurtSpeedRatio / 100 * (playerNow.attr.bloodMax-playerNow.attr.bloodNow) / playerNow.attr.bloodMax;
            Vector2 lastEnemyPosx=new Vector2();
            bool lastEnemyState=false;
            // The scan runs from the highest index down and stops at the first enemy whose state
            // is not -1. With no living enemy, lastEnemyState stays false and the catch test below
            // fails.
            for (int i = enemyNum-1; i >=0 ; i--)
            {
                if (enemyNow[i].state != -1)
                {
                    lastEnemyPosx = enemyNow[i].transform.position;
                    lastEnemyState = true;
                    break;
                }
            }
            // The test is true when the last living enemy's world x is within 80 units left of the
            // player, or past it. The non-short-circuit & evaluates both operands.
            if (lastEnemyPosx.x >= playerNow.transform.position.x - 80 & lastEnemyState)
            {
                // While catchState is set, nothing in this branch runs and the drift below is
                // skipped too, so the enemy group holds still during the dialog.
                if (!catchState)
                {
                // The catch-back skill is spent once: it pushes the group 400 units left over 0.2
                // s and clears its flag.
                if (skillCatchBackState && playerNow.state!=-1)
                {
                    skillCatchBackState = false;
                    enemysTrans.DOLocalMoveX(enemysTrans.GetComponent<RectTransform>().anchoredPosition.x - 400, 0.2f);
                    showSmallTips("辛辣填塞！");
                }
                else if (Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.WindowsPlayer && !haveReborn && playerNow.state != -1)//抓住！
                {
                    
                    // The do-while calls changeSpeed at least once and stops when the cycle
                    // returns to 1. From 1 that is three calls (0.5, 0.2, 1); from 0.5 it is two.
                    do
                    {
                        changeSpeed();
                    } while (gameTimeScale != 1);
                    // catchState is set before the pause so that later frames do not open a second
                    // dialog.
                    catchState = true;
                    pauseGame(1);
                    GameObject askNode = tools.setAObject(tools.loadPrefab("ask"), this.transform, new Vector2(0, 0));
                    askNode.transform.Find("name").GetComponent<UnityEngine.UI.Text>().text = "你被抓住了！观看广告可以将敌人弹开，是否要观看广告？";
                    askNode.transform.Find("yes").GetComponent<Button>().onClick.AddListener(() =>
                    {
                        tools.playAudio("click", false, 1);
                        // With useIE false the callback runs right after the ad starts. If no ad
                        // is ready, the empty second callback leaves the dialog open and the game
                        // stays paused, so the player can choose again.
                        playAds(() =>
                        {
                            pauseGame(-1);
                            haveReborn = true;
                            ES3.Save<bool>("haveReborn", haveReborn, settings);
                            // Here the 400-unit push is applied at once, not tweened, because the
                            // game is still paused when the callback runs.
                            enemysTrans.GetComponent<RectTransform>().anchoredPosition = new Vector2(enemysTrans.GetComponent<RectTransform>().anchoredPosition.x - 400, enemysTrans.GetComponent<RectTransform>().anchoredPosition.y);
                            Destroy(askNode);
                            catchState=false;
                        }, () =>
                        {

                        }, false);
                    });
                    // The no path releases this dialog's pause before getCaught. catchState is
                    // left set.
                    askNode.transform.Find("no").GetComponent<Button>().onClick.AddListener(() =>
                    {
                        pauseGame(-1);
                        tools.playAudio("click", false, 1);
                        getCaught();
                        Destroy(askNode);
                    });

                }//没复活
                else
                {
                    // This branch runs on Windows editor or player builds, after the one reborn
                    // has been used, or when the player's state is -1. It resets the speed to 1
                    // and calls getCaught without offering an ad.
                    do
                    {
                        changeSpeed();
                    } while (gameTimeScale != 1);
                    getCaught();
                }
                 }
            }
            else
            {
                // The group shifts by -playerMoveSpeed * dt * (2 - playerSpeed). At playerSpeed 1
                // it moves at the full rate, at 1.5 at half the rate, at 2 it stops, and above 2
                // the sign flips.
                enemysTrans.GetComponent<RectTransform>().anchoredPosition = new Vector2(enemysTrans.GetComponent<RectTransform>().anchoredPosition.x + (-playerMoveSpeed * Time.deltaTime*(2-playerSpeed)),  enemysTrans.GetComponent<RectTransform>().anchoredPosition.y);
            }
            // DOComplete ends any running move tween first. Otherwise the tween would keep writing
            // the position on later frames and undo the -450 clamp.
            if (enemysTrans.GetComponent<RectTransform>().anchoredPosition.x < -450)
            {
                //直接调到
                enemysTrans.DOComplete();
                enemysTrans.GetComponent<RectTransform>().anchoredPosition = new Vector2(-450, enemysTrans.GetComponent<RectTransform>().anchoredPosition.y);
            }
            // The label shows whole seconds, truncated: 12.9 s is shown as "12s".
            battleSch += Time.deltaTime;
            battleSchText.text = ((int)battleSch).ToString() + "s";
            //摸牌，4张牌循环。
            for (int i = 0; i < 4; i++) { if (!stateStayState || (stateStayState && handPack[i].effect[0][1] == 312)) {
                    // Only type-1 cards, other than id 10000, count down. fillAmount advances by
                    // 1/stateTimeBase per second, while stateTimeNow counts down the time that is
                    // left.
                    if (handPack[i].type == 1 && handPack[i].id!=10000)
                    {
                        //需要恢复时间
                        handNode[i].GetComponent<card>().countNow.fillAmount += 1 / handPack[i].stateTimeBase * Time.deltaTime;
                        handPack[i].stateTimeNow -= Time.deltaTime;
                        // On expiry the slot's node is destroyed and refilled from the front of
                        // fightPack. drawCard must read fightPack[0] before RemoveAt drops it, and
                        // renewNextCard then shows the new front card.
                        if (handPack[i].stateTimeNow <= 0)
                        {
                            Destroy(handNode[i]);
                            drawCard(fightPack[0], i);
                            fightPack.RemoveAt(0);
                            renewNextCard();
                        }
                    }
                } }
            sch1 += Time.deltaTime;
            // The counter is reset to 0, not reduced by 1, so leftover time is lost. At 0.3 s
            // frames it fires at 1.2 s, then every 4 frames.
            if (sch1 > 1)
            {
                sch1 = 0;
                if (sch1Damage != 0)
                {
                    // This loop covers all of enemyNow.Count. The skill timers below cover only
                    // the first enemyNum entries.
                    for (int i = 0; i < enemyNow.Count; i++)
                    {
                        enemyNow[i].changeBlood(0, sch1Damage, -1);
                    }
                }
                if (sch1Armor!=0)
                {
                    playerNow.changeBlood(2, sch1Armor, -1);
                }
                if (sch1GetDamage != 0)
                {
                    playerNow.changeBlood(0, sch1GetDamage, -1);
                }
            }
            sch2 += Time.deltaTime;
            // Every period, each hand card whose second use effect has code 206 adds its value to
            // that slot's shortFactorChange1. setHandMoveFactor then recalculates.
            if (sch2 > 2)
            {
                sch2 = 0;
                for (int i = 0; i < 4; i++)
                {
                    // The Length check keeps useEffect[1] in range for cards with fewer than two
                    // effects.
                    if (handPack[i].useEffect.Length >= 2 && handPack[i].useEffect[1][1] == 206)
                    {
                        shortFactorChange1[i] += handPack[i].useEffect[1][2];
                        setHandMoveFactor();
                    }
                }
            }
            // The schedule keeps resetting, but the state flag lets damageDouble rise only once
            // per battle state. Later periods do nothing.
            if(skillDoubleDamageTime>0)
            {
                skillDoubleDamageSch += Time.deltaTime;
                if(skillDoubleDamageSch >= skillDoubleDamageTime)
                {
                    skillDoubleDamageSch = 0;
                    if(!skillDoubleDamageState)
                    {
                        skillDoubleDamageState=true;
                        damageDouble++;
                        setHandMoveFactor();
                        // leftTalkStand picks the third showTalk argument, 1 or 0. The same
                        // pattern follows for each timed skill.
                        if (playerNow.leftTalkStand)
                        {
                            playerNow.showTalk(100, 1.5f, 1);
                        }
                        else
                        {
                            playerNow.showTalk(100, 1.5f, 0);
                        }
                    }
                }
            }
            // The same one-shot pattern as the damage double, applied to armorDouble.
            if (skillDoubleArmorTime > 0)
            {
                skillDoubleArmorSch += Time.deltaTime;
                if (skillDoubleArmorSch >= skillDoubleArmorTime)
                {
                    skillDoubleArmorSch = 0;
                    if (!skillDoubleArmorState)
                    {
                        skillDoubleArmorState = true;
                        armorDouble++;
                        setHandMoveFactor();
                        if (playerNow.leftTalkStand)
                        {
                            playerNow.showTalk(101, 1.5f, 1);
                        }
                        else
                        {
                            playerNow.showTalk(101, 1.5f, 0);
                        }
                    }
                }
            }
            // Unlike the doubles, this and the timers below repeat on every period: each expiry
            // resets the counter and acts again.
            if (skillTimeArmor1Time > 0)
            {
                skillTimeArmor1Sch += Time.deltaTime;
                if (skillTimeArmor1Sch >= skillTimeArmor1Time)
                {
                    skillTimeArmor1Sch = 0;
                    playerNow.changeBlood(2, 1, -1);
                    if (playerNow.leftTalkStand)
                    {
                        playerNow.showTalk(102, 1.5f, 1);
                    }
                    else
                    {
                        playerNow.showTalk(102, 1.5f, 0);
                    }
                }
            }
            // Adds energy through changeEnergy once per skillAddEnergyTime seconds.
            if (skillAddEnergyTime > 0)
            {
                skillAddEnergySch += Time.deltaTime;
                if (skillAddEnergySch >= skillAddEnergyTime)
                {
                    skillAddEnergySch = 0;
                    changeEnergy(1, 1);
                    if (playerNow.leftTalkStand)
                    {
                        playerNow.showTalk(103, 1.5f, 1);
                    }
                    else
                    {
                        playerNow.showTalk(103, 1.5f, 0);
                    }
                }
            }
            if (skillTimeArmor5Time > 0)
            {
                skillTimeArmor5Sch += Time.deltaTime;
                if (skillTimeArmor5Sch >= skillTimeArmor5Time)
                {
                    skillTimeArmor5Sch = 0;
                    playerNow.changeBlood(2, 5, -1);
                    if (playerNow.leftTalkStand)
                    {
                        playerNow.showTalk(104, 1.5f, 1);
                    }
                    else
                    {
                        playerNow.showTalk(104, 1.5f, 0);
                    }
                }
            }
            // This hits the first enemyNum entries of enemyNow, whatever their state.
            if (skillTimeDamage1Time > 0)
            {
                skillTimeDamage1Sch += Time.deltaTime;
                if (skillTimeDamage1Sch >= skillTimeDamage1Time)
                {
                    skillTimeDamage1Sch = 0;
                    for (int i = 0; i < enemyNum; i++)
                    {
                        enemyNow[i].changeBlood(0,1,-1);
                    }
                    if (playerNow.leftTalkStand)
                    {
                        playerNow.showTalk(105, 1.5f, 1);
                    }
                    else
                    {
                        playerNow.showTalk(105, 1.5f, 0);
                    }
                }
            }
            if (skillTimeDamage5Time > 0)
            {
                skillTimeDamage5Sch += Time.deltaTime;
                if (skillTimeDamage5Sch >= skillTimeDamage5Time)
                {
                    skillTimeDamage5Sch = 0;
                    for (int i = 0; i < enemyNum; i++)
                    {
                        enemyNow[i].changeBlood(0, 5, -1);
                    }
                    if (playerNow.leftTalkStand)
                    {
                        playerNow.showTalk(106, 1.5f, 1);
                    }
                    else
                    {
                        playerNow.showTalk(106, 1.5f, 0);
                    }
                }
            }
            // Calls changeIgnore(1) on the player once per period.
            if (skillTimeIgnoreTime > 0)
            {
                skillTimeIgnoreSch += Time.deltaTime;
                if (skillTimeIgnoreSch >= skillTimeIgnoreTime)
                {
                    skillTimeIgnoreSch = 0;
                    playerNow.changeIgnore(1);
                    if (playerNow.leftTalkStand)
                    {
                        playerNow.showTalk(107, 1.5f, 1);
                    }
                    else
                    {
                        playerNow.showTalk(107, 1.5f, 0);
                    }
                }
            }

        }
        //首部分移动
        if (buildingMoveState)
        {
            // Positions are world-space pixels scaled from a 1280-wide layout, so the scroll speed
            // and wrap points follow the screen width.
            for (int i = 0; i < buildFList.Count; i++)
            {
                // On a 1920-wide screen, 120 * 1920 / 1280 gives a front-layer speed of 180 px/s.
                // y is pinned to the layer node.
                buildFList[i].transform.position = new Vector2(buildFList[i].transform.position.x - 120 * Screen.width / 1280 * Time.deltaTime, buildFNode.transform.position.y);
                // On that screen an item wraps when x falls below -150 and jumps to 4650. That
                // leaves room for the rest of the list before it comes back into view.
                if (buildFList[i].transform.position.x < (-100) * Screen.width / 1280)
                {
                    buildFList[i].transform.position = new Vector2((3100) * Screen.width / 1280, buildFNode.transform.position.y);
                    // Random.Range with int bounds excludes the top, so sprites build1 through
                    // build16 are chosen.
                    buildFList[i].GetComponent<Image>().sprite = tools.buildImage.GetSprite("build" + UnityEngine.Random.Range(1, 17));
                }
            }
            for (int i = 0; i < buildBList.Count; i++)
            {
                // The back layer moves at 0.8 of the front speed, 144 px/s at 1920 wide.
                buildBList[i].transform.position = new Vector2(buildBList[i].transform.position.x - 120 * 0.8f * Screen.width / 1280 * Time.deltaTime, buildBNode.transform.position.y);
                if (buildBList[i].transform.position.x < (-100) * Screen.width / 1280)
                {
                    buildBList[i].transform.position = new Vector2((3100) * Screen.width / 1280, buildBNode.transform.position.y);
                    buildBList[i].GetComponent<Image>().sprite = tools.buildImage.GetSprite("build" + UnityEngine.Random.Range(1, 17));
                }
            }
        }
    }
    /// <summary>
    /// Spawns a tip 270 units above centre, holds it 1.5 s, fades it over 0.5 s and destroys it.
    /// Several tips can stack at the same spot.
    /// </summary>
    public void showSmallTips(string s)
    {
        GameObject node1 = tools.setAObject(tools.loadPrefab("smallTips"), this.transform, new Vector2(0, 270));
        node1.GetComponent<CanvasGroup>().alpha = 1;
        node1.transform.Find("text").GetComponent<Text>().text = s;
        StartCoroutine(fadeOut());
        IEnumerator fadeOut()
        {
            // WaitForSeconds uses scaled time, so a tip stays while Time.timeScale is 0 and lasts
            // five times longer at speed 0.2.
            yield return new WaitForSeconds(1.5f);
            node1.GetComponent<CanvasGroup>().DOFade(0, 0.5f);
            yield return new WaitForSeconds(0.5f);
            Destroy(node1);
        }
    }
    /// <summary>
    /// Cycles the speed back to 1 before reloading, because Time.timeScale is global and carries
    /// across a scene load.
    /// </summary>
    public void restart()
    {
        do
        {
            changeSpeed();
        } while (gameTimeScale != 1);
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);//可以直接得到当前场景的名字
    }
    /// <summary>
    /// Pauses the game and opens a panel for one enemy, with arrows that step through the living
    /// enemies. The yes button releases the pause and closes the panel.
    /// </summary>
    public void showEnemyMessage(int index)
    {
        pauseGame(1);
        GameObject node2 = tools.setAObject(tools.loadPrefab("enemyMessage"), this.transform, new Vector2(0, 0));
        turn(index);
        List<int> showList = new List<int>();
        for (int i = 0; i < enemyNum; i++)
        {
            if (enemyNow[i].state != -1)
            {
                showList.Add(i);
            }
        }
        // showList holds only living enemies. The arrows are hidden at the ends, on opening and
        // after each step, so the index lookups never go out of range. An index that is not in
        // showList is not handled here.
        if (index == showList[0])
        {
            node2.transform.Find("left").gameObject.SetActive(false);
        }
        if (index == showList[showList.Count - 1])
        {
            node2.transform.Find("right").gameObject.SetActive(false);
        }
        // ind is one captured variable shared by both arrow handlers, so each step starts from
        // wherever the last one left off.
        int ind = index;
        node2.transform.Find("left").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
        {
            ind = showList[showList.IndexOf(ind) - 1];
            turn(ind);
            node2.transform.Find("left").gameObject.SetActive(ind != showList[0]);
            node2.transform.Find("right").gameObject.SetActive(true);
        });
        node2.transform.Find("right").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
        {
            ind = showList[showList.IndexOf(ind) + 1];
            turn(ind);
            node2.transform.Find("left").gameObject.SetActive(true);
            node2.transform.Find("right").gameObject.SetActive(ind != showList[showList.Count - 1]);
        });
        node2.transform.Find("yes").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
        {
            tools.playAudio("click", false, 1);
            pauseGame(-1);
            Destroy(node2);
        });
        // Reads the enemy's config by id for its name, its portrait ("character-" plus the config
        // id) and its skill text.
        void turn(int enemyIndex)
        {
            node2.transform.Find("name").GetComponent<UnityEngine.UI.Text>().text = tools.enemyConfig[enemyNow[enemyIndex].id].playerName;
            node2.transform.Find("image/mask/image").GetComponent<UnityEngine.UI.Image>().sprite = tools.cardImage.GetSprite("character-" + tools.enemyConfig[enemyNow[enemyIndex].id].id);
            node2.transform.Find("des").GetComponent<UnityEngine.UI.Text>().text = tools.enemyConfig[enemyNow[enemyIndex].id].skillDes;
        }
    }
    /// <summary>
    /// num adds to a pause count that is clamped at 0. Two open windows give 2, closing one leaves
    /// 1 and still paused, and -999 clears every pause at once. The same num is passed to the
    /// building counter.
    /// </summary>
    public void pauseGame(int num)
    {
        setBuildingMoveState(num);
        pauseCount += num;
        if (pauseCount < 0)
        {
            pauseCount = 0;
        }
        if (pauseCount == 0)
        {
            Time.timeScale = gameTimeScale;
            // Walk audio is unmuted only at speed 1, to match changeSpeed, which mutes it at 0.5
            // and 0.2.
            if (gameTimeScale == 1)
            {
                muteAllWalkAudio(false);
            }
        }
        else
        {
            Time.timeScale = 0;
            muteAllWalkAudio(true);
        }
    }
    /// <summary>
    /// The same clamped-counter pattern: buildings move only while the count is 0.
    /// </summary>
    public void setBuildingMoveState(int num)
    {
        buildingStateCount += num;
        if (buildingStateCount < 0)
        {
            buildingStateCount = 0;
        }
        if (buildingStateCount == 0)
        {
            buildingMoveState = true;
        }
        else
        {
            buildingMoveState = false;
        }
    }
    /// <summary>
    /// Slots 0 to 2 spend one banked charge, save the array and apply the buff. Slot 3 grants a
    /// random buff skill. Any other index only plays the click.
    /// </summary>
    public void buyABuff(int index)
    {
        tools.playAudio("click", false, 1);
        switch (index)
        {
            case 0:
                if (buffNum[0] > 0)
                {
                    buffNum[0] -= 1;
                    ES3.Save<int[]>("buffNum", buffNum, settings);
                    buffNumText[0].text = buffNum[0].ToString();
                    playerNow.changeBlood(4, 10, -1);
                    playerNow.changeBlood(1, 10, -1);
                }
                break;
            case 1:
                if (buffNum[1] > 0)
                {
                    buffNum[1] -= 1;
                    ES3.Save<int[]>("buffNum", buffNum, settings);
                    // buffDamage is not written here; saveBattleMessage stores it with the run.
                    buffDamage += 1;
                    buffNumText[1].text = buffNum[1].ToString();
                }
                break;
            case 2:
                if (buffNum[2] > 0)
                {
                    buffNum[2] -= 1;
                    ES3.Save<int[]>("buffNum", buffNum, settings);
                    changeCoin(1, 100);
                    buffNumText[2].text=buffNum[2].ToString();
                }
                break;
            case 3:
                // With buffAdvState set, the skill is granted when the ad closes, since useIE is
                // true. If no ad is ready, nothing is granted.
                if (buffAdvState)
                {
                    playAds(() =>
                    {
                        addRandomBuffSkill();
                    }, () =>
                    {

                    }, true);
                }//不用看广告
                else
                {
                    addRandomBuffSkill();
                }
                break;
        }
    }
    /// <summary>
    /// Returns num cards with distinct ids, drawn at random from randGoodsPool. The loop ends only
    /// once that many acceptable cards are found.
    /// </summary>
    public card[] randomCards(int num, int[] qualityRatio)
    {
        card[] cards = new card[num];
        int ind = 0;
        // A draw is rejected if stepNumHigh is below twice its unlock value, or if its id was
        // already accepted. A roll of 0 to 99 then sets the quality it needs. With qualityRatio
        // {30, 5}, rolls 0–5 need quality 2, 6–30 need quality 1 and 31–99 need quality 0. On
        // acceptance ind advances. Each retry rolls a new tier.
        bool rejectDraw() { if (stepNumHigh < cards[ind].unlock * 2) { return true; }; for (int i = 0; i < ind; i++) { if (cards[ind].id == cards[i].id) { return true; } }; int roll = UnityEngine.Random.Range(0, 100); if (roll <= qualityRatio[1]) { if (cards[ind].quality == 2) { ind++; return false; } return true; }; if (roll <= qualityRatio[0]) { if (cards[ind].quality == 1) { ind++; return false; } return true; }; if (cards[ind].quality == 0) { ind++; return false; } return true; };
        int drawn = 0;
        while (drawn < num)
        {
            // Each draw is a copy of the config entry, so changes to the returned cards do not
            // reach tools.cardConfig. A rejected draw is overwritten on the next pass.
            cards[ind] = (card)tools.CopyObject(tools.cardConfig[tools.constConfig[0].randGoodsPool[UnityEngine.Random.Range(0, tools.constConfig[0].randGoodsPool.Length)]].copy());
            if (rejectDraw()) { continue; }
            drawn += 1;
        }
        return cards;
    }
    /// <summary>
    /// Writes the current run to ES3 under fixed keys and sets haveSaveData.
    /// </summary>
    public void saveBattleMessage()
    {
        haveSaveData = true;
        ES3.Save<bool>("haveSaveData", haveSaveData, settings);
        ES3.Save<int>("streetNum", streetNum, settings);
        ES3.Save<int>("roadNum", roadNum, settings);
        ES3.Save<player.Attr>("playerNow", playerNow.attr, settings);
        ES3.Save<int>("stepNumNow", stepNumNow, settings);
        ES3.Save<List<int>>("randCommonEnemyArray", randCommonEnemyArray, settings);
        ES3.Save<List<int>>("randBossEnemyArray", randBossEnemyArray, settings);
        ES3.Save<List<int>>("randEvent", randEvent, settings);
        List<int[]> goodIdList = new List<int[]>();
        for (int i = 0; i < goodPackNow.Count; i++)
        {
            // Good cards are stored as [id, upgraded 1/0]. Bad cards use the same shape with 0,
            // and skills store only their id. Other card fields are not saved.
            goodIdList.Add(new int[] { goodPackNow[i].id, (goodPackNow[i].haveUp ? 1 : 0) });
        }
        ES3.Save<List<int[]>>("goodPackNow", goodIdList, settings);
        List<int[]> badIdList = new List<int[]>();
        for (int i = 0; i < badPackNow.Count; i++)
        {
            badIdList.Add(new int[] { badPackNow[i].id, 0 });
        }
        ES3.Save<List<int[]>>("badPackNow", badIdList, settings);
        List<int> skillIdList = new List<int>();
        for (int i = 0; i < skillPack.Count; i++)
        {
            skillIdList.Add(skillPack[i].id);
        }
        ES3.Save<List<int>>("skillPack", skillIdList, settings);
        ES3.Save<int>("coin", coin, settings);
        ES3.Save<int>("buffDamage", buffDamage, settings);
        ES3.Save<int>("randCommonNow", randCommonNow, settings);
        ES3.Save<int>("randBossNow", randBossNow, settings);
        ES3.Save<int>("randEventNow", randEventNow, settings);
    }
    /// <summary>
    /// haveWindow stops a second quit dialog from opening while one is up.
    /// </summary>
    public void pauseButton()
    {
        tools.playAudio("click", false, 1);
        if (!haveWindow)
        {
            changeTextColor(true);
            haveWindow = true;
            pauseGame(1);
            GameObject node = tools.setAObject(tools.loadPrefab("ask"), this.transform, new Vector2(0, 0));
            node.transform.Find("name").GetComponent<UnityEngine.UI.Text>().text = "是否要退出本局？";
            node.transform.Find("yes").GetComponent<Button>().onClick.AddListener(() =>
            {
                haveWindow = false;
                tools.playAudio("click", false, 1);
                // -999 clears every pending pause, so Time.timeScale is back to gameTimeScale
                // before restart cycles the speed and reloads.
                pauseGame(-999);
                restart();

            });
            node.transform.Find("no").GetComponent<Button>().onClick.AddListener(() =>
            {
                haveWindow = false;
                tools.playAudio("click", false, 1);
                changeTextColor(false);
                pauseGame(-1);
                Destroy(node);
            });
        }
    }
    /// <summary>
    /// Opens a help panel without pausing. Close destroys it.
    /// </summary>
    public void stepTips()
    {
        tools.playAudio("click", false, 1);
        GameObject node = tools.setAObject(tools.loadPrefab("stepTips"), this.transform, new Vector2(0, 0));
        node.transform.Find("close").GetComponent<Button>().onClick.AddListener(() =>
        {
            tools.playAudio("click", false, 1);
            Destroy(node);
        });
    }
    /// <summary>
    /// Opens the settings panel: two volume sliders that save on change, and an 8-digit code field.
    /// </summary>
    public void openSetting()
    {
        tools.playAudio("click", false, 1);
        GameObject settingNode = tools.setAObject(tools.loadPrefab("settingNode"), this.transform, new Vector2(0, 0));
        settingNode.SetActive(true);
        Slider bgm = settingNode.transform.Find("bgm").GetComponent<Slider>();
        Slider sfx = settingNode.transform.Find("sfx").GetComponent<Slider>();
        // The values are set before the new listeners are added, so the initial assignment does
        // not save or re-apply volume.
        bgm.value = bgmVolume;
        sfx.value = sfxVolume;
        bgm.onValueChanged.RemoveAllListeners();
        bgm.onValueChanged.AddListener((ff) =>
        {
            bgmVolume = ff;
            // Music volume is the slider value times bgmVolumeBase. Effects volume is applied only
            // to the player's walk audio here.
            bgmAudio.volume = bgmVolume * bgmVolumeBase;
            ES3.Save<float>("bgmVolume", bgmVolume, settings);
        });
        sfx.onValueChanged.RemoveAllListeners();
        sfx.onValueChanged.AddListener((ff) =>
        {
            sfxVolume = ff;
            ES3.Save<float>("sfxVolume", sfxVolume, settings);
            playerNow.walkAudio.volume = sfxVolume;
        });
        settingNode.transform.Find("close").GetComponent<Button>().onClick.AddListener(() =>
        {
            tools.playAudio("click", false, 1);
            Destroy(settingNode);
        });
        settingNode.transform.Find("code/button").GetComponent<Button>().onClick.AddListener(() =>
        {
            tools.playAudio("click", false, 1);
            // Codes that are not exactly 8 characters long are rejected with the error tip.
            char[] codeChars = settingNode.transform.Find("code").GetComponent<InputField>().text.ToCharArray();
            if (codeChars.Length == 8)
            {
                int[] digits = new int[8];
                for (int i = 0; i < 8; i++)
                {
                    digits[i] = int.Parse(codeChars[i].ToString());
                }
                bool have = false;
                // A stored code counts as a match only if all 8 digits agree. The inner loop
                // breaks at the first mismatch.
                for (int i = 0; i < codeDoneList.Count; i++)
                {
                    for (int j = 0; j < 8; j++)
                    {
                        if (digits[j] != codeDoneList[i][j])
                        {
                            break;
                        }
                        if (j == 7)
                        {
                            have = true;
                            break;
                        }
                    }
                }
                // A code is valid when d0*d2 equals the two-digit number d4d6, d1*d3 equals d5d7,
                // and d3 and d7 are non-zero. For example, 23450185: 2*4 = 08, 3*5 = 15.
                if (digits[0] * digits[2] == ((digits[4] * 10) + digits[6]) && (digits[1] * digits[3]) == ((digits[5] * 10) + digits[7]) && digits[3] != 0 && digits[7] != 0)
                {
                    if (!have)
                    {
                        // isCode allows one redemption while it is set. A second valid, unused
                        // code only shows a tip.
                        if (isCode)
                        {
                            showSmallTips("今天已经兑换过神秘代码了，明天再来吧！");
                        }
                        else
                        {
                            isCode = true;
                            ES3.Save<bool>("isCode", isCode, settings);
                            addRandomBuff();
                            codeDoneList.Add(digits);
                            ES3.Save<List<int[]>>("codeDoneList", codeDoneList, settings);
                        }
                    }
                    else
                    {
                        showSmallTips("这个神秘代码已经被兑换过了");
                    }
                }
                else
                {
                    showSmallTips("神秘代码错误！");
                }
            }
            else
            {
                showSmallTips("神秘代码错误！");
            }
        });
    }
    /// <summary>
    /// At most 10 rewarded ads count toward buffs. Each close adds one to the saved counter and
    /// banks a random buff.
    /// </summary>
    public void mainAds()
    {
        if (adsDiamondTimes < 10)
        {
            playAds(() =>
            {
                adsDiamondTimes += 1;
                ES3.Save<int>("adsDiamondTimes", adsDiamondTimes, settings);
                // The label shows ads remaining: after 3 watches it reads 7/10.
                mainAdsNumText.text = (10 - adsDiamondTimes) + "/10";
                addRandomBuff();
            }, () =>
            {

            }, true);
        }
        else
        {
            showSmallTips("今天已经看过10次广告了，明天再来吧！");
        }
    }
    /// <summary>
    /// Banks one random buff charge, shared with buyABuff's slots 0 to 2, and shows a card that
    /// pops in and shrinks away after 1.5 s.
    /// </summary>
    public void addRandomBuff()
    {
        GameObject buffNode = tools.setAObject(tools.loadPrefab("buff"), this.transform, new Vector2(UnityEngine.Random.Range(-300, 300), UnityEngine.Random.Range(-100, 100)));
        IEnumerator shrink()
        {
            yield return new WaitForSeconds(1.5f);
            // DOKill stops the pop-in scale tween if it is still running, so it cannot fight the
            // shrink.
            buffNode.transform.DOKill();
            buffNode.transform.DOScale(new Vector2(), 0.5f);
            yield return new WaitForSeconds(0.5f);
            Destroy(buffNode);
        }
        // The int overload excludes 3, so num is 0, 1 or 2, matching buyABuff's first three cases.
        int num = UnityEngine.Random.Range(0, 3);
        switch (num)
        {
            case 0:
                buffNode.transform.Find("image").GetComponent<Image>().sprite = tools.uiImage.GetSprite("surrounded-shield");
                buffNode.transform.Find("name").GetComponent<Text>().text = "我不怕打";
                buffNode.transform.Find("des").GetComponent<Text>().text = "生命上限+10";
                break;
            case 1:
                buffNode.transform.Find("image").GetComponent<Image>().sprite = tools.uiImage.GetSprite("thunder-struck");
                buffNode.transform.Find("name").GetComponent<Text>().text = "开幕雷击";
                buffNode.transform.Find("des").GetComponent<Text>().text = "每场战斗开始时对所有敌人造成1真实伤害";
                break;
            case 2:
                buffNode.transform.Find("image").GetComponent<Image>().sprite = tools.uiImage.GetSprite("coins-pile");
                buffNode.transform.Find("name").GetComponent<Text>().text = "财源滚滚";
                buffNode.transform.Find("des").GetComponent<Text>().text = "初始压岁钱+100";
                break;
        }
        buffNode.transform.Find("num").gameObject.SetActive(false);
        // The count is saved immediately, so the charge survives even if the card animation is cut
        // short.
        buffNum[num]++;
        ES3.Save<int[]>("buffNum", buffNum, settings);

        buffNode.transform.localScale = new Vector2();
        buffNode.transform.DOScale(new Vector2(1, 1), 0.5f);
        StartCoroutine(shrink());
    }//添加buff栏界面buff并保存
    /// <summary>
    /// With useIE true, callback runs when the ad closes, whether or not it was watched to the end.
    /// With false, it runs right after PlayAd. The SDK's closed listener is replaced on each call,
    /// by an empty one with false, so only the latest callback fires.
    /// </summary>
    public bool playAds(adsCall callback, adsCall2 callback2, bool useIE)
    {
        void onClosed(bool Completely)
        {
            callback();
        }
        // The Android and other-platform branches differ only in the placement id passed to the
        // SDK.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (WindRewardVideoAdvertisement.Instance().Ready("YOUR_ANDROID_PLACEMENT_ID"))
            {
                WindRewardVideoAdvertisement.Instance().PlayAd("YOUR_ANDROID_PLACEMENT_ID");
                if (useIE)
                {
                    WindRewardVideoAdvertisement.Instance().SetAdClosedListener(onClosed);
                }
                else
                {
                    WindRewardVideoAdvertisement.Instance().SetAdClosedListener(delegate { });
                    callback();
                }

                // A new load is requested right after each play so the next call can find an ad
                // ready.
                loadAds();
                return true;
            }
            else
            {
                showSmallTips("当前没有广告，过一会儿再来吧！");
                loadAds();
                // When no ad is ready, the player sees a tip, callback2 runs instead of callback,
                // and the method returns false.
                callback2();
                return false;
            }
        }
        else
        {
            if (WindRewardVideoAdvertisement.Instance().Ready("YOUR_PLACEMENT_ID"))
            {
                WindRewardVideoAdvertisement.Instance().PlayAd("YOUR_PLACEMENT_ID");
                if (useIE)
                {
                    WindRewardVideoAdvertisement.Instance().SetAdClosedListener(onClosed);
                }
                else
                {
                    WindRewardVideoAdvertisement.Instance().SetAdClosedListener(delegate { });
                    callback();
                }
                loadAds();
                return true;
            }
            else
            {
                showSmallTips("当前没有广告，过一会儿再来吧！");
                loadAds();
                callback2();
                return false;
            }
        }
    }//广告播放并回调
    /// <summary>
    /// Requests a rewarded video for the placement matching the current platform.
    /// </summary>
    public void loadAds()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            WindRewardVideoAdvertisement.Instance().LoadRequest("YOUR_ANDROID_PLACEMENT_ID");
        }
        else
        {
            WindRewardVideoAdvertisement.Instance().LoadRequest("YOUR_PLACEMENT_ID");
        }
    }//加载广告
    /// <summary>
    /// Cycles the battle speed 1 → 0.5 → 0.2 → 1. Outside a battle it only shows a tip.
    /// </summary>
    public void changeSpeed()
    {
        if (battleState)
        {
            bool mute = false;
            // The exact float cases match because only these three literals are ever assigned
            // here. Any other value leaves the speed unchanged.
            switch (gameTimeScale)
            {
                case 1:
                    gameTimeScale = 0.5f;
                    mute = true;
                    break;
                case 0.5f:
                    gameTimeScale = 0.2f;
                    mute = true;
                    break;
                case 0.2f:
                    gameTimeScale = 1;
                    mute = false;
                    break;
            }
            speedButtonNode.transform.Find("text").GetComponent<UnityEngine.UI.Text>().text = "x" + gameTimeScale;
            // While paused, the new speed is only stored, and pauseGame applies it when the last
            // pause ends. Music pitch follows the speed only when it is applied here.
            if (Time.timeScale != 0)
            {
                Time.timeScale = gameTimeScale;
                bgmAudio.pitch = gameTimeScale;
                muteAllWalkAudio(mute);
            }
        }
        else
        {
            showSmallTips("战斗内才可以改变速度");
        }
    }
}
