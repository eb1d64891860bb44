/*
 * Runs one road of a card battle and the building choice that follows it. doSpawnEnemy is a
 * coroutine that brings in the enemies, opens the battle UI, deals four cards from fightPack into
 * the hand slots and then applies every start-of-battle skill bonus before setting startState.
 * Card plays go through ProcessClick or the combo and random-play paths, and all of them end in
 * playACard on a hand slot. These paths share handPack, handNode, handCost and fightPack, and they
 * stop once startState is false. lastUp runs after a road and builds a row of clickable buildings;
 * its handlers store the chosen index in ind for actEvent, or fall back to setFight(false) on
 * skip.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public partial class mainGame : MonoBehaviour {
    private IEnumerator doSpawnEnemy() {
        yield return new WaitForSeconds(0.5f);
        // During guide step 2, the first road pauses the game for guide page 28 before the enemies
        // arrive.
        if (guideStep == 2 && roadNum == 1) {
            tools.goGuide(28);
            pauseGame(1);
        }

        yield return new WaitForSeconds(runTime);
        playerNow.showTalk(46, 2, 0);
        startNode.transform.DOLocalMoveY(-400, 1);
        bigTipsNode.alpha = 1;
        yield return new WaitForSeconds(1f);
        step2.SetActive(false);
        step1.SetActive(true);
        startNode.SetActive(false);
        startNode.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        topNode.SetActive(true);
        bigTipsNode.DOFade(0, 1);

        // The enemy group starts off to the left at x -800 and slides to -450 over one second
        // while the enemies are built inside it.
        enemysTrans.GetComponent<RectTransform>().anchoredPosition = new Vector2(-800, -20);
        enemysTrans.DOLocalMoveX(-450, 1);
        for (int i = 0; i < enemyNum; i++) {
            enemyNode.Add(tools.setAObject(tools.loadPrefab("player"), enemysTrans, new Vector2(0, 0)));
            enemyNow.Add(enemyNode[i].AddComponent<enemy>());
            // enemyThisRoad[i] selects the config entry for enemy i, and i is passed along as that
            // enemy's own index.
            enemyNow[i].initEnemy(tools.enemyConfig[enemyThisRoad[i]], this, i);
            enemyNow[i].changeWalkState(true);
            int enemyX = 55;
            if (enemyNow[i].type == 0) {
                enemyX = 70;
            } else if (enemyNow[i].type == 1) {
                enemyX = 85;
            }

            // Enemies are spread evenly around the group's centre, spaced 2·enemyX apart. For
            // example, three type-0 enemies use enemyX 70, which gives x = -140, 0 and 140 and y =
            // 10; the default spacing of 55 gives y = -5.
            enemyNode[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(-enemyX * (enemyNum - 1) + enemyX * 2 * i, enemyX - 60);
        }

        setBuildingMoveState(-1);

        yield return new WaitForSeconds(1f);
        // Finds the first enemy whose type is not -1. If every enemy is type -1, firstShowMessage
        // stays 0.
        int firstShowMessage = 0;
        for (int i = 0; i < enemyNum; i++) {
            if (enemyNow[i].type != -1) {
                firstShowMessage = i;
                break;
            }
        }

        if (guideStep > 0) {
            showEnemyMessage(firstShowMessage);
        }

        yield return new WaitForFixedUpdate();
        nextCardNode.SetActive(true);
        // Switching targets only makes sense with at least two enemies.
        if (enemyNum >= 2) {
            changeTargetButton.SetActive(true);
        }

        speedButtonNode.SetActive(true);
        skillButtonNode.SetActive(true);
        packButtonNode.SetActive(true);
        energyBarNode.SetActive(true);
        titleTipsNode.SetActive(true);
        battleSchNode.SetActive(true);
        // The first three piles cards fill slots 0 to 2. Each draw removes index 0, so fightPack
        // needs at least three cards, or four when slot 3 also draws from it.
        drawCard(fightPack[0], 0);
        fightPack.RemoveAt(0);
        drawCard(fightPack[0], 1);
        fightPack.RemoveAt(0);
        drawCard(fightPack[0], 2);
        fightPack.RemoveAt(0);
        if (skillStartNoise == 0) {
            drawCard(fightPack[0], 3);
            fightPack.RemoveAt(0);
        }
        else {
            // With skillStartNoise set, slot 3 gets a fresh copy of config card 10000 instead of a
            // pile card, and noiseNum grows by the skill value.
            drawCard((card) tools.CopyObject(tools.cardConfig[10000].copy()), 3);
            noiseNum += skillStartNoise;
            setHandMoveFactor();
        }

        // Refreshes the preview of fightPack[0] now that the opening draws have shifted the pile.
        renewNextCard();

        playerNow.moveState = true;
        for (int i = 0; i < enemyNum; i++) {
            enemyNow[i].moveState = true;
        }

        for (int i = 0; i < enemyNum; i++) {
            enemyNow[i].activeEnemy();
        }

        // startState gates checkCombo and playCardAtRandom, so it is set only after the hand is
        // full.
        startState = true;
        damageChange += skillDamageUp;
        armorChange += skillArmorUp;
        playerNow.changeIgnore(skillStartIgnore);
        // Road 5 applies two extra bonuses: player recovery and a hit on every enemy.
        if (roadNum == 5) {
            playerNow.changeBlood(1, skillBossRecover);
            if (skillBossDamage != 0) {
                for (int i = 0; i < enemyNum; i++) {
                    enemyNow[i].changeBlood(0, skillBossDamage);
                }
            }
        }

        changeEnergy(1, skillStartEnergy);
        energyMoveSpeed += skillEnergySpeed / 100f;
        badCostChange -= skillWorryCostMin;
        playerNow.changeBlood(1, skillStartRecover);
        if (skillDieIgnore) {
            skillDieIgnoreState = true;
        }

        if (skillCatchBack) {
            skillCatchBackState = true;
        }

        speedMoveSpeed += skillRunSpeed / 100f;
        playerNow.changeBlood(2, skillStartArmor);
        if (skillStartGiveACard != 0) {
            card lastUpCard;
            // Draws random cards until one whose id is not 58 comes up.
            do {
                lastUpCard = randomCards(1, new int[] { 66, 33 })[0];
            } while (lastUpCard.id == 58);

            // Both base costs drop by the skill value and are clamped at 0. For example, a cost of
            // 2 with skill 3 gives -1, which becomes 0.
            lastUpCard.useCostBase[0] -= skillStartGiveACard;
            if (lastUpCard.useCostBase[0] < 0) {
                lastUpCard.useCostBase[0] = 0;
            }

            lastUpCard.useCostBase[1] -= skillStartGiveACard;
            if (lastUpCard.useCostBase[1] < 0) {
                lastUpCard.useCostBase[1] = 0;
            }

            fightPack.Add(lastUpCard);
            // The pile is reshuffled so the added card lands at a random depth, and the preview is
            // refreshed to match.
            fightPack = tools.RandomSortList<card>(fightPack);
            renewNextCard();
        }

        if (skillStartDamage != 0) {
            for (int i = 0; i < enemyNum; i++) {
                enemyNow[i].changeBlood(0, skillStartDamage);
            }
        }

        for (int i = 0; i < 4; i++) {
            shortEnergyChange[i] -= skillStartHandCost;
        }

        // Random.Range with ints excludes 4, so one of the four hand slots is picked. Its costs
        // are lowered without clamping here.
        int randomI = Random.Range(0, 4);
        handPack[randomI].useCostBase[0] -= skillStartRandHandCost;
        handPack[randomI].useCostBase[1] -= skillStartRandHandCost;

        smallSLJDamage += skillSLJDamageUp;

        for (int i = 0; i < enemyNum; i++) {
            enemyNow[i].attackCantTime += skillStartPauseTime;

            enemyNow[i].changeBlood(5, buffDamage);
        }

        // Shows the target marker on the currently selected enemy.
        enemyNode[target].transform.Find("target").gameObject.SetActive(true);

        // Hand costs are recalculated only after every cost modifier above has been applied.
        setHandCost();
        setHandMoveFactor();

        yield return new WaitForSeconds(0.5f);

        if (guideStep == 0) {
            tools.goGuide(5);
            pauseGame(1);
        }

        if (guideStep == 3 && roadNum == 3) {
            tools.goGuide(999);
            pauseGame(1);
        }
    }

    /// <summary>
    /// Checks the combo half a second after a play: it fires only when all four hand cards have
    /// dept2 == 2.
    /// </summary>
    IEnumerator checkCombo() {
        yield return new WaitForSeconds(0.5f);
        // The hand is emptied once the battle is over.
        if (!startState) {
            yield break;
        }
        bool haveShortUp = true;
        List<int> upCardIds = new List<int>();
        for (int i = 0; i < 4; i++) {
            if (handPack[i].dept2 == 2) {
                if (!upCardIds.Contains(handPack[i].id)) {
                    upCardIds.Add(handPack[i].id);
                }
            }
            else {
                haveShortUp = false;
                break;
            }
        }

        if (haveShortUp) {
            // Four distinct ids, or skillAceState, trigger the full version, which uses each
            // enemy's bloodMax. Otherwise enemy i gets effect[0][2] of hand card i.
            if (upCardIds.Count == 4 || skillAceState) {
                playerNow.showTalk(41, 2, 0);
                for (int i = 0; i < enemyNow.Count; i++) {
                    enemyNow[i].changeBlood(5, enemyNow[i].attr.bloodMax);
                }
            }
            else {
                playerNow.showTalk(40, 2, 0);
                for (int i = 0; i < enemyNow.Count; i++) {
                    enemyNow[i].changeBlood(5, handPack[i].effect[0][2]);
                }
            }

            // All four slots are then played, which clears the combo hand.
            for (int i = 0; i < 4; i++) {
                playACard(i);
            }
        }
    }

    void ProcessClick(int pos) {
        bool canPlay = true;
        // Cards with a second useEffect row may carry a play condition in useEffect[1][1]. Value
        // 203 needs toyCardState. Value 208 needs every hand card to have dept 5, or to be type 0
        // while allAnimalState is set. Value -999 can never be played.
        if (handPack[pos].useEffect.Length > 1) {
            if (handPack[pos].useEffect[1][1] == 203 && !toyCardState) {
                canPlay = false;
            }
            if (handPack[pos].useEffect[1][1] == 208) {
                for (int i = 0; i < 4; i++) {
                    if (handPack[i].type != 0 || !allAnimalState) {
                        if (handPack[i].dept != 5) {
                            canPlay = false;
                            break;
                        }
                    }
                }
            }
            if (handPack[pos].useEffect[1][1] == -999) {
                canPlay = false;
            }
        }

        // changeEnergy(0, cost) is evaluated only when canPlay is true, and the card is played
        // only when it returns true.
        if (canPlay && changeEnergy(0, handCost[pos])) {
            // Type -1 cards with skillWorryReturnEnergy pass the same cost back through
            // changeEnergy mode 1.
            if (handPack[pos].type == -1 && skillWorryReturnEnergy) {
                changeEnergy(1, handCost[pos]);
            }

            playACard(pos);
        }
    }

    /// <summary>
    /// Keeps the card in slot pos clickable only while the energy bar holds its cost, for as long
    /// as that card stays in the slot.
    /// </summary>
    IEnumerator CantUseCardCheck(int pos) {
        // The node is captured at start. The loop ends when that node is destroyed or a new card
        // replaces it in the slot, so each draw needs its own check.
        GameObject node = handNode[pos];
        while (node != null && handNode[pos] == node) {
            // The bar's x scale is compared with cost / 5. For example, a cost of 3 needs a scale
            // of at least 0.6.
            node.GetComponent<Button>().interactable = energyBar.transform.localScale.x >= handCost[pos] / 5f;
            yield return null;
        }
    }

    /// <summary>
    /// The returning book card is played again, free, from a random hand slot; the card it
    /// displaces goes back to the pile.
    /// </summary>
    void playCardAtRandom(card c) {
        // Does nothing once the battle has ended.
        if (!startState) {
            return;
        }
        int pos = Random.Range(0, 4);
        // The displaced card goes to the end of fightPack, and its node is destroyed before
        // drawCard fills the slot again.
        fightPack.Add(handPack[pos]);
        Destroy(handNode[pos]);
        drawCard(c, pos);
        playACard(pos);
    }

    IEnumerator destroyShowCard(GameObject showCard) {
        yield return new WaitForSeconds(0.5f);
        Destroy(showCard);
    }

    /// <summary>
    /// After the 0.75 s flight, one pending book flight is counted off and hand costs are
    /// recalculated.
    /// </summary>
    IEnumerator bookFlyWait() {
        yield return new WaitForSeconds(0.75f);
        bookFlyState--;
        setHandCost();
    }

    /// <summary>
    /// Repeats the attack doubleState times, 0.1 s apart; a doubleState of 0 or less sends nothing.
    /// The local iterator captures tCard and pos for each run.
    /// </summary>
    void sendCardDo(card tCard, int pos) {
        IEnumerator sendAction() {
            for (int i = 0; i < doubleState; i++) {
                yield return new WaitForSeconds(0.1f);
                attack(playerNow, tCard, pos);
            }
        }

        StartCoroutine(sendAction());
    }

    /// <summary>
    /// Waits 0.3 s, fades the image over 0.5 s, and destroys the node once the fade ends.
    /// </summary>
    IEnumerator fadeOutNode(GameObject bNode) {
        yield return new WaitForSeconds(0.3f);
        bNode.GetComponent<Image>().DOFade(0, 0.5f);
        yield return new WaitForSeconds(0.5f);
        Destroy(bNode);
    }


    // The buildings offered after a road, and the index of the one chosen, read by actEvent.
    public int[] randEndBuild;
    /// <summary>
    /// Index of the chosen building within randEndBuild, set by the click handler before
    /// enterBuilding runs.
    /// </summary>
    public int ind;
    public GameObject nextSceneOnNode;
    // Roads left on this street.
    int roadNumNow => 5 - roadNum;

    // Name and description of the buildings beyond 1, 2, 3 and 5: rest, event and shop.
    Dictionary<int, (string name, string des)> houseNow = new Dictionary<int, (string name, string des)> {
        { -1, ("休息室\nRest", "回复全部生命") },
        { 0, ("扭蛋机\nGacha", "来一次随机事件") },
        { 4, ("商店\nShop", "用物品换购新的物品") },
    };

    /// <summary>
    /// Inserts value at index after clamping the index into the list's bounds. For example,
    /// inserting 4 at index 4 into {1,2,3,5} gives {1,2,3,5,4}, and an index of -1 inserts at the
    /// front.
    /// </summary>
    static int[] ArrayInsert(int[] array, int index, int value) {
        List<int> list = new List<int>(array);
        list.Insert(Mathf.Clamp(index, 0, list.Count), value);
        return list.ToArray();
    }

    /// <summary>
    /// Waits two seconds after the road ends, then builds the choice under a black transition.
    /// </summary>
    void lastUp() {
        IEnumerator showChoice() {
            yield return new WaitForSeconds(2f);
            tools.loadBlack(delegate {
                int buildNum = 2;
                randEndBuild = new int[] { 1, 2, 3, 5 };
                for (int i = 0; i < tools.extraBuildIds.Length; i++) {
                    // Each extraBuildIds entry is inserted into the base building list and raises
                    // buildNum. buildNum starts at 2 although four ids are listed, so only the
                    // first buildNum entries after shuffling get a node.
                    randEndBuild = ArrayInsert(randEndBuild, tools.extraBuildIds[i], tools.extraBuildIds[i]);
                    buildNum++;
                }

                // After the shuffle, the first buildNum entries decide which buildings are
                // offered.
                randEndBuild = tools.RandomSortArray(randEndBuild);
                GameObject[] chooseNode = new GameObject[buildNum];
                for (int i = 0; i < buildNum; i++) {
                    chooseNode[i] = tools.setAObject(tools.loadPrefab("build"), nextSceneOnNode.transform, new Vector2(50, 200));
                    Destroy(chooseNode[i].GetComponent<CanvasGroup>());
                    // Disabled until the choice opens, as the prefab holds it.
                    chooseNode[i].GetComponent<Button>().interactable = false;
                    int ind = i;
                    chooseNode[i].GetComponent<TextMeshProUGUI>();
                    // Ids 1, 2, 3 and 5 have fixed texts with their coin cost. Any other id takes
                    // its texts from houseNow, and on road 5 those texts are replaced.
                    switch (randEndBuild[ind]) {
                        case 1: {
                            chooseNode[i].GetComponent<Image>().sprite = tools.loadImage("build", "gym");
                            chooseNode[i].transform.Find("name").gameObject.GetComponent<TextMeshProUGUI>().text = "技能店\nGym";
                            chooseNode[i].transform.Find("des").gameObject.GetComponent<TextMeshProUGUI>().text = "将一个装备升级到S级\n需要" + gymCost + "金币";
                            break;
                        }
                        case 2: {
                            chooseNode[i].GetComponent<Image>().sprite = tools.loadImage("build", "workshop");
                            chooseNode[i].transform.Find("name").gameObject.GetComponent<TextMeshProUGUI>().text = "改装工坊\nWorkshop";
                            chooseNode[i].transform.Find("des").gameObject.GetComponent<TextMeshProUGUI>().text = "增加2次公寓升级机会\n需要" + 100 + "金币";
                            break;
                        }
                        case 3: {
                            chooseNode[i].GetComponent<Image>().sprite = tools.loadImage("build", "netbar");
                            chooseNode[i].transform.Find("name").gameObject.GetComponent<TextMeshProUGUI>().text = "网吧\nNetbar";
                            chooseNode[i].transform.Find("des").gameObject.GetComponent<TextMeshProUGUI>().text = "本次游戏所有聘用NPC、黑客NPC加强5%\n需要" + netbarCost + "金币";
                            break;
                        }
                        case 5: {
                            chooseNode[i].GetComponent<Image>().sprite = tools.loadImage("build", "school");
                            chooseNode[i].transform.Find("name").gameObject.GetComponent<TextMeshProUGUI>().text = "圣华2\nSSL2";
                            chooseNode[i].transform.Find("des").gameObject.GetComponent<TextMeshProUGUI>().text = "增加30%的金币收益\n需要" + schoolCost + "金币";
                            break;
                        }
                        default: {
                            chooseNode[i].GetComponent<Image>().sprite = tools.loadImage("build", "house");
                            chooseNode[i].transform.Find("name").gameObject.GetComponent<TextMeshProUGUI>().text = houseNow[randEndBuild[ind]].name;
                            chooseNode[i].transform.Find("des").gameObject.GetComponent<TextMeshProUGUI>().text = houseNow[randEndBuild[ind]].des;
                            if (roadNum == 5) {
                                chooseNode[i].transform.Find("name").gameObject.GetComponent<TextMeshProUGUI>().text = "休息室";
                                chooseNode[i].transform.Find("des").gameObject.GetComponent<TextMeshProUGUI>().text = "选择一张卡牌加入牌组";
                            }

                            break;
                        }
                    }

                    // Prefixes the name with the number of roads left. For example, roadNum 3
                    // gives a prefix of 2.
                    chooseNode[i].transform.Find("name").gameObject.GetComponent<TextMeshProUGUI>().text = "(剩" + roadNumNow + "行)" + chooseNode[i].transform.Find("name").gameObject.GetComponent<TextMeshProUGUI>().text;
                    // Each new node moves to the front of the sibling list, so later nodes are
                    // drawn behind earlier ones.
                    chooseNode[i].transform.SetAsFirstSibling();
                }

                // The buildings not taken go at the fade; the one taken stays until the player
                // moves on.
                void enterBuilding() {
                    for (int i = 0; i < buildNum; i++) {
                        // Compares against the field ind set on click, not the loop-local ind.
                        if (i != this.ind) {
                            Destroy(chooseNode[i]);
                        }
                    }
                    otherTitle.gameObject.SetActive(false);
                    otherButton.gameObject.SetActive(false);
                    buildFNode.GetComponent<CanvasGroup>().DOFade(1, 2);
                    buildBNode.GetComponent<CanvasGroup>().DOFade(0.5f, 2);
                    playerNode.GetComponent<RectTransform>().anchoredPosition = new Vector2(-400, -40);
                    playerNow.changeWalkState(true);
                    // actEvent runs the chosen building's event, reading randEndBuild and ind.
                    StartCoroutine(actEvent());
                }

                // Used for skip and to move on. Nodes may already be gone, so the destroys are
                // wrapped in a try block.
                void skipBuilding() {
                    tools.playAudio("click", false, 1);
                    try {
                        for (int i = 0; i < buildNum; i++) {
                            Destroy(chooseNode[i]);
                        }
                    }
                    catch {
                    }

                    otherTitle.gameObject.SetActive(false);
                    otherButton.gameObject.SetActive(false);
                    buildFNode.GetComponent<CanvasGroup>().DOFade(1, 2);
                    buildBNode.GetComponent<CanvasGroup>().DOFade(0.5f, 2);
                    // Skipping does not enter any building and goes straight to setFight(false).
                    setFight(false);
                }

                void addFunction() {
                    void enableChoose() {
                        for (int i = 0; i < buildNum; i++) {
                            otherTitle.gameObject.SetActive(true);
                            // Road 5 offers no skip button.
                            if (roadNum != 5) {
                                otherButton.gameObject.SetActive(true);
                            }

                            chooseNode[i].GetComponent<Button>().interactable = true;
                        }

                        if (guideStep == 1) {
                            tools.goGuide(17);
                        }
                    }

                    // On road 5 a card choice must finish before the buildings become clickable.
                    if (roadNum == 5) {
                        chooseACard(3, 1, delegate { enableChoose(); }, 0);
                    }
                    else {
                        enableChoose();
                    }
                }

                for (int i = 0; i < buildNum; i++) {
                    int ind = i;
                    chooseNode[i].GetComponent<Button>().onClick.AddListener(delegate {
                        tools.playAudio("click", false, 1);
                        int cost = 0;
                        // Ids with no case, such as the houseNow ones, cost 0 coins.
                        switch (randEndBuild[ind]) {
                            case 1: {
                                cost = gymCost;
                                break;
                            }
                            case 2: {
                                cost = 100;
                                break;
                            }
                            case 3: {
                                cost = netbarCost;
                                break;
                            }
                            case 5: {
                                cost = schoolCost;
                                break;
                            }
                        }

                        bool haveUp = false;
                        // haveUp becomes true if any owned item is not yet upgraded; the gym needs
                        // one.
                        for (int j = 0; j < goodPackNow.Count; j++) {
                            if (goodPackNow[j].haveUp == false) {
                                haveUp = true;
                                break;
                            }
                        }

                        if (randEndBuild[ind] == 1 && haveUp == false) {
                            showSmallTips("没有可以升级的物品了");
                        }
                        else if (randEndBuild[ind] == 3 && badPackNow.Count == 0) {
                            showSmallTips("没有烦恼可以移除了");
                        }
                        else {
                            // The choice goes ahead only if changeCoin(0, cost) succeeds.
                            if (changeCoin(0, cost)) {
                                this.ind = ind;
                                // With two choices, the other node is removed at once. With more,
                                // enterBuilding removes the rest after the fade.
                                if (buildNum == 2) {
                                    if (ind == 0) {
                                        Destroy(chooseNode[1]);
                                    }
                                    else {
                                        Destroy(chooseNode[0]);
                                    }
                                }

                                chooseNode[ind].transform.DOLocalMove(new Vector2(200, 150), 1);
                                chooseNode[ind].transform.DOScale(2, 1);
                                chooseNode[ind].transform.Find("name").gameObject.SetActive(false);
                                chooseNode[ind].transform.Find("des").gameObject.SetActive(false);

                                playerNode.transform.DOLocalMoveX(100, 1);
                                playerNow.changeWalkState(true);

                                // Locking the button and hiding skip stops a second choice or a
                                // skip during the two-second walk.
                                chooseNode[ind].GetComponent<Button>().interactable = false;
                                otherButton.gameObject.SetActive(false);

                                IEnumerator wait() {
                                    yield return new WaitForSeconds(2);
                                    tools.loadBlack(enterBuilding);
                                }

                                StartCoroutine(wait());
                            }
                        }
                    });
                }

                // On road 5, addFunction runs only after chooseACard calls back.
                if (roadNum == 5) {
                    chooseACard(3, 1, addFunction, 0);
                }
                else {
                    addFunction();
                }

                // Listeners are cleared first so skip does not pile up skipBuilding calls across
                // stages.
                otherButton.GetComponent<Button>().onClick.RemoveAllListeners();
                otherButton.GetComponent<Button>().onClick.AddListener(delegate { tools.loadBlack(skipBuilding); });
                otherButton.GetComponent<RectTransform>().sizeDelta = new Vector2(500, 100);
                // The title sits 250 above the mirror of the button's y. For example, a button at
                // y -300 puts the title at 550.
                otherTitle.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -otherButton.GetComponent<RectTransform>().anchoredPosition.y + 250);
            });
        }

        StartCoroutine(showChoice());
    }
}
