/*
 * Manages the run's card bag and skills and the windows that change them: the end-of-run panel,
 * the shop, deck and skill viewers, the handbook, card and skill picks, upgrades and removals,
 * plus skill effects and the energy bar. The goods list goodPackNow, the worries list badPackNow
 * and skillPack are shared by the methods here. Adds and removes change these lists at once, while
 * a coroutine animates a card or skill node toward bagIcon or skillIcon and, for cards, refreshes
 * the bag count when it lands. Most windows are prefabs built under this transform and wired with
 * button listeners that close them and run a caller's callback. Most of them call
 * changeTextColor(true) as they open, and the close paths wired here call it with false, so the
 * header text stays white while any of them is up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System.Linq;
using System;
using System.Security.Cryptography;


public partial class mainGame : MonoBehaviour
{
    // Where new cards and skills fly to, and the bag's card count.
    public GameObject bagIcon, bagNum, skillIcon;
    /// <summary>
    /// Recomputed on every read from both lists. It is written to bagNum only after an animation
    /// lands, and the list change runs right after the coroutine starts, so the label already
    /// counts the added or removed card.
    /// </summary>
    int bagNowNum => goodPackNow.Count + badPackNow.Count;

    //进入下一关流程
    public void endShow(bool win)
    {
        // Shows the end panel and fills it with the run's goods, skills and buff rewards, then
        // saves the buff totals, clears the save flag and starts the fade.
        endNode.SetActive(true);
        // The reward count starts at the street number and a win adds one; the loop below grants
        // meatGetNum - 1 rewards. For example, streetNum 2 gives 1 reward on a loss and 2 on a
        // win, and streetNum 1 on a loss gives none.
        int meatGetNum = streetNum;

        if (win)
        {
            endNodetitle.GetComponent<Text>().text = "胜利……了吗？";
            meatGetNum += 1;
        }
        else
        {
            endNodetitle.GetComponent<Text>().text = "失败……";
        }
        endNodeMission.GetComponent<Text>().text = "第" + streetNum + "街区 " + "第" + roadNum + "条路";
        // Goods are laid out left to right from x = -540 in steps of 120 at 0.6 scale; worries are
        // not shown on this panel.
        for (int i = 0; i < goodPackNow.Count; ++i)
        {
            GameObject sub2 = tools.setAObject(tools.loadPrefab("card"), endNodeGoods.transform, new Vector2(-540 + 120 * i, 0));
            sub2.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
            sub2.GetComponent<card>().initCard(goodPackNow[i], this, -1);
        }
        for(int i=0;i<skillPack.Count;i++)
        {
            // Skill icons are centred on zero, 80 apart: with 3 skills x is -80, 0 and 80, and a
            // single skill sits at 0.
            GameObject sub2 = tools.setAObject(tools.loadPrefab("icon"), endNodeSkills.transform, new Vector2(-40 * (skillPack.Count - 1) + 80 * i, 0));
            sub2.transform.Find("image").GetComponent<Image>().sprite = tools.skillImage.GetSprite(skillPack[i].skillImage);
        }

        //肉获得
        List<int> buffList = new List<int> { 0, 1, 2 };
        // Reward i reads position i of this shuffled list of the three buff ids, so each reward is
        // a different random buff.
        buffList = tools.RandomSortList(buffList);
        for (int i = 0; i < meatGetNum - 1; ++i)
        {
            GameObject sub2 = tools.setAObject(tools.loadPrefab("icon"), endNodeMeat.transform, new Vector2(-20 + 80 * i, 0));
            switch (buffList[i])
            {
                case 0:
                    sub2.transform.Find("image").GetComponent<Image>().sprite = tools.uiImage.GetSprite("surrounded-shield");
                    break;
                case 1:
                    sub2.transform.Find("image").GetComponent<Image>().sprite = tools.uiImage.GetSprite("thunder-struck");
                    break;
                case 2:
                    sub2.transform.Find("image").GetComponent<Image>().sprite = tools.uiImage.GetSprite("coins-pile");
                    break;
            }
            sub2.transform.Find("num").gameObject.SetActive(true);
            // The icon and the stored total use the same amount, stepNumNow + 1; with stepNumNow 4
            // the chosen buff's total in buffNum rises by 5.
            sub2.transform.Find("num/num").GetComponent<Text>().text = (stepNumNow + 1).ToString();
            buffNum[buffList[i]] = buffNum[buffList[i]] + stepNumNow + 1;
        }
        // The buff totals are written with ES3 under the shared settings before the save flag is
        // cleared.
        ES3.Save("buffNum", buffNum, settings);

        // The flag is cleared both in memory and in storage.
        haveSaveData = false;
        ES3.Save("haveSaveData", false, settings);

        StartCoroutine(fadeInEndNode(win));
    }

    //打开商店
    public void openShop(closeShop callback)
    {
        // Raises the white-text count for the shop window; shop.close, wired at the end, is the
        // only close path set up here.
        changeTextColor(true);
        GameObject shopNode = tools.setAObject(tools.loadPrefab("shop"), transform, new Vector2(0, 0));
        GameObject[] cardNode = new GameObject[6];
        GameObject jiantou = tools.setAObject(tools.loadPrefab("twoSide"), shopNode.transform, new Vector2(-75, 0));
        jiantou.SetActive(false);
        // One hidden arrow node and the cardNode array are shared through a single shopState,
        // which every item's handler and the close button reference.
        shopState shop = new shopState { game = this, cardNode = cardNode, jiantou = jiantou, shopNode = shopNode, callback = callback };
        for (int i = 0; i < 6; ++i)
        {
            // A copy of the loop index is captured so each click handler keeps its own slot.
            int ii = i;
            // Six items in a 3-by-2 grid: columns at x -200, 0 and 200, rows at y 130 and -140.
            // Each price tag sits 10 to the left and 130 below its card (y 0 and -270).
            cardNode[ii] = tools.setAObject(tools.loadPrefab("card"), shopNode.transform.Find("items"), new Vector2(-200 + 200 * (ii % 3), 130 - 270 * (ii / 3)));
            cardNode[ii].transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            card c = randomCards(1, new int[] { 40, 10 })[0];
            GameObject priceNode = tools.setAObject(tools.loadPrefab("price"), shopNode.transform.Find("items"), new Vector2(-210 + 200 * (ii % 3), -270 * (ii / 3)));
            priceNode.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            cardNode[ii].GetComponent<card>().initCard(c, this, 0);
            // Quality scales the price by 1, 1.5 or 2 for qualities 0, 1 and 2; any other quality
            // keeps 1.
            float upRatio = 1;
            switch (c.quality)
            {
                case 0:
                    upRatio = 1f;
                    break;
                case 1:
                    upRatio = 1.5f;
                    break;
                case 2:
                    upRatio = 2f;
                    break;

            }
            // Price is the base plus a roll from -10 to 10 (the int Range upper bound is
            // exclusive), times the ratio, truncated. With cardPriceBase 50, a roll of 5 and
            // quality 1: 55 * 1.5 = 82.5, shown as 82.
            int cardPriceNum = (int)((cardPriceBase + UnityEngine.Random.Range(-10, 11)) * upRatio);
            priceNode.transform.Find("num").GetComponent<Text>().text = cardPriceNum.ToString();
            Transform exchangeTrans = shopNode.transform.Find("exchange");
            // Each shopGoods gets its slot index, the card, its price and price node, the card's
            // world position and an exchange array sized to the goods count at the moment the shop
            // opens.
            shopGoods goods = new shopGoods { shop = shop, exchangeTrans = exchangeTrans, ind = ii, exchangeNode = new GameObject[goodPackNow.Count], cardPriceNum = cardPriceNum, priceNode = priceNode, c = c, nodeV = cardNode[ii].transform.position };
            cardNode[ii].GetComponent<Button>().onClick.AddListener(goods.select);
        }
        // The close button hands control to shop.close, which holds the caller's callback.
        shopNode.transform.Find("close").GetComponent<Button>().onClick.AddListener(shop.close);
    }

    // The skills of the pool that a roll can still give: not owned, and unlocked at the highest
    // step.
    int skillLeftNum()
    {
        // Distinct makes an id listed twice in the pool count once. An id whose unlock is 3 counts
        // only once stepNumHigh is at least 6.
        return tools.constConfig[0].randSkillPool.Distinct().Count(id => !skillPack.Exists(s => s.id == id) && stepNumHigh >= tools.skillConfig[id].unlock * 2);
    }

    //随机生成一个技能
    public skill randomASkill()
    {
        // If no skill of the pool is left to give, the first configured skill is copied and
        // returned instead of rolling.
        if (skillLeftNum() == 0)
        {
            return (skill)tools.CopyObject(tools.skillConfig[0]);
        }
        int sId;
        // Returns true when the rolled id is already owned or still locked, which sends the loop
        // below into another roll. It reads sId from the enclosing method, and the loop assigns
        // sId before each call.
        bool same(int a)
        {
            bool f = false;
            for (int i = 0; i < skillPack.Count; ++i)
            {
                if (skillPack[i].id == a)
                {
                    f = true;
                    break;
                }
            }
            if (stepNumHigh < tools.skillConfig[sId].unlock * 2)
            {
                f = true;
            }
            return f;
        }
        // Rolls uniformly over the pool entries, so an id listed twice is drawn more often, until
        // an eligible id comes up. The guard above makes sure at least one such id exists.
        do
        {
            sId = tools.constConfig[0].randSkillPool[UnityEngine.Random.Range(0, tools.constConfig[0].randSkillPool.Length)];
        } while (same(sId));
        return (skill)tools.CopyObject(tools.skillConfig[sId]);
    }

    //展示牌堆
    public void showPackAll()
    {
        tools.playAudio("click", false, 1);
        // haveWindow blocks a second viewer while one is open. Pausing uses a +1/-1 pair, and the
        // close callback undoes both the pause and the flag.
        if (!haveWindow)
        {
            pauseGame(1);
            // Only view mode gets a close button in showAllCard, and that button runs this lambda.
            showAllCard(0, 0, () =>
            {
                pauseGame(-1);
                haveWindow = false;
            });
            // The flag is set after the window is built; the callback that clears it runs only on
            // a later click.
            haveWindow = true;
        }
    }

    //展示技能
    public void showSkill()
    {
        tools.playAudio("click", false, 1);
        if (!haveWindow)
        {
            // Same guard and pause pairing as showPackAll, but the close handler here is wired
            // inline.
            pauseGame(1);
            changeTextColor(true);
            haveWindow = true;
            GameObject showNode = tools.setAObject(tools.loadPrefab("showCard"), transform, new Vector2(0, 0));
            showNode.transform.Find("title").GetComponent<Text>().text = "技能一览";
            // Two skills per row, each 120 high, plus 20: rows = (n - 1) / 2 + 1, so 5 skills give
            // 3 rows and height 380. With no skills, (0 - 1) / 2 truncates to 0 and the height is
            // 140.
            showNode.transform.Find("scroll/view/content").GetComponent<RectTransform>().sizeDelta = new Vector2(0, 20 + 120 * ((skillPack.Count - 1) / 2 + 1));
            for (int i = 0; i < skillPack.Count; ++i)
            {
                // Columns at x -210 and 210. The first row's y is -20 + 120 * ((n - 1) / 2) / 2,
                // which centres the rows on the content: for 5 skills that is -20 + 240 / 2 = 100,
                // then -20 and -140.
                tools.setAObject(tools.loadPrefab("skill"), showNode.transform.Find("scroll/view/content"), new Vector2(-210 + 420 * (i % 2), -20 + 120 * ((skillPack.Count - 1) / 2) / 2 - 120 * (i / 2))).GetComponent<skill>().initSkill(skillPack[i], this);
            }
            showNode.transform.Find("close").gameObject.SetActive(true);
            // Closing undoes everything the opening did: the pause, the haveWindow flag and the
            // white-text count.
            showNode.transform.Find("close").GetComponent<Button>().onClick.AddListener(() =>
            {
                tools.playAudio("click", false, 1);
                pauseGame(-1);
                Destroy(showNode);
                haveWindow = false;
                changeTextColor(false);
            });
        }
    }

    //展示牌堆
    /// <summary>
    /// showType chooses the list: 0 = goods then worries, 1 = goods, 2 = worries. handleType
    /// chooses the action: 0 = view, 1 = remove one, 2 = upgrade one.
    /// </summary>
    public void showAllCard(int showType, int handleType, showNext callback)
    {
        changeTextColor(true);
        GameObject showNode = tools.setAObject(tools.loadPrefab("showCard"), transform, new Vector2(0, 0));
        // Mode 0 builds a new combined list with the goods first, so an index past the last good
        // points into the worries.
        List<card> showList = new List<card>();
        // Upgrade mode has a title only for goods; in modes 0 and 2 the prefab's own title is left
        // as is.
        switch (showType)
        {
            case 0:
                showList.AddRange(goodPackNow);
                showList.AddRange(badPackNow);
                switch (handleType)
                {
                    case 0:
                        showNode.transform.Find("title").GetComponent<Text>().text = "物品与烦恼";
                        break;
                    case 1:
                        showNode.transform.Find("title").GetComponent<Text>().text = "移除一个吧";
                        break;
                }
                break;
            case 1:
                // showList refers to the live goods list itself, not a new one; the same holds for
                // the worries in mode 2.
                showList = goodPackNow;
                switch (handleType)
                {
                    case 0:
                        showNode.transform.Find("title").GetComponent<Text>().text = "物品一览";
                        break;
                    case 1:
                        showNode.transform.Find("title").GetComponent<Text>().text = "选择一个物品移除";
                        break;
                    case 2:
                        showNode.transform.Find("title").GetComponent<Text>().text = "选择一个物品升级";
                        break;
                }
                break;
            case 2:
                showList = badPackNow;
                switch (handleType)
                {
                    case 0:
                        showNode.transform.Find("title").GetComponent<Text>().text = "烦恼一览";
                        break;
                    case 1:
                        showNode.transform.Find("title").GetComponent<Text>().text = "选择一个烦恼移除";
                        break;
                }
                break;
        }
        int j = 0;
        int cnt = 0;
        // In upgrade mode only cards not yet upgraded are counted and shown; other modes count
        // every card. The count sizes the grid.
        if (handleType == 2)
        {
            for (int i = 0; i < showList.Count; ++i)
            {
                if (showList[i].haveUp == false)
                {
                    cnt += 1;
                }
            }
        }
        else
        {
            cnt = showList.Count;
        }
        // Only view mode gets a close button. In remove and upgrade modes the window closes only
        // after a card is removed or an upgrade is confirmed.
        if (handleType == 0)
        {
            showNode.transform.Find("close").gameObject.SetActive(true);
            showNode.transform.Find("close").GetComponent<Button>().onClick.AddListener(() =>
            {
                tools.playAudio("click", false, 1);
                Destroy(showNode);
                changeTextColor(false);
                callback();
            });
        }
        // Five cards per row, 200 high, plus 20: 7 cards give (7 - 1) / 5 + 1 = 2 rows and height
        // 420.
        showNode.transform.Find("scroll/view/content").GetComponent<RectTransform>().sizeDelta = new Vector2(0, 20 + 200 * ((cnt - 1) / 5 + 1));
        for (int i = 0; i < showList.Count; ++i)
        {
            // && binds tighter than ||, so this reads: in upgrade mode only non-upgraded cards, in
            // every other mode every card.
            if (handleType == 2 && showList[i].haveUp == false || handleType != 2)
            {
                // j is the grid slot and counts only shown cards. Columns sit at x -330, -165, 0,
                // 165 and 330, and the first row's y is -5 + 200 * ((cnt - 1) / 5) / 2, centring
                // the rows as in showSkill.
                GameObject sub = tools.setAObject(tools.loadPrefab("card"), showNode.transform.Find("scroll/view/content"), new Vector2(-330 + 165 * (j % 5), -5 + 200 * ((cnt - 1) / 5) / 2 - 200 * (j / 5)));
                sub.transform.localScale = new Vector2(0.8f, 0.8f);
                sub.GetComponent<card>().initCard(showList[i], this);
                j++;
                // ind keeps the list index i, not the grid slot j, so after skipped upgraded cards
                // a click still maps to the right card in the list.
                int ind = i;
                sub.GetComponent<Button>().onClick.AddListener(() =>
                {
                    switch (handleType)
                    {
                        case 1:
                            switch (showType)
                            {
                                case 0:
                                    // In the combined list the goods come first: with 4 goods and
                                    // 2 worries, index 5 removes badPackNow[1] and index 2 removes
                                    // goodPackNow[2].
                                    if (badPackNow.Count > 0)
                                    {
                                        if (ind > goodPackNow.Count - 1)
                                        {
                                            removeACard(badPackNow, ind - goodPackNow.Count);
                                        }
                                        else
                                        {
                                            removeACard(goodPackNow, ind);
                                        }
                                    }
                                    else
                                    {
                                        removeACard(goodPackNow, ind);
                                    }
                                    break;
                                case 1:
                                    removeACard(goodPackNow, ind);
                                    break;
                                case 2:
                                    removeACard(badPackNow, ind);
                                    break;
                            }
                            // The caller's callback runs before the window is destroyed and the
                            // white-text count dropped.
                            callback();
                            Destroy(showNode);
                            changeTextColor(false);
                            break;
                        case 2:
                            // Upgrade reads goodPackNow[ind], so the index must belong to the
                            // goods list. The preview shows the current card at x -300 and an
                            // upgraded version at 300, both at 1.5 scale.
                            GameObject upNode = tools.setAObject(tools.loadPrefab("upgrade"), this.transform, new Vector2(0, 0));
                            GameObject oriCardNode = tools.setAObject(tools.loadPrefab("card"), upNode.transform, new Vector2(-300, 0));
                            oriCardNode.GetComponent<card>().initCard(goodPackNow[ind], this);
                            oriCardNode.transform.localScale = new Vector2(1.5f, 1.5f);
                            GameObject newCardNode = tools.setAObject(tools.loadPrefab("card"), upNode.transform, new Vector2(300, 0));
                            newCardNode.transform.localScale = new Vector2(1.5f, 1.5f);
                            // The preview is built from copy() passed through tools.CopyObject,
                            // and haveUp is set only on that preview; the listed card changes only
                            // when yes is pressed.
                            card newC = (card)tools.CopyObject(goodPackNow[ind].copy());
                            newC.haveUp = true;
                            newCardNode.GetComponent<card>().initCard(newC, this);
                            upNode.transform.Find("yes").GetComponent<Button>().onClick.AddListener(() =>
                            {
                                tools.playAudio("upgrade", false, 1);
                                // upCard flags the listed card and starts its own flash animation;
                                // both windows are destroyed right after.
                                upCard(goodPackNow[ind]);
                                Destroy(upNode);
                                Destroy(showNode);
                                changeTextColor(false);
                                callback();
                            });
                            upNode.transform.Find("no").GetComponent<Button>().onClick.AddListener(() =>
                            {
                                tools.playAudio("click", false, 1);
                                // No removes only the preview, leaving the list open for another
                                // pick.
                                Destroy(upNode);
                            });
                            break;
                    }
                });

            }
        }
    }

    //打开Card展示
    public void openCardShowAll()
    {
        tools.playAudio("click", false, 1);
        // Unlike the deck and skill viewers, opening the handbook here neither checks haveWindow
        // nor pauses the game, and all its buttons go to the shared bookState.
        GameObject showNode = tools.setAObject(tools.loadPrefab("showAll"), transform, new Vector2(0, 0));
        // The handbook groups entries by unlock level, up to 28, and opens on the goods tab.
        bookState book = new bookState { game = this, showType = 0, showNode = showNode, maxUnlock = 28 };
        book.showGoods();
        showNode.transform.Find("tag1").GetComponent<Button>().onClick.AddListener(book.selectGoodsTag);
        showNode.transform.Find("tag2").GetComponent<Button>().onClick.AddListener(book.selectSkillsTag);
        showNode.transform.Find("close").GetComponent<Button>().onClick.AddListener(book.close);
    }

    //升级一个card
    public void upCard(card c)
    {
        // The flag is set at once; the rest builds a non-clickable display of the card and
        // animates it.
        c.haveUp = true;
        GameObject subNode = tools.setAObject(tools.loadPrefab("card"), transform, new Vector2(0, 0));
        // The display appears at a random point within 400 of the screen centre horizontally and
        // 200 vertically, starting at zero scale.
        subNode.transform.position = new Vector2(UnityEngine.Random.Range(-400 + Screen.width / 2, 400 + Screen.width / 2), UnityEngine.Random.Range(-200 + Screen.height / 2, 200 + Screen.height / 2));
        subNode.GetComponent<card>().initCard(c, this);
        subNode.GetComponent<Button>().interactable = false;
        subNode.transform.localScale = new Vector3(0, 0, 0);
        // Four timed phases: a 0.3 s pop to 0.8 scale, a 0.5 s hold, a 0.5 s flash that swells the
        // scale by Ease.Flash under the flash material, and a 0.75 s flight into bagIcon while
        // shrinking to zero. The bag icon's image then pulses at 1.1 for 0.2 s, and the count
        // label is refreshed as the card is destroyed.
        IEnumerator show()
        {
            Material mat = Resources.Load<Material>("flash");
            // A fresh instance of the flash material is made for the flash step, then the shared
            // one is put back and the instance destroyed.
            Material newMat = Instantiate(mat);
            var time1 = Time.time;
            while (Time.time - time1 < 0.3f)
            {
                subNode.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f) * Ease.OverEnd((Time.time - time1) / 0.3f);
                yield return new WaitForEndOfFrame();
            }
            var time2 = Time.time;
            while (Time.time - time2 < 0.5f)
            {
                yield return new WaitForEndOfFrame();
            }
            subNode.GetComponent<Image>().material = newMat;

            var time3 = Time.time;
            while (Time.time - time3 < 0.5f)
            {
                subNode.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f) * (1f + Ease.Flash((Time.time - time3) / 0.5f));
                yield return new WaitForEndOfFrame();
            }
            subNode.GetComponent<Image>().material = mat;
            Destroy(newMat);
            var time4 = Time.time;
            while (Time.time - time4 < 0.75f)
            {
                // Lerp starts from the current position each frame with a growing factor, so the
                // card closes in on the icon faster than a straight linear move.
                subNode.transform.position = Vector2.Lerp(subNode.transform.position, bagIcon.transform.position, (Time.time - time4) / 0.75f);
                subNode.transform.localScale = Vector2.Lerp(new Vector3(0.8f, 0.8f, 0.8f), new Vector3(0f, 0f, 0f), (Time.time - time4) / 0.75f);
                yield return new WaitForEndOfFrame();
            }
            bagIcon.transform.Find("Image").localScale = new Vector3(1.1f, 1.1f, 1.1f);
            Destroy(subNode);
            bagNum.GetComponent<Text>().text = bagNowNum.ToString();
            yield return new WaitForSeconds(0.2f);
            bagIcon.transform.Find("Image").localScale = new Vector3(1f, 1f, 1f);
        }
        StartCoroutine(show());

    }

    //增加一个card
    public void addCard(int type, card c, Vector2 pos, bool wait = false)
    {
        tools.playAudio("card", false, 1);
        GameObject subNode = tools.setAObject(tools.loadPrefab("card"), transform, new Vector2(0, 0));
        subNode.transform.position = pos;
        // With skillGetGoodsUp every added card is flagged upgraded, worries included, since the
        // type is not checked here.
        if (skillGetGoodsUp)
        {
            c.haveUp = true;
        }
        subNode.GetComponent<card>().initCard(c, this);
        subNode.GetComponent<Button>().interactable = false;
        subNode.transform.localScale = new Vector3(0, 0, 0);
        // Without wait the card pops in over 0.3 s, holds 0.75 s and flies into bagIcon over 0.75
        // s. With wait it only pops in over 0.75 s where it is and is destroyed there.
        IEnumerator show()
        {
            var time1 = Time.time;
            if (!wait)
            {
                while (Time.time - time1 < 0.3f)
                {
                    subNode.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f) * Ease.OverEnd((Time.time - time1) / 0.3f);
                    yield return new WaitForEndOfFrame();
                }
                var time2 = Time.time;
                while (Time.time - time2 < 0.75f)
                {
                    yield return new WaitForEndOfFrame();
                }
                var time3 = Time.time;
                while (Time.time - time3 < 0.75f)
                {
                    subNode.transform.position = Vector2.Lerp(subNode.transform.position, bagIcon.transform.position, (Time.time - time3) / 0.75f);
                    subNode.transform.localScale = Vector2.Lerp(new Vector3(0.8f, 0.8f, 0.8f), new Vector3(0f, 0f, 0f), (Time.time - time3) / 0.75f);
                    yield return new WaitForEndOfFrame();
                }
            }
            else
            {
                while (Time.time - time1 < 0.75f)
                {
                    subNode.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f) * Ease.OverEnd((Time.time - time1) / 0.75f);
                    yield return new WaitForEndOfFrame();
                }
            }
            bagIcon.transform.Find("Image").localScale = new Vector3(1.1f, 1.1f, 1.1f);
            Destroy(subNode);
            bagNum.GetComponent<Text>().text = bagNowNum.ToString();
            yield return new WaitForSeconds(0.2f);
            bagIcon.transform.Find("Image").localScale = new Vector3(1f, 1f, 1f);
        }
        // The coroutine runs until its first yield and then returns, so the card joins its list
        // right away, before the animation ends.
        StartCoroutine(show());
        // Type 0 goes to the goods; any other value goes to the worries.
        if (type == 0)
        {
            goodPackNow.Add(c);
        }
        else
        {
            badPackNow.Add(c);
        }
    }

    //增加技能
    public void addSkill(skill s, Vector2 pos, bool wait = false)
    {
        tools.playAudio("card", false, 1);
        // The skill joins skillPack before any animation, and its effect is applied at the end of
        // this method without waiting for the animation.
        skillPack.Add(s);
        GameObject subNode = tools.setAObject(tools.loadPrefab("skill"), transform, new Vector2(0, 0));
        subNode.transform.position = pos;
        subNode.transform.localScale = new Vector2(0, 0);
        subNode.GetComponent<skill>().initSkill(s, this);
        subNode.GetComponent<Button>().interactable = false;
        // Same timing as addCard but at scale 2. The flight into skillIcon takes 0.5 s, and there
        // is no count label to refresh.
        IEnumerator show()
        {
            var time1 = Time.time;
            if (!wait)
            {
                while (Time.time - time1 < 0.3f)
                {
                    subNode.transform.localScale = new Vector3(2f, 2f, 2f) * Ease.OverEnd((Time.time - time1) / 0.3f);
                    yield return new WaitForEndOfFrame();
                }
                var time2 = Time.time;
                while (Time.time - time2 < 0.75f)
                {
                    yield return new WaitForEndOfFrame();
                }
                var time3 = Time.time;
                while (Time.time - time3 < 0.5f)
                {
                    subNode.transform.position = Vector2.Lerp(subNode.transform.position, skillIcon.transform.position, (Time.time - time3) / 0.5f);
                    subNode.transform.localScale = Vector2.Lerp(new Vector3(2f, 2f, 2f), new Vector3(0f, 0f, 0f), (Time.time - time3) / 0.5f);
                    yield return new WaitForEndOfFrame();
                }
            }
            else
            {
                while (Time.time - time1 < 0.75f)
                {
                    subNode.transform.localScale = new Vector3(2f, 2f, 2f) * Ease.OverEnd((Time.time - time1) / 0.75f);
                    yield return new WaitForEndOfFrame();
                }
            }
            skillIcon.transform.Find("Image").localScale = new Vector3(1.1f, 1.1f, 1.1f);
            Destroy(subNode);
            yield return new WaitForSeconds(0.2f);
            skillIcon.transform.Find("Image").localScale = new Vector3(1f, 1f, 1f);
        }
        StartCoroutine(show());
        addSkillEffect(s);
    }

    //增加技能效果
    public void addSkillEffect(skill s)
    {
        // effect[0] picks what the skill changes and effect[1] is the amount. Most kinds add to a
        // running total, so repeated skills stack. Kinds 4, 6, 8, 9, 26 and 49 overwrite the value
        // with the newest amount, and kinds 20, 21, 31, 34, 42 and 52 set a flag. Unknown kinds do
        // nothing.
        switch (s.effect[0])
        {
            case 0:
                skillDamageUp += s.effect[1];
                break;
            case 1:
                skillArmorUp += s.effect[1];
                break;
            case 2:
                skillStartIgnore += s.effect[1];
                break;
            case 3:
                // Both prices drop by the given percent of their current value, truncated, so
                // repeats compound: 100 with 20 becomes 80, then 64.
                cardPriceBase -= (int)((float)cardPriceBase * s.effect[1] / 100f);
                skillPriceBase -= (int)((float)skillPriceBase * s.effect[1] / 100f);
                break;
            case 4:
                waterBarRecoverRatio = s.effect[1];
                break;
            case 5:
                // The amount is ignored; the cost is set to zero.
                gymCost = 0;
                break;
            case 6:
                netbarCost = s.effect[1];
                break;
            case 7:
                skillBossRecover += s.effect[1];
                break;
            case 8:
                skillDoubleDamageTime = s.effect[1];
                break;
            case 9:
                skillDoubleArmorTime = s.effect[1];
                break;
            case 10:
                skillStartEnergy += s.effect[1];
                break;
            case 11:
                skillEnergySpeed += s.effect[1];
                break;
            case 12:
                skillStateTimeUp += s.effect[1];
                break;
            case 13:
                skillWorryCostMin += s.effect[1];
                break;
            case 14:
                skillBallDamageUp += s.effect[1];
                break;
            case 15:
                skillVegetableArmorUp += s.effect[1];
                break;
            case 16:
                skillFruitTimeUp += s.effect[1];
                break;
            case 17:
                skillStartRecover += s.effect[1];
                break;
            case 18:
                skillEndRecover += s.effect[1];
                break;
            case 19:
                // The reward grows by the given percent of its current value, truncated: 50 with
                // 10 becomes 55.
                missionRewardCoin += (int)(missionRewardCoin * s.effect[1] / 100f);
                break;
            case 20:
                skillDieIgnore = true;
                break;
            case 21:
                skillCatchBack = true;
                break;
            case 22:
                skillRunSpeed += s.effect[1];
                break;
            case 23:
                skillStartArmor += s.effect[1];
                break;
            case 24:
                skillTimeArmor1Time += s.effect[1];
                break;
            case 25:
                skillAddEnergyTime += s.effect[1];
                break;
            case 26:
                skillStartGiveACard = s.effect[1];
                break;
            case 27:
                skillTimeDamage1Time += s.effect[1];
                break;
            case 28:
                skillTimeArmor5Time += s.effect[1];
                break;
            case 29:
                skillTimeDamage5Time += s.effect[1];
                break;
            case 30:
                skillTimeIgnoreTime += s.effect[1];
                break;
            case 31:
                skillGetGoodsUp = true;
                break;
            case 32:
                skillKillAddEnergy += s.effect[1];
                break;
            case 33:
                skillKillAddBlood += s.effect[1];
                break;
            case 34:
                skillWorryReturnEnergy = true;
                break;
            case 35:
                skillStartDamage += s.effect[1];
                break;
            case 36:
                skillHurtEnergyRatio += s.effect[1];
                break;
            case 37:
                skillEnd50PRecover += s.effect[1];
                break;
            case 38:
                skill50PDamageUp += s.effect[1];
                break;
            case 39:
                skill50PArmorUp += s.effect[1];
                break;
            case 40:
                skillStartHandCost += s.effect[1];
                break;
            case 41:
                skillStartRandHandCost += s.effect[1];
                break;
            case 42:
                skillDoubleLearnState = true;
                break;
            case 43:
                skillBossDamage += s.effect[1];
                break;
            case 44:
                skillHurtSpeedRatio += s.effect[1];
                break;
            case 45:
                skillSLJDamageUp += s.effect[1];
                break;
            case 46:
                skillStartNoise += s.effect[1];
                break;
            case 47:
                skillStartPauseTime += s.effect[1];
                break;
            case 48:
                // The amount is ignored; the choice count becomes 4.
                chooseCardNum = 4;
                break;
            case 49:
                schoolCost = s.effect[1];
                break;
            case 50:
                skillGarbageEnergy += s.effect[1];
                break;
            case 51:
                skillAnimalCost += s.effect[1];
                break;
            case 52:
                skillAceState = true;
                break;
            default:
                break;
        }
    }

    //切换图标颜色
    public void changeTextColor(bool white)
    {
        // colorWhiteNum counts open windows that want white text. Opening always turns the text
        // white, but closing turns it black only once the count drops to zero or below. With two
        // windows up, closing one leaves it white.
        if (white)
        {
            colorWhiteNum += 1;
            mainBloodNum.GetComponent<Text>().color = new Color(1, 1, 1, 1);
            mainCoinNum.GetComponent<Text>().color = new Color(1, 1, 1, 1);
        }
        else
        {
            colorWhiteNum -= 1;
            if (colorWhiteNum <= 0)
            {
                mainBloodNum.GetComponent<Text>().color = new Color(0, 0, 0, 1);
                mainCoinNum.GetComponent<Text>().color = new Color(0, 0, 0, 1);
            }
        }
    }


    //打开选择card
    public void chooseACard(int num, int type, chooseDone callback, int usePos, int[] randomRatio = null)
    {
        changeTextColor(true);
        GameObject chooseNode = tools.setAObject(tools.loadPrefab("chooseCard"), transform, new Vector2(0, 0));
        // num is the number of choices; each branch fills subNode with that many nodes.
        GameObject[] subNode = new GameObject[num];
        if (type == 0) //card
        {
            // In the card branch a choice can be taken only by swapping it for one card already in
            // the goods list.
            GameObject jiantou = tools.setAObject(tools.loadPrefab("twoSide"), chooseNode.transform, new Vector2(-75, 0));
            jiantou.SetActive(false);
            GameObject[] exchangeNode = new GameObject[goodPackNow.Count];
            // A local mPos is used here, separate from the shop's field. It starts at -1: no row is
            // open.
            int mPos = -1;
            // All choices are rolled at once, before any node is built.
            card[] choices = randomCards(num, randomRatio);
            for (int i = 0; i < num; ++i)
            {
                int ii = i;
                // Choices are centred 300 apart: with 3 they sit at x -300, 0 and 300.
                subNode[ii] = tools.setAObject(tools.loadPrefab("card"), chooseNode.transform, new Vector2(-150 * (num - 1) + ii * 300, 0));
                card c = choices[ii];
                if (skillGetGoodsUp)
                {
                    c.haveUp = true;
                }
                subNode[ii].GetComponent<card>().initCard(c, this);
                subNode[ii].transform.localScale = new Vector2(1.2f, 1.2f);
                // Choices stay unclickable until their 0.3 s pop-in finishes.
                subNode[ii].GetComponent<Button>().interactable = false;
                int ind = ii;

                IEnumerator show()
                {
                    var time1 = Time.time;
                    while (Time.time - time1 < 0.3f)
                    {
                        subNode[ii].transform.localScale = new Vector3(1f, 1f, 1f) * Ease.OverEnd((Time.time - time1) / 0.3f);
                        yield return new WaitForEndOfFrame();
                    }
                    subNode[ii].GetComponent<Button>().interactable = true;
                }
                StartCoroutine(show());
                subNode[ii].GetComponent<Button>().onClick.AddListener(() =>
                {
                    Transform exchangeTrans = chooseNode.transform.Find("exchange");
                    void closeExchange()
                    {
                        foreach (Transform child in exchangeTrans)
                        {
                            GameObject.Destroy(child.gameObject);
                        }
                    }
                    // nodeV is the clicked choice's world position, used to line the swap row up
                    // with it.
                    Vector3 nodeV = subNode[ind].transform.position;
                    // Any swap row already shown is cleared before the toggle.
                    foreach (Transform child in exchangeTrans)
                    {
                        GameObject.Destroy(child.gameObject);
                    }
                    // Clicking the choice whose row is open marks none open, and the coroutine
                    // started below then clears the row. Clicking another choice opens a row for
                    // that one.
                    if (ind == mPos)
                    {
                        mPos = -1;
                    }
                    else
                    {
                        mPos = ind;
                        for (int k = 0; k < goodPackNow.Count; ++k)
                        {
                            // One entry per current good, from x 220 in steps of 200; y offsets
                            // the choice's world y by half the screen height.
                            exchangeNode[k] = tools.setAObject(tools.loadPrefab("card"), exchangeTrans, new Vector2(220 + 200 * k, nodeV.y - Screen.height / 2));
                            int index = k;
                            exchangeNode[k].transform.localScale = new Vector2(0.9f, 0.9f);
                            exchangeNode[k].GetComponent<card>().initCard(goodPackNow[k], this, -1);
                            exchangeNode[k].GetComponent<Button>().onClick.AddListener(new UnityEngine.Events.UnityAction(() =>
                            {
                                tools.playAudio("card", false, 1);
                                // addCard appends the new card at the end before removeACard runs,
                                // so index still names the same old good it was built for.
                                addCard(0, c, subNode[ind].transform.position, false);
                                removeACard(goodPackNow, index);
                                changeTextColor(false);
                                GameObject.Destroy(chooseNode);
                                closeExchange();

                            }));
                        }
                        // The arrow is hidden, then shown with its DOTween animation restarted
                        // after 0.2 s.
                        jiantou.SetActive(false);
                        IEnumerator delayShow()
                        {
                            yield return new WaitForSeconds(0.2f);
                            jiantou.SetActive(true);
                            jiantou.GetComponent<DOTweenAnimation>().DORestart();
                        }
                        StartCoroutine(delayShow());
                        // The wait begins once the 0.5 s slide to the choice's y ends, and it
                        // polls each frame until mPos is negative.
                        exchangeTrans.DOMove(new Vector3(exchangeTrans.position.x, nodeV.y, exchangeTrans.position.z), 0.5f).onComplete = () =>
                        {
                            IEnumerator closeShow()
                            {
                                yield return new WaitUntil(() => mPos < 0);
                                closeExchange();
                            }
                            StartCoroutine(closeShow());
                        };
                    }
                });
            }
            // Back clears any swap row, closes the window and runs the callback without taking a
            // card.
            chooseNode.transform.Find("back").GetComponent<Button>().onClick.AddListener(() =>
            {
                jiantou.SetActive(false);
                Transform exchangeTrans = chooseNode.transform.Find("exchange");
                foreach (Transform child in exchangeTrans)
                {
                    GameObject.Destroy(child.gameObject);
                }
                changeTextColor(false);
                Destroy(chooseNode);
                callback();
            });

        }
        else //skill
        {
            bool dState = false;
            int dNum = 1;
            // Double-learn applies only when usePos is 0; then this window allows two picks.
            if (skillDoubleLearnState && usePos == 0)
            {
                dState = true;
                dNum = 2;
            }
            chooseNode.transform.Find("title").GetComponent<Text>().text = "选择" + dNum + "个技能学习";
            // Three skills are rolled whatever num is; num only decides how many of them are
            // shown.
            skill[] showSkill = new skill[3];
            // Three distinct skills are rolled only when at least 3 are left to give. Otherwise all
            // slots show the same single roll.
            if (skillLeftNum() >= 3)
            {
                // The re-roll loops can end because at least 3 eligible skills exist here, and
                // randomASkill then returns only skills not yet owned.
                showSkill[0] = randomASkill();
                do
                {
                    showSkill[1] = randomASkill();
                } while (showSkill[0].id == showSkill[1].id);
                do
                {
                    showSkill[2] = randomASkill();
                } while (showSkill[2].id == showSkill[0].id || showSkill[2].id == showSkill[1].id);
            }
            else
            {
                // All three slots then hold the same skill object.
                showSkill[0] = showSkill[1] = showSkill[2] = randomASkill();
            }
            // Layouts for one, two or three shown skills: centred; side by side at x ±250; or one
            // above at y 110 and two below at x ±250, y -80.
            switch (num)
            {
                case 1:
                    subNode[0] = tools.setAObject(tools.loadPrefab("skill"), chooseNode.transform, new Vector2(0, 10));
                    break;
                case 2:
                    subNode[0] = tools.setAObject(tools.loadPrefab("skill"), chooseNode.transform, new Vector2(-250, 10));
                    subNode[1] = tools.setAObject(tools.loadPrefab("skill"), chooseNode.transform, new Vector2(250, 10));
                    break;
                case 3:
                    subNode[0] = tools.setAObject(tools.loadPrefab("skill"), chooseNode.transform, new Vector2(0, 110));
                    subNode[1] = tools.setAObject(tools.loadPrefab("skill"), chooseNode.transform, new Vector2(-250, -80));
                    subNode[2] = tools.setAObject(tools.loadPrefab("skill"), chooseNode.transform, new Vector2(250, -80));
                    break;
            }
            for (int i = 0; i < num; ++i)
            {
                int ii = i;
                subNode[ii].transform.localScale = new Vector2(1.1f, 1.1f);
                subNode[ii].GetComponent<skill>().initSkill(showSkill[ii], this);
                subNode[ii].GetComponent<Button>().onClick.AddListener(() =>
                {
                    // The first pick under double-learn keeps the window open and retitles it for
                    // the second pick, which must be another skill.
                    addSkill(showSkill[ii], subNode[ii].transform.position, true);
                    if (dState)
                    {
                        dState = false;
                        // Only the clicked node is disabled. With dState now false, the next pick
                        // closes the window and runs the callback.
                        subNode[ii].GetComponent<Button>().interactable = false;
                        chooseNode.transform.Find("title").GetComponent<Text>().text = "选择1个技能学习";
                    }
                    else
                    {
                        tools.playAudio("click", false, 1);
                        changeTextColor(false);
                        Destroy(chooseNode);
                        callback();
                    }
                });
            }

        }

        // The skip button serves both branches: it closes without taking anything and runs the
        // callback.
        chooseNode.transform.Find("jump").GetComponent<Button>().onClick.AddListener(() =>
        {
            tools.playAudio("click", false, 1);
            changeTextColor(false);
            Destroy(chooseNode);
            callback();
        });
    }
    /// <summary>
    /// Shows the removed card at a random point near the screen centre, starts its flight into
    /// bagIcon and removes it from pack at once. initCard reads pack[ind] before the RemoveAt, so
    /// ind must be valid for pack when this is called.
    /// </summary>
    public void removeACard(List<card> pack, int ind)
    {
        tools.playAudio("delete", false, 1);
        GameObject subNode = tools.setAObject(tools.loadPrefab("card"), transform, new Vector2(0, 0));
        subNode.transform.position = new Vector2(UnityEngine.Random.Range(-400 + Screen.width / 2, 400 + Screen.width / 2), UnityEngine.Random.Range(-200 + Screen.height / 2, 200 + Screen.height / 2));
        subNode.transform.localScale = new Vector2(0, 0);
        subNode.GetComponent<card>().initCard(pack[ind], this, -1);
        subNode.GetComponent<Button>().interactable = false;
        IEnumerator show()
        {
            var time1 = Time.time;
            while (Time.time - time1 < 0.3f)
            {
                subNode.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f) * Ease.OverEnd((Time.time - time1) / 0.3f);
                yield return new WaitForEndOfFrame();
            }
            var time2 = Time.time;
            while (Time.time - time2 < 0.75f)
            {
                yield return new WaitForEndOfFrame();
            }
            // The flight takes 0.5 s, and the count label is refreshed only after it lands.
            var time3 = Time.time;
            while (Time.time - time3 < 0.5f)
            {
                subNode.transform.position = Vector2.Lerp(subNode.transform.position, bagIcon.transform.position, (Time.time - time3) / 0.5f);
                subNode.transform.localScale = Vector2.Lerp(new Vector3(0.8f, 0.8f, 0.8f), new Vector3(0f, 0f, 0f), (Time.time - time3) / 0.5f);
                yield return new WaitForEndOfFrame();
            }
            bagIcon.transform.Find("Image").localScale = new Vector3(1.1f, 1.1f, 1.1f);
            Destroy(subNode);
            bagNum.GetComponent<Text>().text = bagNowNum.ToString();
            yield return new WaitForSeconds(0.2f);
            bagIcon.transform.Find("Image").localScale = new Vector3(1f, 1f, 1f);
        }
        StartCoroutine(show());
        pack.RemoveAt(ind);
    }
    //改变能量条
    public bool changeEnergy(int type, int num)
    {
        // Energy is the bar's x scale, at 0.2 per unit. Type 0 spends num units only if the bar
        // holds them; otherwise it returns false and leaves the bar unchanged. At 0.8 (4 units),
        // spending 3 leaves 0.2 and spending 5 fails.
        if (type == 0)
        {
            if (energyBar.transform.localScale.x >= num / 5f)
            {
                energyBar.transform.localScale = new Vector2(energyBar.transform.localScale.x - num / 5f, 1f);
                // After a spend, each effect row of the four hand cards is scanned: entry 1 is the
                // kind, entry 2 the base amount and entry 3 the amount used once the card is
                // upgraded.
                for (int i = 0; i < 4; ++i)
                {
                    for (int j = 0; j < handPack[i].useEffect.Length; ++j)
                    {
                        int p = 0;
                        if (handPack[i].haveUp)
                        {
                            p = handPack[i].useEffect[j][3];
                        }
                        else
                        {
                            p = handPack[i].useEffect[j][2];
                        }
                        switch (handPack[i].useEffect[j][1])
                        {
                            // Kind 200 adds its amount to that hand slot's shortFactorChange1 on
                            // any spend of at least one unit, and then reapplies
                            // setHandMoveFactor.
                            case 200:
                                if (num >= 1)
                                {
                                    shortFactorChange1[i] += p;
                                    setHandMoveFactor();
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }
        else if (type == 1)
        {
            // Type 1 gains num units, capped at 1 + energyMaxChange / 5: with energyMaxChange 1
            // the bar stops at 1.2, six units.
            energyBar.transform.localScale = new Vector2(energyBar.transform.localScale.x + num / 5f, 1f);
            if (energyBar.transform.localScale.x > 1 + energyMaxChange / 5f)
            {
                energyBar.transform.localScale = new Vector2(1 + energyMaxChange / 5f, 1f);
            }
            return true;
        }
        else if (type == 2)
        {
            // Type 2 drains num units, stopping at zero, and always reports success.
            float v = energyBar.transform.localScale.x - num / 5f;
            if (v < 0)
            {
                v = 0;
            }
            energyBar.transform.localScale = new Vector2(v, 1f);
            return true;
        }
        // Any other type changes nothing and returns true.
        return true;
    }
}
