using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System;
using Wind.Advertisements.Android;
using Newtonsoft.Json;

#if UNITY_IPHONE
using UnityEngine.iOS;
#else
#endif

public partial class mainGame : MonoBehaviour
{
    private IEnumerator actEvent()
    {
        yield return new WaitForSeconds(1f);
        playerNow.changeWalkState(false);
        GameObject eventNode = null;
        int eventId = 0;
        switch (randEndBuild[ind])
        {
            case -1:
                playerNow.showTalk(42, 2f);
                playerNow.changeBlood(1, playerNow.attr.bloodMax);
                StartCoroutine(delayEndFight());
                break;
            case 0:
                changeTextColor(true);
                eventNode = tools.setAObject(tools.loadPrefab("eventNode"), this.transform, new Vector2(0, 0));
                eventId = randEvent[randEventNow];
                eventNode.transform.Find("name").GetComponent<Text>().text = tools.eventConfig[eventId].eventName;
                eventNode.transform.Find("des").GetComponent<Text>().text = tools.changeString(tools.eventConfig[eventId].effectDes, new string[] { "{0}", "{1}" }, new string[] { tools.eventConfig[eventId].cost[1].ToString(), tools.eventConfig[eventId].effect[1].ToString() });
                eventNode.transform.Find("image").GetComponent<Image>().sprite = tools.eventImage.GetSprite(tools.eventConfig[eventId].eventImage);
                if (tools.eventConfig[eventId].chooseNum == 1)
                {
                    eventNode.transform.Find("suck2").gameObject.SetActive(false);
                    eventNode.transform.Find("end").gameObject.SetActive(false);
                    eventNode.transform.Find("suck").GetComponent<Button>().onClick.AddListener(() =>
                    {
                        tools.playAudio("click");
                        createEvent();
                    });
                }
                else
                {
                    eventNode.transform.Find("suck").gameObject.SetActive(false);
                    eventNode.transform.Find("suck2").GetComponent<Button>().onClick.AddListener(() =>
                    {
                        tools.playAudio("click");
                        if (badPackNow.Count == 0 && tools.eventConfig[eventId].effect[0] == 16)
                        {
                            showSmallTips("没有烦恼可以移除了");
                            return;
                        }
                        bool upAny = false;
                        for (int i = 0; i < goodPackNow.Count; i++)
                        {
                            if (!goodPackNow[i].haveUp)
                            {
                                upAny = true;
                                break;
                            }
                        }
                        if (!upAny && tools.eventConfig[eventId].effect[0] == 19)
                        {
                            showSmallTips("没有物品可以升级了");
                            return;
                        }
                        createEvent();
                    });
                    eventNode.transform.Find("end").GetComponent<Button>().onClick.AddListener(() =>
                    {
                        tools.playAudio("click");
                        Destroy(eventNode);
                        randEventNow += 1;
                        otherTitle.text = "这扭蛋那么好，为啥不要呢？";
                        otherButton.gameObject.SetActive(true);
                        changeTextColor(false);
                    });
                }
                break;
            case 1:
                showAllCard(1, 2, delegate
                {
                    otherTitle.text = "你给这件物品……钉上了钉子？";
                    otherButton.gameObject.SetActive(true);
                });
                break;
            case 2:
                playerNow.changeBlood(1, (int)(waterBarRecoverRatio));
                otherTitle.text = "补充了水分，精力一下子充沛了！";
                otherButton.gameObject.SetActive(true);
                break;
            case 3:
                showAllCard(2, 1, delegate
                {
                    otherTitle.text = "打了几局游戏，胜率100%，似乎忘记了一些烦恼";
                    otherButton.gameObject.SetActive(true);
                });
                break;
            case 4:
                openShop(delegate
                {
                    otherTitle.text = "好像买到了不错的东西";
                    otherButton.gameObject.SetActive(true);
                });
                break;
            case 5:
                chooseACard(3, 1, delegate
                {
                    otherTitle.text = "虽然不情愿，但学点东西总是好的";
                    otherButton.gameObject.SetActive(true);
                }, 1);
                break;
        }

        void createEvent()
        {
            bool haveCost = false;
            switch (tools.eventConfig[eventId].cost[0])
            {
                case 0:
                    haveCost = true;
                    break;
                case 1:
                    if (playerNow.changeBlood(6, tools.eventConfig[eventId].cost[1]))
                    {
                        haveCost = true;
                    }
                    break;
                case 2:
                    if (playerNow.changeBlood(7, tools.eventConfig[eventId].cost[1]))
                    {
                        haveCost = true;
                    }
                    break;
                case 3:
                    if (changeCoin(0, tools.eventConfig[eventId].cost[1]))
                    {
                        haveCost = true;
                    }
                    break;
                case 4:
                    var randWorryId = tools.constConfig[0].randWorryPool[UnityEngine.Random.Range(0, tools.constConfig[0].randWorryPool.Length)];
                    card w = (card)tools.CopyObject(tools.cardConfig[randWorryId].copy());
                    addCard(1, w, new Vector2(UnityEngine.Random.Range(-400 + Screen.width / 2, 400 + Screen.width / 2), UnityEngine.Random.Range(-200 + Screen.height / 2, 200 + Screen.height / 2)));
                    haveCost = true;
                    break;
            }
            if (haveCost)
            {
                switch (tools.eventConfig[eventId].effect[0])
                {
                    case 1:
                        playerNow.changeBlood(1, tools.eventConfig[eventId].effect[1]);
                        break;
                    case 2:
                        changeCoin(1, tools.eventConfig[eventId].effect[1]);
                        break;
                    case 3:
                        playerNow.changeBlood(4, tools.eventConfig[eventId].effect[1]);
                        break;
                    case 4:
                        addSkill(randomASkill(), new Vector2(UnityEngine.Random.Range(-400 + Screen.width / 2, 400 + Screen.width / 2), UnityEngine.Random.Range(-200 + Screen.height / 2, 200 + Screen.height / 2)));
                        break;
                    case 5:
                        chooseACard(3, 1, delegate
                        {

                        }, 1);
                        break;
                    case 6:
                        var randWorryId = tools.constConfig[0].randWorryPool[UnityEngine.Random.Range(0, tools.constConfig[0].randWorryPool.Length)];
                        card w = (card)tools.CopyObject(tools.cardConfig[randWorryId].copy());
                        addCard(1, w, new Vector2(UnityEngine.Random.Range(-400 + Screen.width / 2, 400 + Screen.width / 2), UnityEngine.Random.Range(-200 + Screen.height / 2, 200 + Screen.height / 2)));
                        break;
                    case 7:
                        changeCoin(2, tools.eventConfig[eventId].effect[1]);
                        break;
                    case 8:
                        chooseACard(3, 0, delegate
                        {

                        }, -1, new int[] { 66, 33 });
                        break;
                    case 9:
                        playerNow.changeBlood(0, tools.eventConfig[eventId].effect[1]);
                        break;
                    case 10:
                        showAllCard(1, 1, delegate { });
                        break;
                    case 11:
                        removeACard(goodPackNow, UnityEngine.Random.Range(0, goodPackNow.Count));
                        break;
                    case 13:
                        changeCoin(2, coin);
                        playerNow.changeBlood(1, playerNow.attr.bloodMax);
                        break;
                    case 14:
                        if (UnityEngine.Random.Range(0, 100) < 50)
                        {
                            //技能
                            addSkill(randomASkill(), new Vector2(UnityEngine.Random.Range(-400 + Screen.width / 2, 400 + Screen.width / 2), UnityEngine.Random.Range(-200 + Screen.height / 2, 200 + Screen.height / 2)));
                        }
                        else
                        {
                            var randWorryId0 = tools.constConfig[0].randWorryPool[UnityEngine.Random.Range(0, tools.constConfig[0].randWorryPool.Length)];
                            card w0 = (card)tools.CopyObject(tools.cardConfig[randWorryId0].copy());
                            addCard(1, w0, new Vector2(UnityEngine.Random.Range(-400 + Screen.width / 2, 400 + Screen.width / 2), UnityEngine.Random.Range(-200 + Screen.height / 2, 200 + Screen.height / 2)));
                        }
                        break;
                    case 15:
                        addSkill(randomASkill(), new Vector2(UnityEngine.Random.Range(-400 + Screen.width / 2, 400 + Screen.width / 2), UnityEngine.Random.Range(-200 + Screen.height / 2, 200 + Screen.height / 2)));
                        var randWorryId1 = tools.constConfig[0].randWorryPool[UnityEngine.Random.Range(0, tools.constConfig[0].randWorryPool.Length)];
                        card w1 = (card)tools.CopyObject(tools.cardConfig[randWorryId1].copy());
                        addCard(1, w1, new Vector2(UnityEngine.Random.Range(-400 + Screen.width / 2, 400 + Screen.width / 2), UnityEngine.Random.Range(-200 + Screen.height / 2, 200 + Screen.height / 2)));
                        break;
                    case 16:
                        showAllCard(2, 1, delegate { });
                        break;
                    case 17:
                        roadNum = 4;
                        break;
                    case 18:
                        roadNum = 0;
                        break;
                    case 19:
                        showAllCard(1, 2, delegate { });
                        break;
                    case 20:
                        showAllCard(1, 1, delegate
                        {
                            card w2 = (card)tools.CopyObject(tools.cardConfig[tools.constConfig[0].randGoodsPool[UnityEngine.Random.Range(0, tools.constConfig[0].randGoodsPool.Length)]].copy());
                            addCard(0, w2, new Vector2(UnityEngine.Random.Range(-400 + Screen.width / 2, 400 + Screen.width / 2), UnityEngine.Random.Range(-200 + Screen.height / 2, 200 + Screen.height / 2)));
                        });
                        break;
                    case 0:
                        break;
                }
                Destroy(eventNode);
                randEventNow += 1;
                otherTitle.text = "抽到了不错的图腾扭蛋？";
                otherButton.gameObject.SetActive(true);
                changeTextColor(false);
            }
        }

    }

    private IEnumerator fadeInEndNode(bool win)
    {
        yield return new WaitForSeconds(0.5f);
        endNodeGoods.GetComponent<CanvasGroup>().DOFade(1f, 1f);
        yield return new WaitForSeconds(0.5f);
        endNodeSkills.GetComponent<CanvasGroup>().DOFade(1f, 1f);
        yield return new WaitForSeconds(0.5f);
        endNodeMeat.GetComponent<CanvasGroup>().DOFade(1f, 1f);
        yield return new WaitForSeconds(0.5f);
        endNodeButton.GetComponent<CanvasGroup>().DOFade(1f, 1f);
        yield return new WaitForSeconds(0.5f);
        if (win && stepNumHigh == stepNumNow)
        {
            endNodeUnlock.SetActive(true);
            stepNumHigh = stepNumHigh + 1;
            ES3.Save<int>("stepNumHigh", stepNumHigh, settings);
            endNodeUnlock.transform.Find("text").GetComponent<Text>().text = "解锁第" + stepNumHigh + "阶段！";
        }
    }

    private sealed class shopState
    {
        public mainGame game;
        public GameObject[] cardNode;
        public GameObject jiantou;
        public GameObject shopNode;
        public closeShop callback;

        public void close()
        {
            game.tools.playAudio("click");
            Destroy(shopNode);
            game.changeTextColor(false);
            callback();
        }
    }

    private sealed class shopGoods
    {
        public shopState shop;
        public Transform exchangeTrans;
        public int ind;
        public GameObject[] exchangeNode;
        public int cardPriceNum;
        public GameObject priceNode;
        public card c;
        public Vector3 nodeV;
        private Coroutine showing;

        public void select()
        {
            shop.game.tools.playAudio("click");
            exchangeTrans.gameObject.SetActive(true);
            shop.cardNode[ind].transform.SetParent(exchangeTrans);
            shop.cardNode[ind].transform.DOLocalMove(new Vector2(-340f, 0f), 0.5f);
            shop.cardNode[ind].transform.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 0.5f);
            shop.cardNode[ind].GetComponent<Button>().interactable = false;
            showing = shop.game.StartCoroutine(showExchange());
            exchangeTrans.Find("back").GetComponent<Button>().onClick.RemoveAllListeners();
            exchangeTrans.Find("back").GetComponent<Button>().onClick.AddListener(back);
        }

        private IEnumerator showExchange()
        {
            yield return new WaitForSeconds(0.3f);
            shop.jiantou.SetActive(true);
            for (int i = 0; i < shop.game.goodPackNow.Count; i++)
            {
                int ind1 = i;
                exchangeNode[i] = shop.game.tools.setAObject(shop.game.tools.loadPrefab("card"), exchangeTrans, new Vector2(115 + 145 * (i % 4), 130 - 180 * (i / 4)));
                exchangeNode[i].GetComponent<card>().initCard(shop.game.goodPackNow[i], shop.game, 0f);
                exchangeNode[i].transform.localScale = new Vector2(0.7f, 0.7f);
                exchangeNode[i].GetComponent<Button>().onClick.AddListener(() => exchange(ind1));
            }
        }

        private void exchange(int ind1)
        {
            shop.game.tools.playAudio("click");
            if (shop.game.changeCoin(0, cardPriceNum))
            {
                Destroy(priceNode);
                shop.jiantou.SetActive(false);
                shop.game.addCard(0, c, shop.cardNode[ind].transform.position, false);
                shop.game.removeACard(shop.game.goodPackNow, ind1);
                exchangeTrans.gameObject.SetActive(false);
                Destroy(shop.cardNode[ind]);
                for (int i = 0; i < exchangeNode.Length; i++)
                {
                    Destroy(exchangeNode[i]);
                }
            }
        }

        private void back()
        {
            shop.game.tools.playAudio("click");
            shop.game.StopCoroutine(showing);
            shop.jiantou.SetActive(false);
            shop.cardNode[ind].transform.SetParent(shop.shopNode.transform.Find("items"));
            shop.cardNode[ind].transform.DOMove(nodeV, 0.5f);
            shop.cardNode[ind].transform.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 0.5f);
            shop.cardNode[ind].GetComponent<Button>().interactable = true;
            exchangeTrans.gameObject.SetActive(false);
            for (int i = 0; i < exchangeNode.Length; i++)
            {
                Destroy(exchangeNode[i]);
            }
        }
    }

    private sealed class bookState
    {
        public mainGame game;
        public int showType;
        public GameObject showNode;
        public int maxUnlock;

        public void selectGoodsTag()
        {
            game.tools.playAudio("click");
            if (showType != 0)
            {
                showType = 0;
                for (int i = 0; i < showNode.transform.Find("scroll/view/content").childCount; i++)
                {
                    Destroy(showNode.transform.Find("scroll/view/content").GetChild(i).gameObject);
                }
                showNode.transform.Find("tag1").localScale = new Vector2(1.3f, 1.3f);
                showNode.transform.Find("tag2").localScale = new Vector2(1f, 1f);
                showGoods();
            }
        }

        public void selectSkillsTag()
        {
            game.tools.playAudio("click");
            if (showType != 1)
            {
                showType = 1;
                for (int i = 0; i < showNode.transform.Find("scroll/view/content").childCount; i++)
                {
                    Destroy(showNode.transform.Find("scroll/view/content").GetChild(i).gameObject);
                }
                showNode.transform.Find("tag2").localScale = new Vector2(1.3f, 1.3f);
                showNode.transform.Find("tag1").localScale = new Vector2(1f, 1f);
                showSkills();
            }
        }

        public void showGoods()
        {
            showNode.transform.Find("title").GetComponent<Text>().text = "物品图鉴";
            List<List<card>> unlockGroups = new List<List<card>>();
            for (int i = 0; i < maxUnlock; i++)
            {
                unlockGroups.Add(new List<card>());
            }
            for (int i = 0; i < game.tools.constConfig[0].randGoodsPool.Length; i++)
            {
                card goods = game.tools.cardConfig[game.tools.constConfig[0].randGoodsPool[i]];
                unlockGroups[goods.unlock].Add(goods);
            }
            List<card> allGoods = new List<card>();
            for (int i = 0; i < unlockGroups.Count; i++)
            {
                allGoods.AddRange(unlockGroups[i]);
            }
            int count = 0;
            Transform content = showNode.transform.Find("scroll/view/content");
            content.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 20 + 200 * ((allGoods.Count - 1) / 5 + 1));
            for (int i = 0; i < allGoods.Count; i++)
            {
                Vector2 pos = new Vector2(-330 + 165 * (count % 5), -5 + 200 * ((allGoods.Count - 1) / 5) / 2 - 200 * (count / 5));
                if (game.stepNumHigh < allGoods[i].unlock * 2)
                {
                    GameObject hideNode = game.tools.setAObject(game.tools.loadPrefab("hideCard"), content, pos);
                    hideNode.transform.Find("type/typeName").GetComponent<Text>().text = "到达阶段" + (allGoods[i].unlock * 2) + "解锁";
                    hideNode.transform.Find("image").GetComponent<Image>().sprite = game.tools.cardImage.GetSprite(allGoods[i].image);
                    hideNode.transform.Find("hide").gameObject.SetActive(true);
                    hideNode.transform.localScale = new Vector2(0.8f, 0.8f);
                }
                else
                {
                    GameObject cardNode = game.tools.setAObject(game.tools.loadPrefab("card"), content, pos);
                    cardNode.GetComponent<card>().initCard(allGoods[i], game, 0f);
                    cardNode.transform.localScale = new Vector2(0.8f, 0.8f);
                }
                count++;
            }
        }

        public void showSkills()
        {
            showNode.transform.Find("title").GetComponent<Text>().text = "技能图鉴";
            List<List<skill>> unlockGroups = new List<List<skill>>();
            for (int i = 0; i < maxUnlock; i++)
            {
                unlockGroups.Add(new List<skill>());
            }
            for (int i = 0; i < game.tools.constConfig[0].randSkillPool.Length; i++)
            {
                skill s = game.tools.skillConfig[game.tools.constConfig[0].randSkillPool[i]];
                unlockGroups[s.unlock].Add(s);
            }
            List<skill> allSkills = new List<skill>();
            for (int i = 0; i < unlockGroups.Count; i++)
            {
                allSkills.AddRange(unlockGroups[i]);
            }
            Transform content = showNode.transform.Find("scroll/view/content");
            content.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 20 + 120 * ((allSkills.Count - 1) / 2 + 1));
            for (int i = 0; i < allSkills.Count; i++)
            {
                Vector2 pos = new Vector2(-210 + 420 * (i % 2), 120 * ((allSkills.Count - 1) / 2) / 2 - 120 * (i / 2));
                if (game.stepNumHigh < allSkills[i].unlock * 2)
                {
                    GameObject hideNode = game.tools.setAObject(game.tools.loadPrefab("hideSkill"), content, pos);
                    hideNode.transform.Find("type/typeName").GetComponent<Text>().text = "到达阶段" + (allSkills[i].unlock * 2) + "解锁";
                    hideNode.transform.Find("image").GetComponent<Image>().sprite = game.tools.skillImage.GetSprite(allSkills[i].skillImage);
                    hideNode.transform.Find("hide").gameObject.SetActive(true);
                }
                else
                {
                    game.tools.setAObject(game.tools.loadPrefab("skill"), content, pos).GetComponent<skill>().initSkill(allSkills[i], game);
                }
            }
        }

        public void close()
        {
            game.tools.playAudio("click");
            Destroy(showNode);
        }
    }
}
