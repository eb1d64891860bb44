/*
 * Runs the road flow of a run. chooseStartRoute offers three random starter routes; clicking one
 * grants that route's two cards and skill, then calls runPoint. runPoint saves the run, fills
 * enemyThisRoad from streetNum and roadNum, walks the player in, shuffles the fight deck and
 * starts spawning enemies. Enemy picks come from randCommonEnemyArray and randBossEnemyArray in
 * order, through the randCommonNow and randBossNow cursors. winEndingShow and getCaught are the
 * two endings: each plays timed tweens and waits, then calls endShow with true or false. The
 * remaining fields hold hand, deck, skill and tuning state for the class.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;
using Newtonsoft.Json;
using Wind.Advertisements.Android;
using System;

public partial class mainGame : MonoBehaviour
{
    /// <summary>
    /// Enemies present on the current road. muteAllWalkAudio walks the whole list, while getCaught
    /// reads only the first enemyNum entries, so the list must hold at least enemyNum items.
    /// </summary>
    public List<enemy> enemyNow = new List<enemy>();
    public List<GameObject> enemyNode = new List<GameObject>();

    /// <summary>
    /// Owned cards: goodPackNow and badPackNow are both copied into fightPack when each road
    /// starts, so changes made during a fight don't touch these lists.
    /// </summary>
    public List<card> goodPackNow = new List<card>();//拿到的物品
    public List<card> badPackNow = new List<card>();//拿到的垃圾
    public List<card> fightPack = new List<card>();
    public List<skill> skillPack = new List<skill>();
    /// <summary>
    /// Four fixed hand slots; handNode has the same length, and the per-slot arrays further down
    /// are also sized 4.
    /// </summary>
    public card[] handPack = new card[4];//手牌
    public GameObject[] handNode = new GameObject[4];

    public bool buildingMoveState = true;
    public float bgmVolume = 1f;
    public float sfxVolume = 1f;
    /// <summary>
    /// Each entry is an int array; nothing in this part of the class reads or writes the list.
    /// </summary>
    public List<int[]> codeDoneList = new List<int[]>();

    private List<GameObject> buildFList = new List<GameObject>();
    private List<GameObject> buildBList = new List<GameObject>();

    public float bgmVolumeBase = 0.3f;
    public float gameTimeScale = 1f;


    

    /// <summary>
    /// Starts at 1 and picks the outer switch in runPoint; only values 1 to 3 have enemy tables
    /// there.
    /// </summary>
    public int streetNum = 1;
    /// <summary>
    /// Set by runPoint and used as the walk-in tween's duration in seconds; chooseStartRoute passes
    /// the current value back in.
    /// </summary>
    public int runTime;
    public List<int> enemyThisRoad = new List<int>();
    /// <summary>
    /// Shuffled pools consumed front to back: each common or boss pick takes the entry at
    /// randCommonNow or randBossNow, then advances that cursor, so later roads get the next
    /// entries.
    /// </summary>
    public List<int> randCommonEnemyArray = new List<int>();
    public List<int> randBossEnemyArray = new List<int>();
    public List<int> randEvent = new List<int>();//随机事件池

    public int[] buffNum = new int[3];

    /// <summary>
    /// Applies the same mute flag to every enemy in enemyNow and to the player, so walking sounds
    /// stop or resume together.
    /// </summary>
    public void muteAllWalkAudio(bool mute) {
        for (int i = 0; i < enemyNow.Count; i++) {
            enemyNow[i].walkAudio.mute = mute;
        }
        playerNow.walkAudio.mute = mute;
    }


    /// <summary>
    /// DOTween calls return at once and run in the background, so each WaitForSeconds is what
    /// spaces the scenes out. The waits add up to 3+3+4+3+4 = 17 seconds before endShow(true)
    /// closes the win path.
    /// </summary>
    IEnumerator winEndingShow() {
        playerNow.showTalk(43, 2f, 0);
        tools.playAudio("win", false, 1f);
        yield return new WaitForSeconds(3f);
        socialNode.SetActive(true);
        socialNode.transform.DOLocalMoveX(-100f, 10f);
        socialNode.GetComponentInChildren<Animator>().SetBool("walk", true);
        playerNow.showTalk(44, 2f, 1);
        yield return new WaitForSeconds(3f);
        playerNow.showTalk(47, 2f, 1);
        // A negative x scale mirrors the player sprite so it turns round, and the face changes
        // together with the loss sound.
        playerNow.transform.Find("player").localScale = new Vector3(-1f, 1f, 1f);
        playerNow.transform.Find("player/face").GetComponent<Image>().sprite = tools.faceImage.GetSprite("-1");
        tools.playAudio("loss", false, 1f);
        yield return new WaitForSeconds(4f);
        // Sends the player 1000 units left and 500 up while spinning it 350 degrees, both over 0.5
        // seconds. Walking is stopped in the same frame.
        playerNow.transform.DOLocalMove((Vector2)new Vector2(-1000f, 500f), 0.5f);
        playerNow.transform.DOLocalRotate(new Vector3(0f, 0f, 350f), 0.5f);
        playerNow.changeWalkState(false);
        tools.playAudio("damage", false, 1f);
        yield return new WaitForSeconds(3f);
        socialNode.GetComponentInChildren<Animator>().SetBool("walk", false);
        // The two lines, the ground and socialNode all tween over the same 3 seconds, so the whole
        // scene moves as one.
        line1.transform.DOLocalMoveY(-250f, 3f);
        line2.transform.DOLocalMoveY(-300f, 3f);
        groundNode.transform.DOLocalMoveY(-275.5f, 3f);
        groundNode.transform.DOScaleY(0.3f, 3f);
        socialNode.transform.DOScale(new Vector3(4f, 4f, 4f), 3f);
        socialNode.transform.DOLocalMoveY(-130f, 3f);
        yield return new WaitForSeconds(4f);
        endShow(true);
    }

    /// <summary>
    /// Pauses with pauseGame(1) and builds the chooser. Only the matching pauseGame(-1) inside a
    /// route's click handler undoes that pause.
    /// </summary>
    IEnumerator chooseStartRoute() {
        yield return new WaitForSeconds(0.5f);
        pauseGame(1);
        GameObject chooser = tools.setAObject(tools.loadPrefab("chooseRoute"), this.transform, new Vector2(0f, 0f));
        List<int> list = new List<int>();
        for (int i = 0; i < 10; i++)
        {
            list.Add(i);
        }
        // Shuffling 0 to 9 and taking the first three entries gives three different routes with no
        // repeats.
        list = tools.RandomSortList(list);
        for (int j = 0; j < 3; j++)
        {
            // The three cards sit 390 apart at x = -390, 0 and 390.
            GameObject routeNode = tools.setAObject(tools.loadPrefab("startRoute"), chooser.transform, new Vector2(-390 + 390 * j, -10f));
            string routeName = "";
            int skillId = 0;
            int[] cardIds = new int[2];
            // Each case fixes a route's title, its skill id and its two card ids. These ids index
            // tools.skillConfig and tools.cardConfig.
            switch (list[j])
            {
                              case 0:
                    routeName = "狂战士路线";
                    skillId = 37;
                    cardIds[0] = 5;
                    cardIds[1] = 24;
                    break;
                case 1:
                    routeName = "水果路线";
                    skillId = 12;
                    cardIds[0] = 3006;
                    cardIds[1] = 3003;
                    break;
                case 2:
                    routeName = "蔬菜路线";
                    skillId = 1;
                    cardIds[0] = 54;
                    cardIds[1] = 2002;
                    break;
                case 3:
                    routeName = "连击路线";
                    skillId = 25;
                    cardIds[0] = 3008;
                    cardIds[1] = 44;
                    break;
                case 4:
                    routeName = "球类路线";
                    skillId = 0;
                    cardIds[0] = 71;
                    cardIds[1] = 1002;
                    break;
                case 5:
                    routeName = "玩具路线";
                    skillId = 11;
                    cardIds[0] = 4004;
                    cardIds[1] = 4005;
                    break;
                case 6:
                    routeName = "动物路线";
                    skillId = 48;
                    cardIds[0] = 5000;
                    cardIds[1] = 5005;
                    break;
                case 7:
                    routeName = "垃圾食品路线";
                    skillId = 13;
                    cardIds[0] = 6003;
                    cardIds[1] = 6006;
                    break;
                case 8:
                    routeName = "重击路线";
                    skillId = 8;
                    cardIds[0] = 49;
                    cardIds[1] = 3012;
                    break;
                case 9:
                    routeName = "幸运儿路线";
                    skillId = 26;
                    cardIds[0] = 78;
                    cardIds[1] = 35;
                    break;
                case 10:
                    routeName = "盾击路线";
                    skillId = 9;
                    cardIds[0] = 41;
                    cardIds[1] = 3002;
                    break;
            }
            routeNode.transform.Find("title").GetComponent<Text>().text = routeName;
            GameObject skillNode = tools.setAObject(tools.loadPrefab("skill"), routeNode.transform, new Vector2(0f, 80f));
            skillNode.GetComponent<skill>().initSkill(tools.skillConfig[skillId], this);
            skillNode.transform.localScale = new Vector2(0.85f, 0.85f);
            GameObject[] cardNodes = new GameObject[2];
            for (int i2 = 0; i2 < 2; i2++)
            {
                // The two preview cards sit at x = -82 and 82. Their positions also serve as the
                // fly-from points for the granted cards in the click handler.
                cardNodes[i2] = tools.setAObject(tools.loadPrefab("card"), routeNode.transform, new Vector2(-82 + 164 * i2, -125f));
                cardNodes[i2].GetComponent<card>().initCard(tools.cardConfig[cardIds[i2]], this, -1f);
                cardNodes[i2].transform.localScale = new Vector2(0.8f, 0.8f);
            }
            // The lambda captures cardIds, skillId, cardNodes and skillNode from this iteration of
            // j, so each button grants its own route's two cards and skill.
            routeNode.transform.Find("go").GetComponent<Button>().onClick.AddListener(delegate
            {
                addCard(0, (card)tools.CopyObject(tools.cardConfig[cardIds[0]].copy()), (Vector2)cardNodes[0].transform.position, false);
                addCard(0, (card)tools.CopyObject(tools.cardConfig[cardIds[1]].copy()), (Vector2)cardNodes[1].transform.position, false);
                addSkill(tools.skillConfig[skillId], (Vector2)skillNode.transform.position, false);
                // runPoint must run before pauseGame(-1) so the road's enemy list and fight
                // deck exist when play resumes.
                runPoint(runTime);
                pauseGame(-1);
                step2.SetActive(true);
                Destroy(chooser);
            });
        }
        // Checked once, right after the chooser is built, not when a route is clicked.
        if(guideStep == 2) {
            tools.goGuide(26);
        }
        yield break;
    }

    /// <summary>
    /// Starts the road once its route is known: picks the road's enemies, walks in over runTime
    /// seconds, saves the run, builds the fight deck and spawns the enemies.
    /// </summary>
    public void runPoint(int runTime)
    {
        this.runTime = runTime;
        // Saved before the draws, so a continued road draws the same enemies again.
        saveBattleMessage();
        // A new list each call, so a road never keeps enemies from the previous road.
        enemyThisRoad = new List<int>();
        // enemyThisRoad is left empty for a streetNum or roadNum not listed here, while
        // enemyNum keeps its earlier value, and doSpawnEnemy then indexes past the end.
        switch (streetNum)
        {
            case 1:
                // Plain roads add fixed 999 entries and/or common picks. For example, street 2
                // road 3 gives three enemies: 999, one common pick, 999.
                switch (roadNum)
                {
                    case 1:
                        enemyNum = 1;
                      
                        enemyThisRoad.Add(999);
                        break;
                    case 2:
                        enemyNum = 1;
                       
                        enemyThisRoad.Add(randCommonEnemyArray[randCommonNow]);
                        randCommonNow++;
                        break;
                    case 3:
                        enemyNum = 2;
                        enemyThisRoad.Add(999);
                        enemyThisRoad.Add(999);
                        break;
                    case 4:
                        enemyNum = 2;
                        enemyThisRoad.Add(999);
                        enemyThisRoad.Add(randCommonEnemyArray[randCommonNow]);
                       randCommonNow++;
                        break;
                    case 5:
                        // Road 5 on every street puts one boss among stepBossCommon 999 entries.
                        // With stepBossCommon = 3, (int)(3/2f) = 1 entry goes before the boss and
                        // 3 - 1 = 2 go after, giving 4 entries, which equals enemyNum.
                        enemyNum = 1 + stepBossCommon;
                        for (int i = 0; i < (int)(stepBossCommon / 2f); i++)
                        {
                            enemyThisRoad.Add(999);
                        }
                        enemyThisRoad.Add(randBossEnemyArray[randBossNow]);
                        for (int i = 0; i < (int)(stepBossCommon - (int)(stepBossCommon / 2f) ); i++)
                        {
                            enemyThisRoad.Add(999);
                        }
                        
                        randBossNow++;
                        
                      


                        break;



                }
                break;
            case 2:
                switch (roadNum)
                {
                    case 1:
                        enemyNum = 1;
                        enemyThisRoad.Add(randCommonEnemyArray[randCommonNow]);
                       randCommonNow++;
                        break;
                    case 2:
                        enemyNum = 2;
                        enemyThisRoad.Add(999);
                        enemyThisRoad.Add(randCommonEnemyArray[randCommonNow]);
                       randCommonNow++;
                        break;
                    case 3:
                        enemyNum = 3;
                        enemyThisRoad.Add(999);
                        enemyThisRoad.Add(randCommonEnemyArray[randCommonNow]);
                      
                        enemyThisRoad.Add(999);
                        randCommonNow++;
                        break;
                    case 4:
                        enemyNum = 2;
                        enemyThisRoad.Add(randCommonEnemyArray[randCommonNow]);
                        randCommonNow++;
                        enemyThisRoad.Add(randCommonEnemyArray[randCommonNow]);
                        randCommonNow++;
                        break;
                    case 5:
                        enemyNum = 1 + stepBossCommon;
                        for (int i = 0; i < (int)(stepBossCommon / 2f); i++)
                        {
                            enemyThisRoad.Add(999);
                        }
                        enemyThisRoad.Add(randBossEnemyArray[randBossNow]);
                        for (int i = 0; i < (int)(stepBossCommon - (int)(stepBossCommon / 2f)); i++)
                        {
                            enemyThisRoad.Add(999);
                        }

                        randBossNow++;




                        break;

                }
                break;
            case 3:
                switch (roadNum)
                {
                    case 1:
                        enemyNum = 2;
                        enemyThisRoad.Add(999);
                        enemyThisRoad.Add(randCommonEnemyArray[randCommonNow]);
                        randCommonNow++;
                        break;
                    case 2:
                        enemyNum = 3;
                        enemyThisRoad.Add(999);
                        enemyThisRoad.Add(randCommonEnemyArray[randCommonNow]);
                        randCommonNow++;
                        enemyThisRoad.Add(999);
                        break;
                    case 3:
                        enemyNum = 2;
                        enemyThisRoad.Add(randCommonEnemyArray[randCommonNow]);
                        randCommonNow++;
                        enemyThisRoad.Add(randCommonEnemyArray[randCommonNow]);
                        randCommonNow++;
                        break;
                    case 4:
                        enemyNum = 3;
                        enemyThisRoad.Add(999);
                        enemyThisRoad.Add(randCommonEnemyArray[randCommonNow]);
                        randCommonNow++;
                        enemyThisRoad.Add(randCommonEnemyArray[randCommonNow]);
                        randCommonNow++;
                        break;
                    case 5:
                        enemyNum = 1 + stepBossCommon;
                        for (int i = 0; i < (int)(stepBossCommon / 2f); i++)
                        {
                            enemyThisRoad.Add(999);
                        }
                        enemyThisRoad.Add(randBossEnemyArray[randBossNow]);
                        for (int i = 0; i < (int)(stepBossCommon - (int)(stepBossCommon / 2f)); i++)
                        {
                            enemyThisRoad.Add(999);
                        }

                        randBossNow++;




                        break;

                }
                break;

        }
        
        
        // Walking starts before the tween so the animation runs while the player moves to x = 450
        // over runTime seconds.
        playerNow.changeWalkState(true);
        
        playerNode.transform.Find("bloodBar").gameObject.SetActive(true);
        playerNode.transform.DOLocalMoveX(450f, runTime);

        // Builds the fight deck from copies of every good card and then every bad card. Because
        // the list is shuffled afterwards, this build order does not matter.
        List<card> list2 = new List<card>();
        for (int k = 0; k < goodPackNow.Count; k++)
        {
            list2.Add(goodPackNow[k].copy());
        }
        for (int l = 0; l < badPackNow.Count; l++)
        {
            list2.Add(badPackNow[l].copy());
        }

        fightPack = tools.RandomSortList(list2);
        // target starts at the last enemy index, which is the last one spawned by doSpawnEnemy.
        target = enemyNum - 1;
        StartCoroutine(doSpawnEnemy());
    }

    /// <summary>
    /// Leaves one second before setFight(false) is called.
    /// </summary>
    IEnumerator delayEndFight()
    {
        yield return new WaitForSeconds(1f);
        setFight(false);
    }

    private void addRandomGoodsCard()
    {
        // Random.Range with ints excludes the upper bound, so the index runs from 0 to
        // randGoodsPool.Length - 1. The value found there is the key into cardConfig.
        card newCard = (card)tools.CopyObject(tools.cardConfig[tools.constConfig[0].randGoodsPool[UnityEngine.Random.Range(0, tools.constConfig[0].randGoodsPool.Length)]].copy());
        // The card appears at a random spot within 400 pixels across and 200 pixels up or down of
        // the screen centre. On a 1920x1080 screen, that is x from 560 to 1359 and y from 340 to
        // 739.
        addCard(0, newCard, new Vector2(UnityEngine.Random.Range(-400 + Screen.width / 2, 400 + Screen.width / 2), UnityEngine.Random.Range(-200 + Screen.height / 2, 200 + Screen.height / 2)), true);
    }

    /// <summary>
    /// Each of the four show...Title helpers puts one fixed line in otherTitle and shows
    /// otherButton; only the text differs.
    /// </summary>
    private void showNailTitle()
    {
        otherTitle.text = "你给这件物品……钉上了钉子？";
        otherButton.gameObject.SetActive(true);
    }

    private void showNetbarTitle()
    {
        otherTitle.text = "打了几局游戏，胜率100%，似乎忘记了一些烦恼";
        otherButton.gameObject.SetActive(true);
    }

    private void showShopTitle()
    {
        otherTitle.text = "好像买到了不错的东西";
        otherButton.gameObject.SetActive(true);
    }

    private void showSchoolTitle()
    {
        otherTitle.text = "虽然不情愿，但学点东西总是好的";
        otherButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// The caught ending: sets catchState, sets the player state to -1 and stops its movement, tips
    /// the player 90 degrees in 0.1 seconds, and hides the HUD nodes.
    /// </summary>
    private void getCaught()
    {
        catchState = true;
        playerNow.state = -1;
        playerNow.moveState = false;
        playerNow.transform.DOLocalRotate(new Vector3(0f, 0f, 90f), 0.1f);
        playerNow.changeWalkState(false);
        nextCardNode.SetActive(false);
        changeTargetButton.SetActive(false);
        energyBarNode.SetActive(false);
        titleTipsNode.SetActive(false);
        cardsNode.SetActive(false);
        topNode.SetActive(false);
        playerNow.bloodBarNode.SetActive(false);
        playerNow.ignoreNode.SetActive(false);
        // Loops over enemyNum rather than enemyNow.Count, so only the road's counted enemies stop
        // walking and react.
        for (int i = 0; i < enemyNum; i++)
        {
            enemyNow[i].changeWalkState(false);
            enemyNow[i].transform.Find("player/face").GetComponent<Image>().sprite = tools.faceImage.GetSprite("11");
            enemyNow[i].showTalk(37, 2f,i);
        }
        playerNow.transform.Find("player/face").GetComponent<Image>().sprite = tools.faceImage.GetSprite("-1");
        tools.playAudio("loss", false, 1f);
        // Sets the buildings' move state, then delayCaughtEnd waits 2 seconds before
        // endShow(false), the losing counterpart of winEndingShow.
        setBuildingMoveState(1);
        StartCoroutine(delayCaughtEnd());
    }

    IEnumerator delayCaughtEnd()
    {
        yield return new WaitForSeconds(2f);
        endShow(false);
    }

    /// <summary>
    /// Grants a random skill at a random point near the screen centre, using the same range as
    /// addRandomGoodsCard. It then shows buffSkillCant and disables buffButton[3], so that button
    /// works once until something re-enables it. buffButton needs at least four entries.
    /// </summary>
    private void addRandomBuffSkill()
    {
        addSkill(randomASkill(), new Vector2(UnityEngine.Random.Range(-400 + Screen.width / 2, 400 + Screen.width / 2), UnityEngine.Random.Range(-200 + Screen.height / 2, 200 + Screen.height / 2)), true);
        buffSkillCant.SetActive(true);
        buffButton[3].interactable = false;
    }

    public bool firstState = true;
    /// <summary>
    /// Per-slot values sized 4, like handPack. The single-int multipliers below start at 1.
    /// </summary>
    public int[] handCost = new int[4];
    public int[] shortFactorChange1 = new int[4];
    public int[] shortFactorChange2 = new int[4];
    public int[] shortEnergyChange = new int[4];
    public int[] trueDamageFactor = new int[4];
    public int[] trueArmorFactor = new int[4];
    public int longEnergyDouble = 1;
    public int armorDouble = 1;
    public int badCostDouble = 1;
    public int damageDouble = 1;
    public int getDamageDouble = 1;
    public int fruitTimeDouble = 1;
    public int vegetableArmorDouble = 1;
    public int ballDamageDouble = 1;

    /// <summary>
    /// Negative as set here; it starts at -7.
    /// </summary>
    public float playerMoveSpeed = -7f;//玩家移动速度
    public float playerEnergySpeed = 2f;
    public float flyTime = 0.75f;
    public int waterBarRecoverRatio = 25;
    public int gymCost = 100;
    public int netbarCost = 200;
    public int missionRewardCoin = 100;
    public int schoolCost = 300;

    /// <summary>
    /// Cards the player can take after each round, per the existing field comment; starts at 3.
    /// </summary>
    public int chooseCardNum = 3;//每回合结束后可拿几张卡
    public int cardPriceBase = 100;
    public int skillPriceBase = 400;

    /// <summary>
    /// Two-element flag arrays that this part of the class declares but never reads.
    /// </summary>
    private bool[] touchPlayer = new bool[2];
    private bool[] touchWall = new bool[2];
    public float energyMoveSpeed = 1f;
    public float speedMoveSpeed = 1f;

  
}
