/*
 * Runs the game's title screen and the start of each fight for a Unity card-battle run. Start sets
 * up ads off Windows and opens or creates an AES-encrypted Easy Save store. It also resets daily
 * counters, loads assets through Tools, and builds the idle scene. startButton leads to setFight,
 * which either restores a saved run or moves to the next road, clears the old enemies and hand,
 * and derives difficulty from stepNumNow. On a run's first fight it also builds the starting deck
 * and shuffled enemy and event orders. During a fight, drawCard undoes the passive effect of the
 * card leaving a hand slot, applies the new card's effect through renewStateData, and recomputes
 * costs in setHandCost.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Wind.Advertisements;
using System;
using Newtonsoft.Json.Linq;
using Random = UnityEngine.Random;

public partial class mainGame : MonoBehaviour
{
    /// <summary>
    /// The player component created in Start; setFight replaces its attr from the save, and
    /// renewData resets its per-fight values.
    /// </summary>
    public player playerNow;

    public GameObject playerNode;

    public Tools tools;

    public Transform groundTrans;
    public Transform cardTrans;

    /// <summary>
    /// Upper bound for the target index in changeTarget, which wraps to 0 when target reaches this
    /// count.
    /// </summary>
    public int enemyNum;

    public TextMeshProUGUI nextCardName;
    public TextMeshProUGUI nextCardCost;
    public Image nextCardImage;


    public GameObject nextCardNode;
    public GameObject speedButtonNode;
    public GameObject skillButtonNode;
    public GameObject packButtonNode;
    public GameObject energyBarNode;
    public GameObject energyBar;
    public bool startState;

    public GameObject buildNode, buildFNode, buildBNode;

    public Text otherTitle;
    public Button otherButton;
    public GameObject mainBloodNode;
    public GameObject mainCoinNode;
    public CanvasGroup bigTipsNode;
    public Text bigTipsText;
    public GameObject titleTipsNode;
    public Text titleTipsText;

    public Text mainBloodNum;
    public Text mainCoinNum;
    public GameObject topNode;
    public GameObject startNode;

    public Text stepNumText;
    public GameObject stepLeftNode;
    public GameObject stepRightNode;
    /// <summary>
    /// Difficulty step used for the next run; Start sets it to stepNumHigh, and setFight derives
    /// every per-step scaling value from it.
    /// </summary>
    public int stepNumNow;
    /// <summary>
    /// Highest step reached, persisted under "stepNumHigh"; Start opens the step selector at this
    /// value with the right arrow disabled.
    /// </summary>
    public int stepNumHigh;
    /// <summary>
    /// Coins in the current run, shown in mainCoinNum and restored from the save in setFight.
    /// </summary>
    public int coin;
    
    public GameObject step1, step2;
    public GameObject changeTargetButton;

    public Transform enemysTrans;

    public GameObject cardsNode;

    public GameObject socialNode;
    public GameObject line1;

    public GameObject line2;


    /// <summary>
    /// Easy Save settings created in Start; every ES3 call in this class passes them, so all keys
    /// are read and written with the same AES encryption.
    /// </summary>
    public ES3Settings settings;
    /// <summary>
    /// Persisted under "saveState"; Start only saves and loads it here.
    /// </summary>
    public int saveState;

    /// <summary>
    /// Tutorial progress: 0 starts guide 0, 2 starts guide 20, below 2 adds two extra starter cards
    /// and skips route choice, and only above 2 is a saved run offered.
    /// </summary>
    public int guideStep;
    public bool isCode;
    /// <summary>
    /// Day of the last daily reset; Start compares its date part with today to clear the daily ad
    /// and code counters.
    /// </summary>
    public DateTime lastDate;
    /// <summary>
    /// Ad rewards used today; the main ad button shows 10 minus this value, e.g. 3 shows "7/10".
    /// </summary>
    public int adsDiamondTimes;

    /// <summary>
    /// Set in Start when the stored lastDate is later than today's date.
    /// </summary>
    public bool fuckState;

    public AudioSource bgmAudio;
    public GameObject mainAdsButton;

    public GameObject logoNode;

    public Animator worker1;
    public Animator worker2;


    public GameObject battleSchNode;
    public Text battleSchText;


    public GameObject groundNode;

    //游戏进度
    public int roadNum; //街区进度
    /// <summary>
    /// Index into enemyNow and enemyNode of the enemy being aimed at; renewData resets it to 0 and
    /// changeTarget cycles it.
    /// </summary>
    public int target; //战斗目标
    /// <summary>
    /// Persisted read positions into the shuffled common, boss and event orders, restored together
    /// with those lists in setFight.
    /// </summary>
    public int randCommonNow;
    public int randBossNow;
    public int randEventNow;

    /// <summary>
    /// These five step values are derived in setFight from stepNumNow with integer division, each
    /// gaining one unit every seven steps.
    /// </summary>
    public float stepBlood; //每关加血量
    public int stepAttack; //每关敌人攻击力上升
    public int stepWorry; //每关烦躁上升
    public int stepIgnore; //每关护盾上升
    public float stepAttackSpeed; //每关敌人攻速提升

    public int stepBossCommon; //每5关普通攻击变强


    /// <summary>
    /// Three count labels, filled from buffNum[0..2] on the first fight of a run.
    /// </summary>
    public Text[] buffNumText;
    public GameObject buffNumNode4;
    public GameObject buffAdvNode4;
    /// <summary>
    /// True only on non-Windows platforms, where the fourth buff slot shows its ad node instead of
    /// a count.
    /// </summary>
    public bool buffAdvState;
    public GameObject buffSkillCant;

    public Button[] buffButton;
    /// <summary>
    /// Set when setFight begins a fight.
    /// </summary>
    public bool battleState;

    /// <summary>
    /// Mirrors the stored "haveSaveData" flag; Start never loads it, so startButton reads the
    /// stored value directly.
    /// </summary>
    public bool haveSaveData;

    //卡牌效果
    public int longFactorChange;
    /// <summary>
    /// Added to the cost of type 0 cards in setHandCost before the longEnergyDouble multiplier;
    /// raised by effect 302 and lowered again when that card leaves the hand.
    /// </summary>
    public int longEnergyChange;

    /// <summary>
    /// Raised by effect 303; drawCard sets it to 0 outright when such a card is replaced rather
    /// than subtracting its amount.
    /// </summary>
    public int doubleState;

    /// <summary>
    /// While true, setHandCost makes every type -1 card cost 0 after its cap of 5 is applied.
    /// </summary>
    public bool badCost0State;

    public int sch1Damage;
    public int sch1Armor;

    public int buffDamage;

    public int damageChange;
    /// <summary>
    /// Added to type -1 card costs before badCostDouble multiplies them; renewData resets it to 0
    /// each fight.
    /// </summary>
    public int badCostChange;
    public bool allEnemyState;
    public bool stateStayState;

    public int armorChange;

    public int sch1GetDamage;
    public int playCardGetDamage;

    public bool toyCardState;
    public int smallSLJDamage;
    public int animalEnergyChange;
    public int noiseNum;
    public bool noGarbageState;

    public bool allAnimalState;

    public int vegetableDamageRatio;
    public int ballArmorRatio;
    /// <summary>
    /// Any value above 0 makes cards whose dept2 is 1 cost 0 in setHandCost.
    /// </summary>
    public int bookFlyState;
    /// <summary>
    /// These flags override the computed cost to 0 in setHandCost: nextGoodsCost0 for every card,
    /// nextBallCost0 for dept 1 and nextVegetableCost0 for dept 2.
    /// </summary>
    public bool nextGoodsCost0;
    public bool nextVegetableCost0;
    public bool nextBallCost0;
    public bool damageZero;
    public bool armorZero;
    public int getDamagePlus;

    public GameObject endNode, endNodeMission, endNodetitle, endNodeGoods, endNodeSkills, endNodeMeat,
        endNodeButton, endNodeUnlock;

    /// <summary>
    /// Tracks whether a window is open.
    /// </summary>
    public bool haveWindow;

    //技能效果
    public int skillDamageUp;
    public int skillArmorUp;
    public int skillStartIgnore;
    public int skillBossRecover;
    public float skillDoubleDamageSch;
    public float skillDoubleDamageTime;
    public bool skillDoubleDamageState;
    public float skillDoubleArmorSch;
    public float skillDoubleArmorTime;
    public bool skillDoubleArmorState;
    public int skillStartEnergy;
    public int skillEnergySpeed;
    public int skillStateTimeUp;
    public int skillWorryCostMin;
    public int skillBallDamageUp;
    public int skillVegetableArmorUp;
    public int skillFruitTimeUp;
    public int skillStartRecover;
    public int skillEndRecover;
    public bool skillDieIgnoreState, skillDieIgnore;
    public bool skillCatchBackState, skillCatchBack;
    public int skillRunSpeed;
    public int skillStartArmor;
    public float skillTimeArmor1Sch, skillTimeArmor1Time;
    public float skillAddEnergySch, skillAddEnergyTime;
    public int skillStartGiveACard;
    public float skillTimeArmor5Sch, skillTimeArmor5Time;
    public float skillTimeDamage1Sch, skillTimeDamage1Time;
    public float skillTimeDamage5Sch, skillTimeDamage5Time;
    public float skillTimeIgnoreSch, skillTimeIgnoreTime;
    public bool skillGetGoodsUp;
    public int skillKillAddEnergy, skillKillAddBlood;
    public bool skillWorryReturnEnergy;
    public int skillStartDamage;
    public int skillHurtEnergyRatio;
    public int skillEnd50PRecover;

    public int skill50PDamageUp;
    public bool skill50PDamageUpState;
    public int skill50PArmorUp;
    public bool skill50PArmorUpState;
    public int skillStartHandCost;
    public int skillBossDamage;
    public int skillHurtSpeedRatio;
    public int skillStartRandHandCost;
    public int skillSLJDamageUp;
    public int skillStartNoise;
    public float skillStartPauseTime;
    public bool skillDoubleLearnState;
    public int skillGarbageEnergy;
    public int skillAnimalCost;
    public bool skillAceState;

    int colorWhiteNum;

    float countF;
    float countB;
    private float sch1;
    private float sch2;

    /// <summary>
    /// Both reset to 0 by renewData at the start of each fight.
    /// </summary>
    public float energyMaxChange;
    public float energyRunSpeed;


    public bool catchState;

    /// <summary>
    /// Persisted under "haveReborn"; a new road started with setFight(false) clears and saves it.
    /// </summary>
    public bool haveReborn;

    /// <summary>
    /// Reset to 0 by renewData, with battleSchText showing it as "0s".
    /// </summary>
    public float battleSch;
    public int pauseCount;
    public int buildingStateCount;

    public GameObject startButtonNode;
    public Text mainAdsNumText;

    /// <summary>
    /// Initialises ads, save data, assets, the player and the background scene. The save store must
    /// exist before anything reads settings, so it comes ahead of the rest of the setup.
    /// </summary>
    private void Start()
        {
            // Ads run only outside the Windows editor and player; on Windows the main ad button is
            // hidden instead.
            if (Application.platform != RuntimePlatform.WindowsEditor &&
                Application.platform != RuntimePlatform.WindowsPlayer)
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    Advertisement.RequestPermission();
                }

                Advertisement.SetIsAgeRestrictedUserIsAge(AgeRestrictedStatus.IsAge);
                if (Application.platform == RuntimePlatform.Android)
                {
                    Advertisement.Init("YOUR_ANDROID_APP_ID", "YOUR_ANDROID_APP_KEY");
                }
                else
                {
                    Advertisement.Init("YOUR_IOS_APP_ID", "YOUR_IOS_APP_KEY");
                }

                // Ads are initialised with the platform's keys before loadAds requests any
                // content.
                loadAds();

                mainAdsButton.SetActive(true);
            }
            else
            {
                mainAdsButton.SetActive(false);
            }

            // Tools must be fetched before the asset loads and object creation below, which all go
            // through it.
            tools = GetComponent<Tools>();

            settings = new ES3Settings();
            settings.encryptionType = ES3.EncryptionType.AES;
            settings.encryptionPassword = "YOUR_SAVE_PASSWORD";
            // The "saveState" key marks a save that exists. Without it, every persistent value is
            // written with its current default. With it, each value is loaded back in the same set
            // of keys. A key added here must also be added to the other branch.
            if (!ES3.KeyExists("saveState", settings))
            {
                ES3.Save<int>("saveState", saveState, settings);
                ES3.Save<bool>("haveSaveData", false, settings);
                ES3.Save<int[]>("buffNum", buffNum, settings);
                ES3.Save<int>("guideStep", guideStep, settings);
                ES3.Save<int>("stepNumHigh", stepNumHigh, settings);
                ES3.Save<float>("bgmVolume", bgmVolume, settings);
                ES3.Save<float>("sfxVolume", sfxVolume, settings);
                ES3.Save<List<int[]>>("codeDoneList", codeDoneList, settings);
                ES3.Save<bool>("isCode", isCode, settings);
                ES3.Save<DateTime>("lastDate", lastDate, settings);
                ES3.Save<int>("adsDiamondTimes", adsDiamondTimes, settings);
                ES3.Save<bool>("haveReborn", haveReborn, settings);
            }
            else
            {
                saveState = ES3.Load<int>("saveState", settings);
                buffNum = ES3.Load<int[]>("buffNum", settings);
                guideStep = ES3.Load<int>("guideStep", settings);
                stepNumHigh = ES3.Load<int>("stepNumHigh", settings);
                bgmVolume = ES3.Load<float>("bgmVolume", settings);
                sfxVolume = ES3.Load<float>("sfxVolume", settings);
                codeDoneList = ES3.Load<List<int[]>>("codeDoneList", settings);
                isCode = ES3.Load<bool>("isCode", settings);
                lastDate = ES3.Load<DateTime>("lastDate", settings);
                adsDiamondTimes = ES3.Load<int>("adsDiamondTimes", settings);
                haveReborn = ES3.Load<bool>("haveReborn", settings);
            }

            // Only the date part is compared. A stored day before today clears adsDiamondTimes and
            // isCode and stores now as lastDate. A stored day after today sets fuckState instead.
            if (lastDate.Date < DateTime.Now.Date)
            {
                adsDiamondTimes = 0;
                isCode = false;
                ES3.Save<int>("adsDiamondTimes", adsDiamondTimes, settings);
                ES3.Save<bool>("isCode", isCode, settings);
                ES3.Save<DateTime>("lastDate", DateTime.Now, settings);
            }
            else if (lastDate.Date > DateTime.Now.Date)
            {
                fuckState = true;
            }


            // Shows the remaining ad rewards out of a daily limit of 10.
            mainAdsNumText.text = (10 - adsDiamondTimes) + "/10";

            // Sprites, JSON configs and audio are loaded first, because the player setup below
            // reads tools.playerConfig and loads prefabs.
            tools.loadAllSprite();
            tools.loadAllJson();
            tools.loadAllAudio();
            // The player starts far off-screen at x = -10000 and is moved to (-400, -40) after the
            // buildings exist. Its blood bar and name are hidden on the title screen.
            playerNode = tools.setAObject(tools.loadPrefab("player"), groundTrans, new Vector2(-10000, 0));
            playerNow = playerNode.AddComponent<player>();
            playerNow.initPlayer(tools.playerConfig[0], this);
            playerNow.changeWalkState(true);
            playerNode.transform.Find("bloodBar").gameObject.SetActive(false);
            playerNode.transform.Find("name").gameObject.SetActive(false);

            mainBloodNode.SetActive(true);
            mainCoinNode.SetActive(true);
            mainCoinNum.text = coin + "";

            // The selector opens at the highest step reached. The left arrow is hidden when that
            // step is 0, and the right arrow is greyed out because no higher step is unlocked.
            stepNumNow = stepNumHigh;
            stepNumText.text = stepNumNow + "";
            if (stepNumNow == 0)
            {
                stepLeftNode.SetActive(false);
            }

            stepRightNode.GetComponent<Button>().interactable = false;
            stepRightNode.transform.Find("image").GetComponent<Image>().color = new Color(0.8f, 0.8f, 0.8f, 0.5f);

            // Eight front buildings are placed 400 units apart at 1280 width, scaled to the
            // screen. The product is integer arithmetic, so at 1920 width building 3 sits at
            // 400*3*1920/1280 = 1800.
            for (int i = 0; i < 8; i++)
            {
                var buildF = tools.setAObject(tools.loadPrefab("build"), buildFNode.transform, new Vector2(0, 0));
                buildFList.Add(buildF);
                buildF.transform.position =
                    new Vector2(400 * i * Screen.width / 1280, buildFNode.transform.position.y);
                // Random.Range with int bounds excludes the upper bound, so the sprites picked are
                // build1 to build16.
                buildF.GetComponent<Image>().sprite = tools.buildImage.GetSprite("build" + Random.Range(1, 17));
            }

            // Ten back buildings are spaced at 0.8 of the front spacing, which matches their 0.8
            // scale. They are half transparent, e.g. 320 units apart at 1280 width.
            for (int i = 0; i < 10; i++)
            {
                var buildB = tools.setAObject(tools.loadPrefab("build"), buildBNode.transform, new Vector2(0, 0));
                buildBList.Add(buildB);
                buildB.transform.position = new Vector2(400 * i * 0.8f * Screen.width / 1280f,
                    buildBNode.transform.position.y);
                buildB.transform.localScale = new Vector2(0.8f, 0.8f);
                buildB.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
                buildB.GetComponent<Image>().sprite = tools.buildImage.GetSprite("build" + Random.Range(1, 17));
            }

            playerNode.GetComponent<RectTransform>().anchoredPosition = new Vector2(-400, -40);

            // The background music loops, and its AudioSource is kept in bgmAudio.
            bgmAudio = tools.playAudio("bgm", true, bgmVolumeBase);


            // A fresh player enters guide 0, and a player at step 2 continues with guide 20.
            if (guideStep == 0)
            {
                tools.goGuide(0);
            }

            if (guideStep == 2)
            {
                tools.goGuide(20);
            }


            worker1.SetBool("walk", true);
            worker2.SetBool("walk", true);
        }

        /// <summary>
        /// Starts play from the title screen. A saved run is offered only when the stored
        /// "haveSaveData" flag is true and the guide is past step 2. Otherwise the stored flag is
        /// cleared and a new road begins at once.
        /// </summary>
        public void startButton()
        {
            tools.playAudio("click", false, 1f);
            if (ES3.Load<bool>("haveSaveData", settings) && guideStep > 2)
            {
                var node = tools.setAObject(tools.loadPrefab("ask"), transform, new Vector2(0, 0));
                node.transform.Find("yes").GetComponent<Button>().onClick.AddListener(() =>
                {
                    tools.playAudio("click", false, 1f);

                    // The dialog is destroyed only after setFight succeeds. If loading throws, it
                    // stays open and a small tip reports the broken save, so the player can still
                    // choose no.
                    try
                    {
                        setFight(true);
                        Destroy(node);
                    }
                    catch
                    {
                        showSmallTips("存档坏了，要重新开始哟~");
                    }
                });

                // Declining clears the stored save flag before starting fresh, so the dialog is
                // not offered again for that save.
                node.transform.Find("no").GetComponent<Button>().onClick.AddListener(() =>
                {
                    tools.playAudio("click", false, 1f);

                    haveSaveData = false;
                    ES3.Save<bool>("haveSaveData", false, settings);
                    setFight(false);
                    Destroy(node);
                });
            }
            else
            {
                haveSaveData = false;
                ES3.Save<bool>("haveSaveData", false, settings);
                setFight(false);
            }
        }

        /// <summary>
        /// Starts a fight. saveMode true restores a run from the save; false advances to the next
        /// road. Both paths then clear the previous scene, set difficulty, and either build a new
        /// run or go straight to runPoint.
        /// </summary>
        public void setFight(bool saveMode)
        {
            // Slides the logo off-screen over 5 seconds.
            logoNode.transform.DOLocalMoveX(5000, 5);

            battleState = true;

            step1.SetActive(false);
            // renewData runs before the loads, and the loaded playerNow.attr replaces the whole
            // attr object. Because firstState is then set false, the shared path below runs
            // renewData again on the restored state.
            if (saveMode)
            {
                //加载数据
                renewData();

                // The street and road positions, player attributes, difficulty step and the
                // shuffled enemy and event orders are all restored with their read positions.
                streetNum = ES3.Load<int>("streetNum", settings);
                roadNum = ES3.Load<int>("roadNum", settings);
                playerNow.attr = ES3.Load<player.Attr>("playerNow", settings);

                stepNumNow = ES3.Load<int>("stepNumNow", settings);
                randCommonEnemyArray = ES3.Load<List<int>>("randCommonEnemyArray", settings);
                randBossEnemyArray = ES3.Load<List<int>>("randBossEnemyArray", settings);
                randCommonNow = ES3.Load<int>("randCommonNow", settings);
                randBossNow = ES3.Load<int>("randBossNow", settings);
                randEvent = ES3.Load<List<int>>("randEvent", settings);
                randEventNow = ES3.Load<int>("randEventNow", settings);

                // Each saved card is stored as [configId, upgradeFlag]. It is rebuilt as a copy of
                // its config, and any non-zero flag marks it upgraded. Bad cards store only the
                // id.
                var js = ES3.Load<List<int[]>>("goodPackNow", settings);
                for (int i = 0; i < js.Count; i++)
                {
                    var c = (card) tools.CopyObject(tools.cardConfig[js[i][0]].copy());
                    c.haveUp = js[i][1] == 0 ? false : true;
                    goodPackNow.Add(c);
                }

                var js2 = ES3.Load<List<int[]>>("badPackNow", settings);
                for (int i = 0; i < js2.Count; i++)
                {
                    var c = (card) tools.CopyObject(tools.cardConfig[js2[i][0]].copy());
                    badPackNow.Add(c);
                }

                // Skills are stored as config ids and replayed through addSkillEffect, so the
                // skill fields are rebuilt from the list rather than saved one by one.
                var skillInt = ES3.Load<List<int>>("skillPack", settings);
                for (int i = 0; i < skillInt.Count; i++)
                {
                    var sk = tools.skillConfig[skillInt[i]];
                    skillPack.Add(sk);
                    addSkillEffect(sk);
                }

                coin = ES3.Load<int>("coin", settings);
                mainCoinNum.text = coin + "";

                buffDamage = ES3.Load<int>("buffDamage", settings);

                // Clearing firstState sends the shared path below to the branch that skips starter
                // deck creation.
                firstState = false;
            }
            else
            {
                // Roads run 1 to 5 per street. Going past 5 wraps to road 1 of the next street,
                // e.g. road 5 of street 2 becomes road 1 of street 3.
                roadNum++;
                if (roadNum > 5)
                {
                    roadNum = 1;
                    streetNum++;
                }

                haveReborn = false;
                ES3.Save<bool>("haveReborn", haveReborn, settings);
            }


            // The same street and road text goes to both the big tip and the title tip.
            bigTipsText.text = "第" + streetNum + "街区 第" + roadNum + "/5条路";

            titleTipsText.text = "第" + streetNum + "街区 第" + roadNum + "/5条路";

            // Old enemy objects and the four hand card objects are destroyed, and the enemy lists
            // are replaced so no index from the previous fight stays valid.
            enemyNow = new List<enemy>();
            for (int i = 0; i < enemyNode.Count; i++)
            {
                Destroy(enemyNode[i]);
            }

            enemyNode = new List<GameObject>();
            for (int i = 0; i < handNode.Length; i++)
            {
                Destroy(handNode[i]);
            }

            // The building taken after the last road goes when the next road starts.
            foreach (Transform building in nextSceneOnNode.transform)
            {
                Destroy(building.gameObject);
            }

            // The in-fight buttons and title tip are hidden and the energy bar is emptied until
            // the fight sets them up again.
            speedButtonNode.SetActive(false);
            skillButtonNode.SetActive(false);
            packButtonNode.SetActive(false);
            titleTipsNode.SetActive(false);


            energyBar.transform.localScale = new Vector2(0, 1);

            //初始化数据
            stepBlood = (stepNumNow + 6) / 7 * 0.2f;
            // Each value, like stepBlood above, gains one unit every 7 steps, but from a different
            // step. Blood starts at step 1, attack at 2, ignore at 4, attack speed at 5 and boss
            // common at 6. At step 8, stepBlood is (8+6)/7*0.2 = 0.4, while attack speed is
            // (8+2)/7*0.2 = 0.2.
            stepAttack = (stepNumNow + 5) / 7;

            stepIgnore = (stepNumNow + 3) / 7;
            stepAttackSpeed = (stepNumNow + 2) / 7 * 0.2f;
            stepBossCommon = (stepNumNow + 1) / 7;

            // runTime is the argument passed to runPoint, directly or by chooseStartRoute's route
            // button. It is 5 only for a fresh first fight past the guide.
            runTime = 2;


            // The first fight of a run builds the starter deck, the worry cards and the shuffled
            // enemy and event orders.
            if (firstState)
            {
                firstState = false;
                //初始化基础卡组
                for (int i = 1; i < 9; i++)
                {
                    // Config keys -1 to -8 give the eight basic starter cards. Each is copied, so
                    // upgrading one does not change the config.
                    goodPackNow.Add((card) tools.CopyObject(tools.cardConfig[-i].copy()));
                }

                // Players still in the guide get two extra fixed cards.
                if (guideStep < 2)
                {
                    goodPackNow.Add((card) tools.CopyObject(tools.cardConfig[3008].copy()));
                    goodPackNow.Add((card) tools.CopyObject(tools.cardConfig[44].copy()));
                }

                // Shows the stored counts for the first three buff slots.
                for (int i = 0; i < 3; i++)
                {
                    buffNumText[i].text = (buffNum[i]) + "";
                }

                // Off Windows, the fourth buff slot is an ad slot, so its count node is hidden. On
                // Windows, the ad node is hidden instead.
                if (Application.platform != RuntimePlatform.WindowsEditor &&
                    Application.platform != RuntimePlatform.WindowsPlayer)
                {
                    buffAdvState = true;
                    buffNumNode4.SetActive(false);
                }
                else
                {
                    buffAdvNode4.SetActive(false);
                }


                // Worry cards join from step 3 and one more is added every 7 steps. For example,
                // step 10 gives (10+4)/7 = 2. Each card is a random pick from randWorryPool.
                stepWorry = (stepNumNow + 4) / 7;
                for (int i = 0; i < stepWorry; i++)
                {
                    int id = tools.constConfig[0].randWorryPool[Random.Range(0, tools.constConfig[0].randWorryPool.Length)];
                    card c = (card) tools.CopyObject(tools.cardConfig[id].copy());
                    // Each worry card is added through pack 1 at a random point within 400 by 200
                    // units of the screen centre.
                    addCard(1, c,
                        new Vector2(Random.Range(-400 + Screen.width / 2, 400 + Screen.width / 2),
                            Random.Range(-200 + Screen.height / 2, 200 + Screen.height / 2)), true);
                }


                runTime = 5;
                // The common and boss enemy pools are copied into their lists and shuffled. Fights
                // then read them in order through randCommonNow and randBossNow.
                for (int i = 0; i < tools.constConfig[0].randCommonEnemyPool.Length; i++)
                {
                    randCommonEnemyArray.Add(tools.constConfig[0].randCommonEnemyPool[i]);
                }

                randCommonEnemyArray = tools.RandomSortList<int>(randCommonEnemyArray);

                for (int i = 0; i < tools.constConfig[0].randBossEnemyPool.Length; i++)
                {
                    randBossEnemyArray.Add(tools.constConfig[0].randBossEnemyPool[i]);
                }

                randBossEnemyArray = tools.RandomSortList<int>(randBossEnemyArray);

                // Every configured event id is queued once in shuffled order.
                for (int i = 0; i < tools.eventConfig.Count; i++)
                {
                    randEvent.Add(tools.eventConfig[i].id);
                }

                randEvent = tools.RandomSortList<int>(randEvent);
                // Resets all per-fight modifiers before the first road starts.
                renewData();


                // Guide players skip the route choice and run with the default runTime of 2.
                if (guideStep < 2)
                {
                    runTime = 2;
                    runPoint(runTime);
                    return;
                }

                StartCoroutine(chooseStartRoute());
            }
            else
            {
                // Every road starts from neutral per-fight values; doSpawnEnemy adds the skills'.
                renewData();
                // A later road or a restored run goes straight into runPoint with runTime 2.
                runPoint(runTime);
            }
        }

        /// <summary>
        /// Moves the target marker to the next living enemy, wrapping at enemyNum. Enemies with
        /// state -1 are skipped, so at least one enemy must have another state or the loop keeps
        /// going. For example, with three enemies, target 2 and enemy 0 at state -1, the next
        /// target is 1.
        /// </summary>
        public void changeTarget()
        {
            tools.playAudio("click", false, 1f);
            enemyNode[target].transform.Find("target").gameObject.SetActive(false);
            do
            {
                target++;
                if (target >= enemyNum)
                {
                    target = 0;
                }
            } while (enemyNow[target].state == -1);

            enemyNode[target].transform.Find("target").gameObject.SetActive(true);
        }

        /// <summary>
        /// Resets every per-fight modifier to neutral, with additive values at 0 and multipliers at
        /// 1. It also resets the player's per-fight values, the skill timers and the hand. setFight
        /// calls it before each road, so no effect from the previous hand carries over.
        /// </summary>
        public void renewData()
        {
            target = 0;
            badCostChange = 0;
            badCostDouble = 1;
            handCost = new[] {0, 0, 0, 0};
            shortFactorChange1 = new[] {0, 0, 0, 0};
            shortFactorChange2 = new[] {0, 0, 0, 0};
            shortEnergyChange = new[] {0, 0, 0, 0};
            trueDamageFactor = new[] {0, 0, 0, 0};
            trueArmorFactor = new[] {0, 0, 0, 0};

            longFactorChange = 0;
            longEnergyChange = 0;
            longEnergyDouble = 1;

            doubleState = 0;
            badCost0State = false;

            armorDouble = 1;

            sch1Damage = 0;
            sch1Armor = 0;

            damageChange = 0;
            allEnemyState = false;
            stateStayState = false;
            damageDouble = 1;

            armorChange = 0;
            getDamageDouble = 1;
            sch1GetDamage = 0;
            playCardGetDamage = 0;

            toyCardState = false;
            smallSLJDamage = 0;
            animalEnergyChange = 0;
            noiseNum = 0;
            noGarbageState = false;

            fruitTimeDouble = 1;

            allAnimalState = false;

            vegetableArmorDouble = 1;

            vegetableDamageRatio = 0;
            ballDamageDouble = 1;
            ballArmorRatio = 0;
            bookFlyState = 0;
            nextGoodsCost0 = false;
            nextVegetableCost0 = false;
            nextBallCost0 = false;
            damageZero = false;
            armorZero = false;
            getDamagePlus = 0;

            energyMaxChange = 0;
            energyMoveSpeed = 1;
            speedMoveSpeed = 1;

            energyRunSpeed = 0;
            // Base movement and energy speeds for a fight.
            playerMoveSpeed = -7;
            playerEnergySpeed = 2;


            playerNow.attr.armorNow = 0;
            playerNow.attr.attackSpeed = 0;
            playerNow.attr.attackBase = 0;

            // -1 is the reset value for both player limits.
            playerNow.getArmorMax = -1;
            playerNow.giveDamageMax = -1;

            playerNow.immunityState = false;

            playerNow.attackCantTime = 0;
            playerNow.changeIgnore(-9999);
            playerNow.changeBlood(3, 9999);


            skillDieIgnoreState = false;
            skillCatchBackState = false;

            sch1 = 0;
            sch2 = 0;

            skillDoubleDamageSch = 0;
            skillDoubleArmorSch = 0;
            skillTimeArmor1Sch = 0;
            skillAddEnergySch = 0;
            skillTimeArmor5Sch = 0;
            skillTimeDamage1Sch = 0;
            skillTimeDamage5Sch = 0;
            skillTimeIgnoreSch = 0;


            // The new empty hand holds four slots. drawCard fills them one by one, and their null
            // entries are why its removal step is wrapped in try.
            handPack = new card[4];

            skillDoubleDamageState = false;
            skillDoubleArmorState = false;


            // Elapsed-time progress and its label start again from zero each fight.
            battleSch = 0;
            battleSchText.text = "0s";
        }

        /// <summary>
        /// Applies the passive effect of the card in a hand slot. The code is useEffect[0][1] and
        /// the amount is factor, which drawCard passes as useEffect[0][2]. Codes 301 and 310 treat
        /// factor as a percentage, e.g. 50 adds 0.5 to the speed. Flag codes ignore factor. Codes
        /// outside 301 to 330 change nothing.
        /// </summary>
        public void renewStateData(int handPos, int factor)
        {
            switch (handPack[handPos].useEffect[0][1])
            {
                case 301:
                    speedMoveSpeed += (float) factor / 100;
                    break;
                case 302:
                    longEnergyChange += factor;
                    break;
                case 303:
                    doubleState += factor;
                    break;
                case 304:
                    badCost0State = true;
                    break;
                case 305:
                    armorDouble += factor;
                    break;
                case 306:
                    sch1Armor += factor;
                    break;
                case 307:
                    sch1Damage += factor;
                    break;
                case 308:
                    playerNow.immunityState = true;
                    break;
                case 309:
                    damageChange += factor;
                    break;
                case 310:
                    energyMoveSpeed += (float) factor / 100;
                    break;
                case 311:
                    allEnemyState = true;
                    break;
                case 312:
                    stateStayState = true;
                    break;
                case 313:
                    damageDouble += factor;
                    break;
                case 314:
                    armorChange += factor;
                    break;
                case 315:
                    longEnergyDouble += factor;
                    break;
                case 316:
                    getDamageDouble += factor;
                    break;
                case 317:
                    sch1GetDamage += factor;
                    break;
                case 318:
                    playCardGetDamage += factor;
                    break;
                case 319:
                    smallSLJDamage += factor;
                    break;
                case 320:
                    animalEnergyChange += factor;
                    break;
                case 321:
                    noGarbageState = true;
                    break;
                case 322:
                    fruitTimeDouble += factor;
                    break;
                case 323:
                    allAnimalState = true;
                    break;
                case 324:
                    vegetableArmorDouble += factor;
                    break;
                case 325:
                    vegetableDamageRatio += factor;
                    break;
                case 326:
                    ballArmorRatio += factor;
                    break;
                case 327:
                    ballDamageDouble += factor;
                    break;
                case 328:
                    damageZero = true;
                    break;
                case 329:
                    armorZero = true;
                    break;
                case 330:
                    getDamagePlus += factor;
                    break;
            }
        }


        //创建卡牌
        public void drawCard(card dc, int pos)
        {
            // Removes the passive effect of the card leaving this slot by mirroring renewStateData
            // with the same amount. Code 300 also clears noiseNum. While the hand is first filled
            // the slot is null, and the catch skips removal.
            try
            {
                switch (handPack[pos].useEffect[0][1])
                {
                    case 300:
                        noiseNum = 0;
                        break;
                    case 301:
                        speedMoveSpeed -= (float) handPack[pos].useEffect[0][2] / 100;
                        break;
                    case 302:
                        longEnergyChange -= handPack[pos].useEffect[0][2];
                        break;
                    case 303:
                        doubleState = 0;
                        break;
                    case 304:
                        badCost0State = false;
                        break;
                    case 305:
                        armorDouble -= handPack[pos].useEffect[0][2];
                        break;
                    case 306:
                        sch1Armor -= handPack[pos].useEffect[0][2];
                        break;
                    case 307:
                        sch1Damage -= handPack[pos].useEffect[0][2];
                        break;
                    case 308:
                        playerNow.immunityState = false;
                        break;
                    case 309:
                        damageChange -= handPack[pos].useEffect[0][2];
                        break;
                    case 310:
                        energyMoveSpeed -= (float) handPack[pos].useEffect[0][2] / 100;
                        break;
                    case 311:
                        allEnemyState = false;
                        break;
                    case 312:
                        stateStayState = false;
                        break;
                    case 313:
                        damageDouble -= handPack[pos].useEffect[0][2];
                        break;
                    case 314:
                        armorChange -= handPack[pos].useEffect[0][2];
                        break;
                    case 315:
                        longEnergyDouble -= handPack[pos].useEffect[0][2];
                        break;
                    case 316:
                        getDamageDouble -= handPack[pos].useEffect[0][2];
                        break;
                    case 317:
                        sch1GetDamage -= handPack[pos].useEffect[0][2];
                        break;
                    case 318:
                        playCardGetDamage -= handPack[pos].useEffect[0][2];
                        break;
                    case 319:
                        smallSLJDamage -= handPack[pos].useEffect[0][2];
                        break;
                    case 320:
                        animalEnergyChange -= handPack[pos].useEffect[0][2];
                        break;
                    case 321:
                        noGarbageState = false;
                        break;
                    case 322:
                        fruitTimeDouble -= handPack[pos].useEffect[0][2];
                        break;
                    case 323:
                        allAnimalState = false;
                        break;
                    case 324:
                        vegetableArmorDouble -= handPack[pos].useEffect[0][2];
                        break;
                    case 325:
                        vegetableDamageRatio -= handPack[pos].useEffect[0][2];
                        break;
                    case 326:
                        ballArmorRatio -= handPack[pos].useEffect[0][2];
                        break;
                    case 327:
                        ballDamageDouble -= handPack[pos].useEffect[0][2];
                        break;
                    case 328:
                        damageZero = false;
                        break;
                    case 329:
                        armorZero = false;
                        break;
                    case 330:
                        getDamagePlus -= handPack[pos].useEffect[0][2];
                        break;
                }
            }
            catch
            {
            }


            // Hand slots sit at x = -300, -100, 100 and 300. Each new card starts at y -500 and
            // slides up to y -200 over 0.5 seconds.
            handPack[pos] = dc;
            handNode[pos] = tools.setAObject(tools.loadPrefab("card"), cardTrans,
                new Vector2(-300 + pos * 200, -500));


            handNode[pos].transform.DOLocalMove(new Vector2(-300 + pos * 200, -200), 0.5f);


            handNode[pos].GetComponent<card>().initCard(handPack[pos], this);

            // The new card's passive effect is applied only after initCard, so the removal above
            // and this step stay paired per slot.
            renewStateData(pos, handPack[pos].useEffect[0][2]);
            if (handPack[pos].id == 10009)
            {
                Debug.Log(handPack[pos].useEffect[0][2]);
            }


            // setHandCost and setHandMoveFactor read all four slots. While the hand is still
            // filling, an empty slot makes them throw, and the catch skips the update until the
            // hand is full.
            try
            {
            setHandCost();
            setHandMoveFactor();}catch{}


            try
            {
                StartCoroutine(CantUseCardCheck(pos));
            }
            catch
            {
            }
            // Checks whether this card can be used and looks for combos after every draw.
            StartCoroutine(checkCombo());


            // The listener captures pos, so a click on this card reports its slot index to
            // ProcessClick.
            handNode[pos].GetComponent<Button>().onClick.AddListener(() =>
            {
                tools.playAudio("click", false, 1f);
                ProcessClick(pos);
            });
        }

        /// <summary>
        /// Recomputes the displayed cost of all four hand cards from their base cost and the active
        /// modifiers. Additive changes come first, then multipliers, then the zero-cost overrides,
        /// and the result is clamped to 0..5. For example, a type 0 card with base 3, short change
        /// -1, longEnergyChange 1 and longEnergyDouble 2 gives (3-1+1)*2 = 6, shown as 5.
        /// </summary>
        public void setHandCost()
        {
            for (int i = 0; i < 4; i++)
            {
                int chaCost;
                // Upgraded cards use the second base cost entry, and others use the first.
                if (handPack[i].haveUp)
                {
                    chaCost = handPack[i].useCostBase[1] + shortEnergyChange[i];
                }
                else
                {
                    chaCost = handPack[i].useCostBase[0] + shortEnergyChange[i];
                }

                // A card counts as an animal when its dept is 5, or when it is type 0 and
                // allAnimalState is set. Such cards get animalEnergyChange and the skill's animal
                // discount.
                if (handPack[i].dept == 5 || (handPack[i].type == 0 && allAnimalState))
                {
                    chaCost += animalEnergyChange;
                    chaCost -= skillAnimalCost;
                }

                // A second effect with code 207 lowers the cost by its amount for each animal card
                // in hand, itself included, and then adds 1 back. With amount 1 and three animals,
                // the change is -3+1 = -2.
                if (handPack[i].useEffect.Length >= 2 && handPack[i].useEffect[1][1] == 207)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        if (handPack[j].dept == 5 || (handPack[j].type == 0 && allAnimalState))
                        {
                            chaCost -= handPack[i].useEffect[1][2];
                        }
                    }

                    chaCost++;
                }

                // The long-term change applies to type 0 cards before the multiplier, so
                // longEnergyDouble scales the changed cost.
                if (handPack[i].type == 0)
                {
                    chaCost += longEnergyChange;
                    chaCost *= longEnergyDouble;
                }

                if (bookFlyState > 0 && handPack[i].dept2 == 1)
                {
                    chaCost = 0;
                }


                // Type -1 cards get their own additive change and multiplier, capped at 5.
                // badCost0State then zeroes them.
                if (handPack[i].type == -1)
                {
                    chaCost += badCostChange;
                    chaCost *= badCostDouble;

                    if (chaCost > 5)
                    {
                        chaCost = 5;
                    }

                    if (badCost0State)
                    {
                        chaCost = 0;
                    }
                }


                if (chaCost < 0)
                {
                    chaCost = 0;
                }

                // These overrides come after the negative clamp, so any of them leaves the card at
                // exactly 0.
                if (nextGoodsCost0)
                {
                    chaCost = 0;
                }

                if (nextBallCost0 && handPack[i].dept == 1)
                {
                    chaCost = 0;
                }

                if (nextVegetableCost0 && handPack[i].dept == 2)
                {
                    chaCost = 0;
                }

                if (chaCost < 0)
                {
                    chaCost = 0;
                }

                if (chaCost > 5)
                {
                    chaCost = 5;
                }

                // Each slot's cost is stored in handCost and shown on its card.
                handCost[i] = chaCost;

                handNode[i].GetComponent<card>().cardCostText.text = handCost[i] + "";
            }
        }

        /// <summary>
        /// Shows the first card of fightPack as the next draw. Upgraded cards get a "+" after the
        /// name and their upgraded base cost. The cost shown is the base cost without the hand
        /// modifiers.
        /// </summary>
        public void renewNextCard()
        {
            if (fightPack[0].haveUp)
            {
                nextCardName.text = fightPack[0].cardName + "+";
                nextCardCost.text = fightPack[0].useCostBase[1] + "";
            }
            else
            {
                nextCardName.text = fightPack[0].cardName;
                nextCardCost.text = fightPack[0].useCostBase[0] + "";
            }

            nextCardImage.sprite = tools.cardImage.GetSprite(fightPack[0].image);
        }
    }
