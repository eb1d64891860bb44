/*
 * Runs one combatant on the battle screen: the player's own character when initPlayer has set
 * isSelf, and otherwise an enemy that also carries an enemy component. initObject binds the UI
 * child nodes by path and must run before anything writes to them; initPlayer then takes
 * attributes from a template and draws the bars. changeBlood applies every health, armor and
 * max-health change by type code. It then resolves death, either removing an enemy and rolling
 * back its effect rows or showing the self player's death or revive prompt. It updates shared
 * values on mg such as damageChange and armorChange, and redraws the bars and numbers.
 * changeIgnore, showTalk, showTips and changeWalkState handle the ignore counter, speech bubbles,
 * floating numbers and walking animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using DG.Tweening;
using System;

public class player : MonoBehaviour
{
    //基础数据

    public int id;
    public string playerName;
    public bool isSelf = false;

    //静态数据

    public mainGame mg;

    // 物体
    public TextMeshProUGUI nameNode;
    public Image bloodBar;
    public Image armorBar;
    public GameObject cdNode;
    public Image cdBar;
    public Text attackText;
    public Text bloodNumText;
    public GameObject armorNumNode;
    public Text armorNumText;
    public GameObject ignoreNode;
    public Text ignoreNumText;
    public Image faceImage;
    public Image weaponImage;
    public GameObject talkNode;
    public TextMeshProUGUI talkText;
    public GameObject talkNode2;
    public GameObject bloodBarNode;
    public TextMeshProUGUI talkText2;

    // 属性

    public bool moveState = false;
    /// <summary>
    /// A value of -1 marks the combatant as dead. changeBlood ignores all changes once it is -1,
    /// and the death checks on the opposing side read it.
    /// </summary>
    public int state = 0;
    /// <summary>
    /// Each charge cancels one whole type-0 hit regardless of its size. changeIgnore adjusts the
    /// count and never lets it go below 0.
    /// </summary>
    public int ignoreNum = 0; //无视1次

    /// <summary>
    /// While true, type-0 hits are skipped entirely, before any ignore charge is looked at.
    /// </summary>
    public bool immunityState = false;

    public Attr attr = new Attr();

    /// <summary>
    /// Largest armor gain a single type-2 call can give the self player; -1 means no cap. A dying
    /// enemy's effect row of kind 18 resets it to -1.
    /// </summary>
    public int getArmorMax = -1;
    /// <summary>
    /// -1 means no cap; a dying enemy's effect row of kind 19 resets it to -1.
    /// </summary>
    public int giveDamageMax = -1;

    // 协程

    public Coroutine co;
    /// <summary>
    /// Handle of the pending coroutine that hides the left bubble, so a new left line can stop it
    /// before it fires.
    /// </summary>
    public Coroutine co2;

    // 属性

    public bool leftTalkStand;

    // 硬数值

    private float sch1 = 0;
    public float attackCantTime = 0;

    // 特效

    public AudioSource walkAudio;

    // ------------------------------------------------------------------------------------------------------------- //

    public void initPlayer(player pp, mainGame m)
    {
        // Child references must be bound before the bar and text fields below are written.
        initObject();

        mg = m;

        // Only attr is kept from the object CopyObject returns; the rest of that object is not
        // used.
        player p = (player)m.tools.CopyObject(pp);

        attr = p.attr;
        attr.bloodNow = attr.bloodMax;

        transform.localScale = new Vector2(0.7f, 0.7f);

        // Switches changeBlood to the self-only branches: the damage multipliers, the rescue and
        // revive paths, the 50% skill bonuses and the shared HUD text.
        isSelf = true;

        mg.mainBloodNum.text = attr.bloodNow + "/" + attr.bloodMax;

        bloodNumText.text = attr.bloodNow.ToString();

        bloodBar.fillAmount = (float)attr.bloodNow / attr.bloodMax;

        // 65 is the offset at full blood fill. changeBlood later sets it to 65 times the blood
        // fill, so the armor segment starts where the blood segment ends.
        armorBar.GetComponent<RectTransform>().anchoredPosition = new Vector2(65, 0);
    }

    /// <summary>
    /// Looks up each UI child by a fixed path under this transform, so renaming or moving a node in
    /// the prefab breaks these lookups.
    /// </summary>
    public void initObject()
    {
        nameNode = transform.Find("name").GetComponent<TextMeshProUGUI>();
        bloodBarNode = transform.Find("bloodBar").gameObject;
        bloodBar = transform.Find("bloodBar/bloodNow").GetComponent<Image>();
        armorBar = transform.Find("bloodBar/bloodNow/armorNow").GetComponent<Image>();
        cdNode = transform.Find("cdBar").gameObject;
        cdBar = transform.Find("cdBar/cdNow").GetComponent<Image>();
        attackText = transform.Find("cdBar/attack").GetComponent<Text>();
        bloodNumText = transform.Find("bloodBar/bloodNum/num").GetComponent<Text>();
        armorNumNode = transform.Find("bloodBar/armorNum").gameObject;
        armorNumText = transform.Find("bloodBar/armorNum/num").GetComponent<Text>();
        ignoreNode = transform.Find("ignore").gameObject;
        ignoreNumText = ignoreNode.transform.Find("numBack/num").GetComponent<Text>();
        faceImage = transform.Find("player/face").GetComponent<Image>();
        weaponImage = transform.Find("player/weapon").GetComponent<Image>();
        talkNode = transform.Find("talk").gameObject;
        talkText = transform.Find("talk/text").GetComponent<TextMeshProUGUI>();
        talkNode2 = transform.Find("talk2").gameObject;
        talkText2 = transform.Find("talk2/text").GetComponent<TextMeshProUGUI>();
    }

    /// <summary>
    /// 改变生命值
    /// </summary>
    /// <param name="type">changeBloodType</param>
    /// <param name="ori">0为玩家 1为敌人</param>
    public bool changeBlood(int type, int num, int ori = -1)
    {
        // Only types 6 and 7 can return true, and only when the blood or max-blood cost was paid;
        // every other type returns false.
        bool returnValue = false;

        // Tells whether an opponent is still alive. For the self player that means any enemy whose
        // state is not -1; for an enemy it means mg.playerNow is not dead. Types 0 and 5 drop
        // damage during battle when it is false.
        bool haveEnemy = true;
        if (isSelf == true)
        {
            haveEnemy = false;
            for(int i = 0; i < mg.enemyNow.Count; i++)
            {
                if(mg.enemyNow[i].state != -1)
                {
                    haveEnemy = true;
                    break;
                }
            }
        }
        else
        {
            if(mg.playerNow.state == -1)
            {
                haveEnemy = false;
            }
        }

        // A dead combatant ignores every change, including the redraw at the end.
        if (state != -1)
        {
            switch (type)
            {
                // A normal hit: armor absorbs first and only the overflow reaches blood. Example:
                // armor 5 and num 8 give w = -3, so armor becomes 0 and blood drops by 3.
                case 0:
                    if (num > 0)
                    {
                        // Outside battle, damage always applies; during battle, it applies only
                        // while an opponent is alive.
                        if ((haveEnemy == true && mg.battleState == true) || mg.battleState == false)
                        {
                            if (immunityState == false)
                            {
                                // A stored ignore charge cancels the hit, and changeIgnore(-1)
                                // spends one charge.
                                if (ignoreNum > 0)
                                {
                                    changeIgnore(-1);
                                    mg.tools.playAudio("lostProtect");
                                }
                                else
                                {
                                    // When the player (ori 0) hits an enemy, the player also gains
                                    // armor equal to num times mg.ballArmorRatio, based on the
                                    // full num before armor absorbs any of it.
                                    if (ori == 0 && isSelf == false && mg.ballArmorRatio != 0)
                                    {
                                        mg.playerNow.changeBlood(2, num * mg.ballArmorRatio, -1);
                                    }
                                    // w is the armor left after the hit; a negative w is the
                                    // damage that spills over into blood.
                                    int w = attr.armorNow - num;
                                    if (w >= 0)
                                    {
                                        mg.tools.playAudio("lostArmor");
                                        showTips("护甲-" + num);
                                        attr.armorNow = w;
                                    }
                                    else
                                    {
                                        if (attr.armorNow != 0)
                                        {
                                            showTips("护甲-" + attr.armorNow);
                                        }
                                        attr.armorNow = 0;
                                        if (isSelf == true)
                                        {
                                            // For the self player, w is negative, so subtracting
                                            // getDamagePlus makes the loss larger before
                                            // getDamageDouble scales it. Example: w = -3, plus 2
                                            // and double 2 give (-3 - 2) * 2 = -10.
                                            w = (w - mg.getDamagePlus) * mg.getDamageDouble;
                                        }
                                        attr.bloodNow += w;
                                        mg.tools.playAudio("damage", false, 0.8f);
                                        // If this hit would kill the self player while
                                        // skillDieIgnoreState is set, the blood loss is undone and
                                        // one ignore charge is granted. The flag is then cleared,
                                        // so the rescue happens only once until something sets it
                                        // again. Armor stays at 0.
                                        if (isSelf == true && attr.bloodNow <= 0 && mg.skillDieIgnoreState == true)
                                        {
                                            attr.bloodNow -= w;
                                            changeIgnore(1);
                                            mg.skillDieIgnoreState = false;
                                            mg.showSmallTips("轮回天生！");
                                        }
                                        else
                                        {
                                            showTips("" + w);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    returnValue = false;
                    break;
                // Heals, capped at bloodMax. The tip shows the requested amount, not the amount
                // actually restored.
                case 1:
                    if (num > 0)
                    {
                        attr.bloodNow += num;
                        if (attr.bloodNow > attr.bloodMax)
                        {
                            attr.bloodNow = attr.bloodMax;
                        }
                        if (num != 0)
                        {
                            mg.tools.playAudio("heal");
                            showTips("+" + num);
                        }
                    }
                    returnValue = false;
                    break;
                // Adds armor. When the self player gains armor from an enemy (ori 1), every entry
                // in mg.enemyNow also takes num times vegetableDamageRatio as type-0 damage, using
                // num before the getArmorMax cap.
                case 2:
                    if (num > 0)
                    {
                        if (isSelf == true)
                        {
                            if(ori == 1 && mg.vegetableDamageRatio != 0)
                            {
                                for(int i = 0; i < mg.enemyNow.Count; i++)
                                {
                                    // Dead enemies return at once from their own changeBlood
                                    // because of the state check.
                                    mg.enemyNow[i].changeBlood(0, num * mg.vegetableDamageRatio, -1);
                                }
                            }
                            if(getArmorMax != -1 && num > getArmorMax)
                            {
                                num = getArmorMax;
                            }
                        }
                        if(num < 0)
                        {
                            num = 0;
                        }
                        attr.armorNow += num;
                        showTips("护甲+" + num);
                        if (num != 0)
                        {
                            mg.tools.playAudio("getArmor");
                        }
                        // Resets sch1, which Update advances while this combatant is moving.
                        sch1 = 0;
                    }
                    returnValue = false;
                    break;
                // Strips armor down to no less than 0. A num of exactly 9999 removes armor
                // silently, with no tip and no sound.
                case 3:
                    if (num > 0)
                    {
                        attr.armorNow -= num;
                        if (attr.armorNow < 0)
                        {
                            attr.armorNow = 0;
                        }
                        if(num != 9999)
                        {
                            showTips("护甲-" + num);
                        }
                        if (num > 0 && num != 9999)
                        {
                            mg.tools.playAudio("lostArmor");
                        }
                    }
                    returnValue = false;
                    break;
                // Moves bloodMax by a signed num, with no num > 0 guard, and lowers bloodNow if it
                // now exceeds the cap. No tip is shown.
                case 4:
                    attr.bloodMax += num;
                    if (attr.bloodMax < attr.bloodNow)
                    {
                        attr.bloodNow = attr.bloodMax;
                    }
                    if (num > 0)
                    {
                        mg.tools.playAudio("heal");
                    }
                    else if (num < 0)
                    {
                        mg.tools.playAudio("damage", false, 0.8f);
                    }
                    returnValue = false;
                    break;
                // Takes blood directly, bypassing armor, immunity and ignore charges, but under
                // the same opponent-alive rule as type 0.
                case 5:
                    if (num > 0)
                    {
                        if ((haveEnemy == true && mg.battleState == true) || mg.battleState == false)
                        {
                            attr.bloodNow -= num;
                            mg.tools.playAudio("damage", false, 0.8f);
                            showTips("-" + num);
                            returnValue = false;
                        }
                    }
                    break;
                // A blood cost that must leave at least 1 blood. With bloodNow 10, num 10 is
                // refused and num 9 succeeds and returns true.
                case 6:
                    if(num > 0)
                    {
                        if (attr.bloodNow > num)
                        {
                            attr.bloodNow -= num;
                            showTips("-" + num);
                            mg.tools.playAudio("damage", false, 0.8f);
                            returnValue = true;
                        }
                        else
                        {
                            mg.showSmallTips("生命值不足！");
                            returnValue = false;
                        }
                    }
                    break;
                // A max-blood cost under the same strict rule, so bloodMax stays at least 1, and
                // bloodNow is pulled down to the new cap.
                case 7:
                    if (num > 0)
                    {
                        if (attr.bloodMax > num)
                        {
                            attr.bloodMax -= num;
                            if (attr.bloodMax < attr.bloodNow)
                            {
                                attr.bloodNow = attr.bloodMax;
                            }
                            mg.tools.playAudio("damage", false, 0.8f);
                            returnValue = true;
                        }
                        else
                        {
                            mg.showSmallTips("生命上限不足！");
                            returnValue = false;
                        }
                    }
                    break;
            }

            // The death check runs after every type, so types 4 and 5 can also kill.
            if (attr.bloodNow <= 0)
            {
                attr.bloodNow = 0;
                // An enemy dies: it is marked dead and tipped over, and the player gains
                // mg.skillKillAddBlood blood and mg.skillKillAddEnergy energy.
                if (isSelf == false)
                {
                    state = -1;

                    moveState = false;
                    transform.DOLocalRotate(new Vector3(0, 0, 90), 0.1f);
                    changeWalkState(false);

                    mg.playerNow.changeBlood(1, mg.skillKillAddBlood, -1);
                    mg.changeEnergy(1, mg.skillKillAddEnergy);

                    // Slides the body off screen over 2 seconds.
                    transform.DOMoveX(-2000, 2);

                    // Counts the surviving enemies; targetNow ends as the index of the last
                    // survivor found, which becomes the new target.
                    int targetNow = 0;
                    int enemyNowNum = 0;
                    for(int i = 0; i < mg.enemyNow.Count; i++)
                    {
                        if(mg.enemyNow[i].state != -1)
                        {
                            targetNow = i;
                            enemyNowNum++;
                        }
                    }
                    if(enemyNowNum == 0)
                    {
                        // With no survivors the mission ends, and the effect-row handling below is
                        // skipped.
                        mg.endMission();
                    }
                    else
                    {
                        // Each row of this enemy's effect table starts with a kind code. The
                        // matching case shifts a shared or per-enemy value by the row's later
                        // entries, mostly by subtraction. Kinds with no case here, such as 5 and
                        // 7, change nothing.
                        enemy enemySelf = GetComponent<enemy>();
                        for (int i = 0; i < enemySelf.effect.Length; i++)
                        {
                            switch (enemySelf.effect[i][0])
                            {
                                case 0:
                                    // Applies to the first mg.enemyNum entries of enemyNow, dead
                                    // or alive.
                                    for (int j = 0; j < mg.enemyNum; j++)
                                    {
                                        // Percent values become fractions: a value of 20 lowers
                                        // attackSpeedUp by 0.2.
                                        mg.enemyNow[j].attackSpeedUp -= enemySelf.effect[i][1] / 100f;
                                    }
                                    break;
                                case 1:
                                    for (int j = 0; j < mg.enemyNum; j++)
                                    {
                                        mg.enemyNow[j].attr.attackBase -= enemySelf.effect[i][1];
                                        // Keeps the shown attack number in step with the changed
                                        // value.
                                        mg.enemyNow[j].attackText.text = mg.enemyNow[j].attr.attackBase.ToString();
                                    }
                                    break;
                                case 2:
                                    enemySelf.attackDoubleTime -= enemySelf.effect[i][1];
                                    break;
                                case 3:
                                    enemySelf.clearArmorTime -= enemySelf.effect[i][1];
                                    break;
                                case 4:
                                    enemySelf.recoverTime -= enemySelf.effect[i][1];
                                    enemySelf.recoverRatio -= enemySelf.effect[i][2];
                                    break;
                                case 6:
                                    enemySelf.ignoreAddTime -= enemySelf.effect[i][1];
                                    enemySelf.ignoreAddNum -= enemySelf.effect[i][2];
                                    break;
                                case 8:
                                    enemySelf.minEnergyTime -= enemySelf.effect[i][1];
                                    enemySelf.minEnergyNum -= enemySelf.effect[i][2];
                                    break;
                                case 9:
                                    mg.longEnergyChange -= enemySelf.effect[i][1];
                                    mg.setHandCost();
                                    break;
                                case 10:
                                    mg.energyMaxChange += enemySelf.effect[i][1];
                                    break;
                                case 11:
                                    mg.energyMoveSpeed += enemySelf.effect[i][1] / 100f;
                                    break;
                                case 12:
                                    mg.badCostDouble -= enemySelf.effect[i][1];
                                    break;
                                case 13:
                                    enemySelf.giveWorryTime += enemySelf.effect[i][1];
                                    enemySelf.giveWorryNum += enemySelf.effect[i][2];
                                    break;
                                case 15:
                                    mg.badCostChange -= enemySelf.effect[i][1];
                                    break;
                                case 16:
                                    mg.armorChange += enemySelf.effect[i][1];
                                    break;
                                case 17:
                                    mg.damageChange += enemySelf.effect[i][1];
                                    break;
                                case 18:
                                    // Removes the player's per-call armor gain cap.
                                    mg.playerNow.getArmorMax = -1;
                                    break;
                                case 19:
                                    mg.playerNow.giveDamageMax = -1;
                                    break;
                                case 21:
                                    enemySelf.giveHeavyTime -= enemySelf.effect[i][1];
                                    enemySelf.giveHeavyNum -= enemySelf.effect[i][2];
                                    break;
                                case 23:
                                    mg.speedMoveSpeed += enemySelf.effect[i][1] / 100f;
                                    break;
                                case 24:
                                    for (int j = 0; j < mg.enemyNum; j++)
                                    {
                                        mg.enemyNow[j].attackSpeedMoveUp -= enemySelf.effect[i][1] / 100f;
                                    }
                                    break;
                                case 25:
                                    mg.energyRunSpeed -= enemySelf.effect[i][1] / 100f;
                                    break;
                            }
                        }
                        // Runs once after all the rows, because several kinds change costs or
                        // speeds that these recompute.
                        mg.setHandCost();
                        mg.setHandMoveFactor();
                        mg.target = targetNow;
                        // Shows the target marker under the new target's node.
                        mg.enemyNode[mg.target].transform.Find("target").gameObject.SetActive(true);
                        // With only one survivor there is nothing to switch to, so the switch
                        // button is hidden.
                        if(enemyNowNum <= 1)
                        {
                            mg.changeTargetButton.SetActive(false);
                        }
                    }
                }
                else
                {
                    // The self player is at 0 blood: changeSpeed is called until gameTimeScale is
                    // 1, so the prompt or death runs at normal speed.
                    do
                    {
                        mg.changeSpeed();
                    } while (mg.gameTimeScale != 1);
                    // On Windows editor or player builds, or once the revive has been used, the
                    // player dies at once. Elsewhere a prompt offers one ad-funded revive.
                    if(Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.WindowsPlayer && mg.haveReborn == false)
                    {
                        mg.pauseGame(1);
                        // The game stays paused while the prompt is open; each button handler
                        // unpauses it.
                        GameObject node = mg.tools.setAObject(mg.tools.loadPrefab("ask"), mg.transform, new Vector2(0, 0));
                        node.transform.Find("name").GetComponent<Text>().text = "你的生命为0了！观看广告可以回复50生命，是否要观看广告？";
                        // Yes button: inside the playAds callback, heals 50 (state is still 0
                        // because die has not run), unpauses, and saves haveReborn with ES3 under
                        // mg.settings before removing the prompt.
                        node.transform.Find("yes").GetComponent<Button>().onClick.AddListener(delegate ()
                        {
                            mg.tools.playAudio("click");
                            mg.playAds(delegate ()
                            {
                                changeBlood(1, 50, -1);
                                mg.pauseGame(-1);
                                mg.haveReborn = true;
                                ES3.Save("haveReborn", mg.haveReborn, mg.settings);
                                Destroy(node);
                            },delegate ()
                            {
                                return;
                            }, false);
                        });
                        // No button: applies death, then unpauses and removes the prompt.
                        node.transform.Find("no").GetComponent<Button>().onClick.AddListener(delegate ()
                        {
                            die();
                            mg.tools.playAudio("click");
                            mg.pauseGame(-1);
                            Destroy(node);
                        });
                    }
                    else
                    {
                        die();
                    }
                }
            }
            // At or below 50% blood the two skill bonuses are added, and above 50% they are
            // removed. The State flags make each bonus apply once per crossing. Example: 40/80 is
            // exactly 0.5 and counts as low.
            if (isSelf == true)
            {
                if ((float)attr.bloodNow / attr.bloodMax <= 0.5f)
                {
                    if(mg.skill50PDamageUpState == false)
                    {
                        mg.skill50PDamageUpState = true;
                        mg.damageChange += mg.skill50PDamageUp;
                    }
                    if (mg.skill50PArmorUpState == false)
                    {
                        mg.skill50PArmorUpState = true;
                        mg.armorChange += mg.skill50PArmorUp;
                    }
                }
                else
                {
                    if(mg.skill50PDamageUpState == true)
                    {
                        mg.skill50PDamageUpState = false;
                        mg.damageChange -= mg.skill50PDamageUp;
                    }
                    if (mg.skill50PArmorUpState == true)
                    {
                        mg.skill50PArmorUpState = false;
                        mg.armorChange -= mg.skill50PArmorUp;
                    }
                }
                mg.mainBloodNum.text = attr.bloodNow + "/" + attr.bloodMax;
                if(moveState == true)
                {
                    // The hand move factor is refreshed here only while moving.
                    mg.setHandMoveFactor();
                }
            }
            // When armor plus blood exceeds bloodMax, the bar is split between them in proportion.
            // Otherwise both are fractions of bloodMax and the rest stays empty. Example: blood
            // 60, armor 40 and max 80 give armor 0.4 and blood 0.6.
            if (attr.armorNow + attr.bloodNow > attr.bloodMax)
            {
                armorBar.fillAmount = (float)attr.armorNow / (attr.armorNow + attr.bloodNow);
                bloodBar.fillAmount = (float)attr.bloodNow / (attr.bloodNow + attr.armorNow);
            }
            else
            {
                armorBar.fillAmount = (float)attr.armorNow / attr.bloodMax;
                bloodBar.fillAmount = (float)attr.bloodNow / attr.bloodMax;
            }
            bloodNumText.text = attr.bloodNow.ToString();
            if (attr.armorNow > 0)
            {
                armorNumNode.SetActive(true);
                armorNumText.text = attr.armorNow.ToString();
            }
            else
            {
                armorNumNode.SetActive(false);
            }
            // Places the armor segment right after the blood segment, using the same 65 full-fill
            // offset as initPlayer.
            armorBar.GetComponent<RectTransform>().anchoredPosition = new Vector2(65 * bloodBar.fillAmount, 0);
        }
        return returnValue;
    }

    /// <summary>
    /// 改变无视状态的可用次数
    /// </summary>
    /// <param name="num">无视状态的减少或增加次数</param>
    public void changeIgnore(int num)
    {
        // Charges change only while moveState is true; calls at any other time have no effect.
        if (moveState == true)
        {
            ignoreNum += num;
            if (ignoreNum < 0)
            {
                ignoreNum = 0;
            }
            if (ignoreNum > 0)
            {
                ignoreNode.SetActive(true);
                ignoreNumText.text = ignoreNum.ToString();
            }
            else
            {
                ignoreNode.SetActive(false);
            }
            // The pickup sound plays only for gains.
            if (num > 0)
            {
                mg.tools.playAudio("getIgnore");
            }
        }
    }

    /// <summary>
    /// 显示对话气泡
    /// </summary>
    /// <param name="id">对话数据id</param>
    /// <param name="time">气泡显示时间</param>
    /// <param name="side">0左 1右</param>
    public void showTalk(int id, float time, int side = 0)
    {
        mg.tools.playAudio("qipao");
        // Side 0 uses the left bubble talkNode2 with co2 and sets leftTalkStand. Any other side
        // uses talkNode with its own coroutine handle.
        if (side == 0)
        {
            // Stops the previous hide timer so it cannot shrink the new bubble early; any
            // exception from this is swallowed.
            try
            {
                StopCoroutine(co2);
            }
            catch
            {

            }
            talkText2.text = mg.tools.talkConfig[id].talkString;
            talkNode2.transform.DOScale(new Vector2(1f, 1f), 0.3f);
            leftTalkStand = true;
            co2 = StartCoroutine(showTalk2(time));
        }
        else
        {
            try
            {
                StopCoroutine(co);
            }
            catch
            {

            }
            talkText.text = mg.tools.talkConfig[id].talkString;
            talkNode.transform.DOScale(new Vector2(1f, 1f), 0.3f);
            co = StartCoroutine(showTalk(time));
        }
    }
    /// <summary>
    /// Hides the right bubble after time seconds with a 0.3 second shrink.
    /// </summary>
    IEnumerator showTalk(float time)
    {
        yield return new WaitForSeconds(time);
        talkNode.transform.DOScale(new Vector2(0, 0), 0.3f);
    }

    /// <summary>
    /// Same as showTalk for the left bubble, and also clears leftTalkStand once it starts
    /// shrinking.
    /// </summary>
    IEnumerator showTalk2(float time)
    {
        yield return new WaitForSeconds(time);
        talkNode2.transform.DOScale(new Vector2(0, 0), 0.3f);
        leftTalkStand = false;
    }

    #region 死亡结算

    /// <summary>
    /// Self-player death: marks the player dead, swaps the face to the "-1" sprite, hides the
    /// battle HUD pieces, and sets playerMoveSpeed to -500 and the building move state to 1.
    /// endShow(false) is called here only outside battle.
    /// </summary>
    private void die()
    {
        state = -1;
        moveState = false;
        transform.DOLocalRotate(new Vector3(0, 0, 90), 0.1f);
        changeWalkState(false);
        transform.Find("player/face").GetComponent<Image>().sprite = mg.tools.faceImage.GetSprite("-1");
        mg.setBuildingMoveState(1);
        mg.playerMoveSpeed = -500f;
        mg.nextCardNode.SetActive(false);
        mg.changeTargetButton.SetActive(false);
        mg.energyBarNode.SetActive(false);
        mg.titleTipsNode.SetActive(false);
        mg.cardsNode.SetActive(false);
        mg.topNode.SetActive(false);
        mg.playerNow.bloodBarNode.SetActive(false);
        mg.playerNow.ignoreNode.SetActive(false);
        if(mg.battleState == false)
        {
            mg.endShow(false);
        }
    }

    #endregion

    // ---------------------------------------------------------------------------------------------------- //

    public void showTips(string s)
    {
        // Spawns a floating label near this combatant with an x offset of -30 to 29 and a y offset
        // of 20 to 59, because the integer Random.Range excludes its upper bound.
        GameObject node = mg.tools.setAObject(mg.tools.loadPrefab("tips"), mg.transform, new Vector2(0, 0));
        node.transform.position = new Vector2(transform.position.x - 30 + UnityEngine.Random.Range(0,60), transform.position.y + 40 - 20 + UnityEngine.Random.Range(0,40));
        node.GetComponent<Text>().text = s;
        // The label rises to local y 150 over 0.8 s. clearThisNode starts fading it at 0.5 s and
        // destroys it at 0.8 s, so the rise, fade and removal end together.
        node.transform.DOLocalMoveY(150, 0.8f);
        StartCoroutine(clearThisNode());
        IEnumerator clearThisNode()
        {
            yield return new WaitForSeconds(0.5f);
            node.GetComponent<Text>().DOFade(0, 0.3f);
            Destroy(node, 0.3f);
        }
    }

    #region 特效

    public void changeWalkState(bool walk)
    {
        if(walk == true)
        {
            GetComponentInChildren<Animator>().SetBool("walk", true);
            // The looping walk AudioSource is created on the first walk start and reused
            // afterwards.
            if(walkAudio == null)
            {
                walkAudio = gameObject.AddComponent<AudioSource>();
                walkAudio.clip = mg.tools.audioLoad["walk"];
                walkAudio.loop = true;
                walkAudio.volume = 1;
            }
            walkAudio.Play();
        }
        else
        {
            GetComponentInChildren<Animator>().SetBool("walk", false);
            walkAudio.Stop();
        }
    }

    #endregion

    // --------------------------------------------------------------------------------------------- //

    private void Update()
    {
        // While moving, sch1 accumulates time and x is held at no less than 150.
        if(moveState == true)
        {
            sch1 += Time.deltaTime;
            if (transform.position.x <= 150)
            {
                transform.position = new Vector2(150, transform.position.y);
            }
        }
    }

    /// <summary>
    /// Per-combatant numbers. bloodMax starts at 80 unless a template's values replace it.
    /// </summary>
    public class Attr
    {
        public int bloodNow;
        /// <summary>
        /// Absorbs type-0 damage before blood; changeBlood never leaves it below 0.
        /// </summary>
        public int armorNow;
        public float attackSpeed;
        public int attackBase;
        public int bloodMax = 80;
    }
}
