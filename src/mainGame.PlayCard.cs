/*
 * Turns the four hand slots into played cards. setHandMoveFactor works out each slot's damage,
 * armor and timer and writes them into the card text. playACard animates the card away, runs
 * attack, applies bonuses that toy and animal plays give other slots, and then uses the returned
 * moveType to decide whether the card goes back into fightPack and whether the front of fightPack
 * is drawn into the empty slot. attack reads the per-slot numbers that setHandMoveFactor left in
 * trueDamageFactor and trueArmorFactor and then applies every effect row of the card. Some effect
 * rows call playACard again, so one play can nest others. getAState, changeCoin, the step buttons
 * and endMission are helpers called from here or from the UI.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Wind.Advertisements;
using TMPro;


public partial class mainGame : MonoBehaviour
{
    /// <summary>
    /// Rebuilds trueDamageFactor and trueArmorFactor for all four slots from each card's first
    /// effect row and the shared modifiers. It then fills the card's description placeholders. It
    /// has to run again after anything changes those inputs (short factors, noiseNum, health,
    /// armor, the hand itself), which is why playACard and attack call it so often. Each slot is
    /// built in order: the base number, then the formula for its effect type, then the dept
    /// bonuses, then clamping and caps.
    /// </summary>
    public void setHandMoveFactor()
    {
        for (int i = 0; i < 4; i++)
        {
            // A slot's numbers start from zero, so a card that sets neither keeps none of the
            // previous card's.
            trueDamageFactor[i] = 0;
            trueArmorFactor[i] = 0;
            // The base is column 3 of the first effect row when the card is upgraded and column 2
            // otherwise, plus this slot's short change and the shared long change. For example,
            // col2 = 4, shortFactorChange1 = 1 and longFactorChange = 2 give 7.
            int baseChange = 0;
            if (handPack[i].haveUp)
                baseChange = handPack[i].useEffect[0][3] + shortFactorChange1[i] + longFactorChange;
            else baseChange = handPack[i].useEffect[0][2] + shortFactorChange1[i] + longFactorChange;

            // Local copies, so damageZero and armorZero only zero the multiplier for this
            // calculation and leave damageDouble and armorDouble as they are.
            int damageDouble2 = damageDouble;
            int armorDouble2 = armorDouble;
            if (damageZero)
                damageDouble2 = 0;
            if (armorZero)
                armorDouble2 = 0;

            // 设置攻击和防御
            switch (handPack[i].useEffect[0][1])
            {
                // Plain damage: for base 7, damageChange 1 and damageDouble 2 the damage is (7 +
                // 1) * 2 = 16.
                case 0:
                case 5:
                case 7:
                case 9:
                case 10:
                case 15:
                case 16:
                    trueDamageFactor[i] = (baseChange + damageChange) * damageDouble2;
                    break;
                case 6:
                    // Counts the hand slots holding type -1 cards, including this card if it is
                    // one, and multiplies the base by that count. With two such cards and base 3
                    // the damage is (6 + damageChange) * double.
                    int handNum = 0;
                    for (int j = 0; j < 4; j++)
                    {
                        if (handPack[j].type == -1)
                        {
                            handNum++;
                        }
                    }
                    trueDamageFactor[i] = (baseChange * handNum + damageChange) * damageDouble2;
                    break;
                case 8:
                case 14:
                    // These types ignore the base and deal the player's current armor plus
                    // damageChange.
                    trueDamageFactor[i] = (playerNow.attr.armorNow + damageChange) * damageDouble2;
                    break;
                case 11:
                    // Below half health the result doubles. With bloodMax 100, bloodNow 49 is
                    // under 50 and doubles, while 50 does not.
                    if (playerNow.attr.bloodNow < playerNow.attr.bloodMax / 2f)
                        trueDamageFactor[i] = (baseChange + damageChange) * damageDouble2 * 2;
                    else trueDamageFactor[i] = (baseChange + damageChange) * damageDouble2;
                    break;
                case 12:
                    // Adds one step per full 10% of missing health, each worth the second row's
                    // column 2 plus shortFactorChange2[0]. At 30/100 health that is (100 - 30) /
                    // 10 = 7 steps, so with 2 per step the bonus is 14.
                    trueDamageFactor[i] = (baseChange + damageChange + (int)((100 - (float)playerNow.attr.bloodNow / playerNow.attr.bloodMax * 100) / 10) * (handPack[i].useEffect[1][2] + shortFactorChange2[0])) * damageDouble2;
                    break;
                case 13:
                    trueDamageFactor[i] = (playerNow.attr.armorNow * baseChange + damageChange) * damageDouble2;
                    break;
                case 17:
                    trueDamageFactor[i] = (baseChange + damageChange + smallSLJDamage) * damageDouble2;
                    break;
                case 18:
                    // For each slot holding an animal card (dept 5, or type 0 while allAnimalState
                    // is set) this adds the second row's column 2 plus that slot's
                    // shortFactorChange2. One column-2 amount is then taken off. With 3 per animal
                    // and three animals, num = 9 and the bonus is 9 - 3 = 6.
                    int num = 0;
                    for (int j = 0; j < 4; j++)
                    {
                        if (handPack[j].dept == 5 || (allAnimalState && handPack[j].type == 0))
                        {
                            num += (handPack[i].useEffect[1][2] + shortFactorChange2[j]);
                        }
                    }
                    trueDamageFactor[i] = (baseChange + damageChange + num - handPack[i].useEffect[1][2]) * damageDouble2;
                    break;
                case 19:
                    // Scales only with noiseNum, with no damageChange or doubling. With base 2 and
                    // noiseNum 5 the damage is 10.
                    trueDamageFactor[i] = baseChange * noiseNum;
                    break;
                case 102:
                case 111:
                case 112:
                case 116:
                    trueArmorFactor[i] = (baseChange + armorChange) * armorDouble2;
                    break;
                case 108:
                    // Same half-health doubling as type 11, applied to armor.
                    if (playerNow.attr.bloodNow < playerNow.attr.bloodMax / 2f)
                        trueArmorFactor[i] = (baseChange + armorChange) * armorDouble2 * 2;
                    else trueArmorFactor[i] = (baseChange + armorChange) * armorDouble2;

                    break;
                case 109:
                    // Armor version of type 12: one step per 10% of missing health, times the
                    // second row's column 2 plus shortFactorChange2[0].
                    trueArmorFactor[i] = (baseChange + armorChange + (int)((100 - (float)playerNow.attr.bloodNow / playerNow.attr.bloodMax * 100) / 10) * (handPack[i].useEffect[1][2] + shortFactorChange2[0])) * armorDouble2;
                    break;
                case 118:
                    int armorNum = 0;
                    for (int j = 0; j < 4; j++)
                    {
                        if (handPack[j].dept == 5 || (allAnimalState && handPack[j].type == 0))
                        {
                            // Same animal count as type 18, giving armor instead of damage.
                            armorNum += (handPack[i].useEffect[1][2] + shortFactorChange2[j]);
                        }
                    }
                    trueArmorFactor[i] = (baseChange + armorChange + armorNum - handPack[i].useEffect[1][2]) * armorDouble2;
                    break;
                case 123:
                    // Armor grows with noiseNum; armorChange is added after the multiply and the
                    // result is doubled by armorDouble2.
                    trueArmorFactor[i] = (baseChange * noiseNum + armorChange) * armorDouble2;
                    break;

            }

            // 计算额外加成
            if (handPack[i].dept == 1)
            {
                // The bonus is added before the multiply, so it is also doubled. It applies to
                // every dept 1 card, so a card whose type set no damage still shows
                // skillBallDamageUp * ballDamageDouble.
                trueDamageFactor[i] += skillBallDamageUp;
                trueDamageFactor[i] *= ballDamageDouble;
            }
            if (handPack[i].dept == 2)
            {
                // The same add-then-multiply order applies to dept 2 armor.
                trueArmorFactor[i] += skillVegetableArmorUp;
                trueArmorFactor[i] *= vegetableArmorDouble;
            }

            // Clamps negatives to zero. Each cap applies only when the player's value is not -1,
            // and -1 means no cap.
            if (trueDamageFactor[i] < 0)
                trueDamageFactor[i] = 0;
            if (playerNow.giveDamageMax != -1 && trueDamageFactor[i] > playerNow.giveDamageMax)
                trueDamageFactor[i] = playerNow.giveDamageMax;
            if (trueArmorFactor[i] < 0)
                trueArmorFactor[i] = 0;
            if (playerNow.getArmorMax != -1 && trueArmorFactor[i] > playerNow.getArmorMax)
                trueArmorFactor[i] = playerNow.getArmorMax;

            // 设置time
            float timeBase = (handPack[i].haveUp ? handPack[i].useEffect[0][3] : handPack[i].useEffect[0][2]) + skillStateTimeUp;
            // The timer starts from the same column as the base, adds skillStateTimeUp, and for
            // dept 3 cards adds skillFruitTimeUp and multiplies by fruitTimeDouble. For example,
            // (3 + 1 + 2) * 2 = 12.
            if (handPack[i].dept == 3)
            {
                timeBase += skillFruitTimeUp;
                timeBase *= fruitTimeDouble;
            }

            // Rebuilds the text from the card's stored template each time, so numbers from an
            // earlier call never stay in it. The values are filled in the order atk, def, s1, s2,
            // db, t.
            handNode[i].GetComponent<card>().cardDesText.text = tools.changeString(handNode[i].GetComponent<card>().cardDes, new string[] {
                "{atk}", "{def}", "{s1}", "{s2}", "{db}", "{t}",
            }, new string[] {
                trueDamageFactor[i].ToString(), trueArmorFactor[i].ToString(), shortFactorChange1[i].ToString(),
                shortFactorChange2[i].ToString(), noiseNum.ToString(), timeBase.ToString()
            });

            // 替换升级描述
            if (handPack[i].haveUp)
            {
                // The second pass fills {0} and {1} with the raw effect values: column 3 when
                // upgraded, column 2 otherwise. Cards with two or more rows fill both, and cards
                // with a single row fill only {0}.
                if (handPack[i].useEffect.Length == 1)
                {
                    handNode[i].GetComponent<card>().cardDesText.text = tools.changeString(handNode[i].GetComponent<card>().cardDesText.text,
                        new string[] { "{0}" }, new string[] { handPack[i].useEffect[0][3].ToString() }
                        );
                }
                if (handPack[i].useEffect.Length >= 2)
                {
                    handNode[i].GetComponent<card>().cardDesText.text = tools.changeString(handNode[i].GetComponent<card>().cardDesText.text,
                        new string[] { "{0}", "{1}" }, new string[] { handPack[i].useEffect[0][3].ToString(), handPack[i].useEffect[1][3].ToString() }
                        );
                }
            }
            else
            {
                if (handPack[i].useEffect.Length == 1)
                {
                    handNode[i].GetComponent<card>().cardDesText.text = tools.changeString(handNode[i].GetComponent<card>().cardDesText.text,
                        new string[] { "{0}" }, new string[] { handPack[i].useEffect[0][2].ToString() }
                        );
                }
                if (handPack[i].useEffect.Length >= 2)
                {
                    handNode[i].GetComponent<card>().cardDesText.text = tools.changeString(handNode[i].GetComponent<card>().cardDesText.text,
                        new string[] { "{0}", "{1}" }, new string[] { handPack[i].useEffect[0][2].ToString(), handPack[i].useEffect[1][2].ToString() }
                        );
                }
            }
        }
    }

    /// <summary>
    /// Plays the card in slot pos. It is called from the UI and also recursively from attack cases
    /// 121, 126, 128, 140 and 142. In a nested call the whole sequence runs for the other slot,
    /// including its fightPack return and redraw, before the outer play goes on.
    /// </summary>
    public void playACard(int pos)
    {
        tools.playAudio("card", false, 1);
        // A copy of the card node is tweened toward the right screen edge and shrunk over 0.5 s,
        // then destroyed. The original node is destroyed at once, so the slot can be refilled
        // straight away.
        GameObject tObj = tools.setAObject(handNode[pos], handNode[pos].transform.parent, handNode[pos].GetComponent<RectTransform>().anchoredPosition);
        tObj.transform.DOMove(new Vector2(Screen.width, 0), 0.5f);
        tObj.transform.DOScale(new Vector2(0, 0), 0.5f);
        StartCoroutine(wait());
        IEnumerator wait()
        {
            yield return new WaitForSeconds(0.5f);
            Destroy(tObj);
        }
        Destroy(handNode[pos]);
        // Flags from the previous play are cleared before this card's attack can set new ones. A
        // flag set by cases 131–133 therefore lasts until the next card is played.
        nextGoodsCost0 = false;
        nextBallCost0 = false;
        nextVegetableCost0 = false;

        // Keep the played card and its damage now, because drawCard during attack can put a
        // different card into handPack[pos].
        card tCard = handPack[pos];
        int tDamage = trueDamageFactor[pos];

        if (handPack[pos].dept2 == 1)
        {
            // Each dept2 == 1 play adds one to the counter and removes it after flyTime. A copy is
            // replayed only when the counter is exactly 1 at that moment. When plays overlap, only
            // the last one in the chain fires: the earlier waits see 2 or more and skip. Replaying
            // a copy keeps the replay's changes off the original card.
            bookFlyState++;
            StartCoroutine(waitFly());

            IEnumerator waitFly()
            {
                yield return new WaitForSeconds(flyTime);
                if (bookFlyState == 1)
                {
                    playCardAtRandom(tCard.copy());
                }
                bookFlyState--;
            }
        }
        // Each play costs the player playCardGetDamage through changeBlood type 0 before the card
        // takes effect.
        if (playCardGetDamage != 0)
        {
            playerNow.changeBlood(0, playCardGetDamage, -1);
        }
        // 正常攻击
        int moveType = attack(playerNow, handPack[pos], pos);

        // 攻击后添加玩法
        if (tCard.dept == 4)
        {
            // This flag is written after attack has run, so cases 16 and 116 in this play see the
            // value left by the previous play: whether the previous card was a toy card.
            toyCardState = true;
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < handPack[i].useEffect.Length; j++)
                {
                    // Slots whose card has effect 201 or 202 grow their own short factor by that
                    // row's column 2 each time a toy card is played. The slot passed in as pos is
                    // reset at the end of this method, so a bonus given to that slot does not
                    // last.
                    if (handPack[i].useEffect[j][1] == 201)
                    {
                        shortFactorChange1[i] += handPack[i].useEffect[j][2];
                        setHandMoveFactor();
                    }
                    if (handPack[i].useEffect[j][1] == 202)
                    {
                        shortFactorChange2[i] += handPack[i].useEffect[j][2];
                        setHandMoveFactor();
                    }
                }
            }
        }
        else
        {
            toyCardState = false;
        }
        // Animal plays feed effects 204 and 205 in the same way. The loops read handPack after
        // attack, so they see any card that attack drew into a slot.
        if (tCard.dept == 5 || (allAnimalState && tCard.type == 0))
        {
            // 所有动物卡
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < handPack[i].useEffect.Length; j++)
                {
                    if (handPack[i].useEffect[j][1] == 204)
                    {
                        shortFactorChange1[i] += handPack[i].useEffect[j][2];
                        setHandMoveFactor();
                    }
                    if (handPack[i].useEffect[j][1] == 205)
                    {
                        shortFactorChange2[i] += handPack[i].useEffect[j][2];
                        setHandMoveFactor();
                    }
                }
            }
        }


        // moveType 2, 3 and 4 take the card out of the draw cycle. 0 and 1 put it at the end of
        // fightPack.
        if (moveType != 2 && moveType != 3 && moveType != 4)
        {
            fightPack.Add(tCard);
        }
        switch (moveType)
        {
            case 0:
            case 2:
                // Types 0 and 2 refill the slot from the front of fightPack. For example,
                // fightPack [A, B] plus played C with type 0 becomes [A, B, C], A is drawn, and
                // [B, C] is left. Types 1, 3 and 4 draw nothing here, because attack has already
                // put a card into the slot, or in case 115 left it as it was.
                card temp = fightPack[0];
                fightPack.RemoveAt(0);
                drawCard(temp, pos);
                renewNextCard();
                break;
            case 1:
            case 3:
            case 4:
                break;
        }

        // 设置大招
        if (tCard.type == 0 && doubleState != 0 && tCard.id != 11)
        {
            // Type 0 cards other than id 11 start this check while doubleState is not zero. After
            // 0.5 s, a second bullet is fired only if doubleState is exactly 1, and doubleState
            // goes down by one either way. The bullet hits for tDamage, which was read before
            // attack, so multipliers that attack applies to its local damage are not included.
            StartCoroutine(waitDouble());
            IEnumerator waitDouble()
            {
                yield return new WaitForSeconds(0.5f);
                if (doubleState == 1)
                {
                    GameObject banana = tools.setAObject(tools.loadPrefab("bullet"), transform, new Vector2(0, 0));
                    banana.GetComponent<Image>().sprite = tools.cardImage.GetSprite(tCard.image);
                    banana.transform.position = playerNow.transform.position;
                    banana.transform.DOMove(enemyNow[target].transform.position, flyTime);

                    StartCoroutine(destoryItem());
                    IEnumerator destoryItem()
                    {
                        yield return new WaitForSeconds(flyTime);
                        enemyNow[target].changeBlood(0, tDamage, -1);
                        Destroy(banana);
                    }

                }
                doubleState--;
            }
        }

        // Type -1 cards also refill energy by skillGarbageEnergy.
        if (tCard.type == -1)
        {
            changeEnergy(1, skillGarbageEnergy);
        }
        // The played slot's short bonuses are cleared, so the card now in that slot does not
        // inherit them. Costs and factors are then rebuilt for the new hand.
        shortFactorChange1[pos] = 0;
        shortFactorChange2[pos] = 0;
        shortEnergyChange[pos] = 0;
        setHandMoveFactor();
        setHandCost();
    }

    /// <summary>
    /// Runs every effect row of card c played from slot handPos and returns the moveType that
    /// playACard uses. Each effect case that sets moveType overwrites the last one, so for a card
    /// with several such rows the latest row wins.
    /// </summary>
    public int attack(player startPlayer, card c, int handPos)
    {
        // The hit count starts at 1. Cases 9 and 16 can raise it before the delayed hit reads it.
        int trueDamageTimes = 1;
        int trueDamage = trueDamageFactor[handPos];
        // The damage was already read above, so this attack still gets the doubled value. The
        // doubling is used up here: damageDouble goes down once and the flag is cleared. Armor
        // works the same way below.
        if (skillDoubleDamageState)
        {
            damageDouble--;
            skillDoubleDamageState = false;
        }
        int trueArmor = trueArmorFactor[handPos];
        if (skillDoubleArmorState)
        {
            armorDouble--;
            skillDoubleArmorState = false;
        }
        int moveType = 0;

        // Column 0 of the first row picks the target: 0 the player, 1 the current target, 2 every
        // enemy. allEnemyState widens single-target cards to all enemies.
        int targetType = c.useEffect[0][0];
        if (allEnemyState && targetType == 1)
            targetType = 2;
        switch (targetType)
        {
            case 0:
                // Self-targeted cards pass trueDamage to the player's changeBlood type 0. For type
                // 0 cards, a bullet also rises 100 units over 0.8 s and is removed after flyTime.
                StartCoroutine(waitPlayer(playerNow, 0));
                if (c.type == 0)
                {
                    GameObject bNode = tools.setAObject(tools.loadPrefab("bullet"), transform, new Vector2(0, 0));
                    bNode.GetComponent<Image>().sprite = tools.cardImage.GetSprite(c.image);
                    bNode.transform.position = playerNow.transform.position;
                    bNode.transform.DOLocalMoveY(100, 0.8f);
                    StartCoroutine(nextDestory());
                    IEnumerator nextDestory()
                    {
                        yield return new WaitForSeconds(flyTime);
                        Destroy(bNode);
                    }
                }
                break;
            case 1:
                GameObject b1 = tools.setAObject(tools.loadPrefab("bullet"), transform, new Vector2(0, 0));
                b1.GetComponent<Image>().sprite = tools.cardImage.GetSprite(c.image);
                b1.GetComponent<para>().startPara(playerNow.transform, enemyNow[target].transform, this, playerNow);
                // The bullet's flight is handled by para. The damage itself comes from wait1 after
                // flyTime, not from the bullet.
                StartCoroutine(wait1(enemyNow[target], flyTime));

                break;
            case 2:
                for (int i = 0; i < enemyNum; i++)
                {
                    // Enemies with state -1 are skipped, so each living enemy gets its own bullet
                    // and its own delayed hit.
                    if (enemyNow[i].state != -1)
                    {
                        GameObject b2 = tools.setAObject(tools.loadPrefab("bullet"), transform, new Vector2(0, 0));
                        b2.GetComponent<Image>().sprite = tools.cardImage.GetSprite(c.image);
                        b2.GetComponent<para>().startPara(playerNow.transform, enemyNow[i].transform, this, playerNow);
                        StartCoroutine(wait1(enemyNow[i], flyTime));
                    }
                }
                break;

        }

        // The hit waits for the bullet. By the time it runs, the effect loop below has finished,
        // so changes that cases 10 and 15 make to trueDamage, and the hit count that cases 9 and
        // 16 set, are included. This holds for
        // waitPlayer with time 0 as well, since WaitForSeconds(0) still yields for one frame.
        IEnumerator wait1(enemy cObject, float time)
        {
            yield return new WaitForSeconds(time);
            for (int i = 0; i < trueDamageTimes; i++)
                cObject.changeBlood(0, trueDamage, -1);
        }
        IEnumerator waitPlayer(player cObject, float time)
        {
            yield return new WaitForSeconds(time);
            cObject.changeBlood(0, trueDamage, -1);
        }

        // Effect rows are applied in array order. Row 0 usually holds the main number and target,
        // and later rows add extra behaviour.
        for (int i = 0; i < c.useEffect.Length; i++)
        {

            // 基础
            int baseChange = 0;
            // Each row's base comes from that row's own column 3 or 2, so it can differ from the
            // base setHandMoveFactor used.
            if (c.haveUp)
                baseChange = c.useEffect[i][3] + shortFactorChange1[handPos] + longFactorChange;
            else baseChange = c.useEffect[i][2] + shortFactorChange1[handPos] + longFactorChange;
            // Dept 2 cards pass 1 as changeBlood's third argument and all other cards pass -1.
            int bloodChange = -1;
            if (c.dept == 2)
                bloodChange = 1;
            switch (c.useEffect[i][1])
            {
                // 设置时间
                case 11:
                    // These types have nothing to do here, because their numbers were already
                    // included in trueDamageFactor.
                    break;
                case 12:
                    break;
                case 14:
                    break;
                case 17:
                    break;
                case 18:
                    break;
                // 设置攻击数值
                case 9:
                    // The hit count is the second row's column 2 plus this slot's
                    // shortFactorChange2. For example, 3 + 1 gives four hits of trueDamage.
                    trueDamageTimes = c.useEffect[1][2] + shortFactorChange2[handPos];
                    break;
                case 13:
                    playerNow.changeBlood(3, playerNow.attr.armorNow, bloodChange);
                    break;
                case 10:
                    // The chance is a percentage: Random.Range(0, 100) returns 0–99. Second-row
                    // values 30 plus a short change of 5 give a 35% chance to multiply the damage
                    // by the second row's column 3.
                    if (UnityEngine.Random.Range(0, 100) < c.useEffect[1][2] + shortFactorChange2[0])
                        trueDamage *= c.useEffect[1][3];
                    break;
                case 15:
                    // The energy bar's x scale is turned into whole steps of 0.2, so 0.8 becomes 4
                    // and damage is multiplied by 4. The bar is then emptied. A bar below 0.2
                    // gives 0 and cancels the damage.
                    trueDamage *= (int)(energyBar.transform.localScale.x * 5);
                    energyBar.transform.localScale = new Vector2(0, 1);
                    break;
                case 16:
                    if (toyCardState)
                        trueDamageTimes = 2;
                    break;
                case 19:
                    for (int j = 0; j < enemyNum; j++)
                    {
                        // Applies trueDamage to every enemy slot below enemyNum with changeBlood
                        // type 5.
                        enemyNow[j].changeBlood(5, trueDamage, bloodChange);
                    }
                    playerNow.showTalk(38, 2);
                    break;
                // 设置移动固定值
                case 100:
                    // baseChange is used as a card index here. A copy of that configured card
                    // replaces this one in the slot (moveType 1), unless noGarbageState blocks
                    // dept 6 cards.
                    if (noGarbageState && c.dept == 6) break;
                    moveType = 1;
                    drawCard((card)tools.CopyObject(tools.cardConfig[baseChange].copy()), handPos);
                    break;
                case 101:
                    // The same card object goes straight back into its slot, and moveType 4 keeps
                    // it out of fightPack.
                    moveType = 4;
                    drawCard(c, handPos);
                    break;
                case 102:
                case 108:
                case 109:
                case 118:
                case 123:
                    // Gives the armor worked out by setHandMoveFactor through changeBlood type 2.
                    playerNow.changeBlood(2, trueArmor, bloodChange);
                    break;
                // 修改当前状态值
                case 103:
                    // Changes the card object itself, so the new value stays with the card as it
                    // cycles through fightPack. Only column 2 changes and it is clamped at zero;
                    // the upgraded column 3 stays the same.
                    c.useEffect[0][2] += baseChange;
                    if (c.useEffect[0][2] < 0)
                        c.useEffect[0][2] = 0;
                    break;
                case 104:
                    playerNow.changeBlood(2, playerNow.attr.armorNow, bloodChange);
                    break;
                case 105:
                    // Both cost entries move by the same amount and are each clamped at zero.
                    c.useCostBase[0] += baseChange;
                    c.useCostBase[1] += baseChange;
                    if (c.useCostBase[0] < 0)
                    {
                        c.useCostBase[0] = 0;
                    }
                    if (c.useCostBase[1] < 0)
                    {
                        c.useCostBase[1] = 0;
                    }
                    break;
                // 修改所有卡的这个参数
                case 106:
                    // Grows every card whose second row is type 106, in fightPack and in the hand.
                    // This card is still in its slot at this point, so it grows too, unless an
                    // earlier row already replaced it.
                    for (int i2 = 0; i2 < fightPack.Count; i2++)
                    {
                        if (fightPack[i2].useEffect.Length >= 2 && fightPack[i2].useEffect[1][1] == 106)
                        {
                            fightPack[i2].useEffect[0][2] += baseChange;
                            fightPack[i2].useEffect[0][3] += baseChange;
                        }
                    }
                    for (int i2 = 0; i2 < 4; i2++)
                    {
                        if (handPack[i2].useEffect.Length >= 2 && handPack[i2].useEffect[1][1] == 106)
                        {
                            handPack[i2].useEffect[0][2] += baseChange;
                            handPack[i2].useEffect[0][3] += baseChange;
                        }
                    }
                    break;
                // 弹出几个卡
                case 107:
                    // One random card with zero cost takes this slot. baseChange - 1 more go into
                    // fightPack, which is reshuffled after each one. For example, baseChange 3
                    // puts one card in the hand and two in the pack.
                    moveType = 3;
                    card tCard = randomCards(1, new int[] { 66, 33 })[0];
                    tCard.useCostBase[0] = tCard.useCostBase[1] = 0;
                    drawCard(tCard, handPos);

                    for (int i2 = 0; i2 < baseChange - 1; i2++)
                    {
                        card tCard3 = randomCards(1, new int[] { 66, 33 })[0];
                        // Id 58 is not accepted for the pack. The counter is stepped back, so a
                        // replacement is drawn and the pack still gets its full number of cards.
                        if (tCard3.id == 58)
                        {
                            i2--;
                            continue;
                        }
                        tCard3.useCostBase[0] = tCard3.useCostBase[1] = 0;
                        fightPack.Add(tCard3);
                        fightPack = tools.RandomSortList(fightPack);
                        renewNextCard();
                    }
                    break;
                case 110:
                    c.useEffect[1][2] += baseChange;
                    if (c.useEffect[1][2] < 0)
                        c.useEffect[1][2] = 0;
                    break;
                // 召唤攻击
                case 111:
                    // Gives the armor once per count: the second row's column 2 plus this slot's
                    // shortFactorChange2.
                    for (int i2 = 0; i2 < (c.useEffect[1][2] + shortFactorChange2[handPos]); i2++)
                    {
                        playerNow.changeBlood(2, trueArmor, bloodChange);
                    }
                    break;
                // 召唤时散射
                case 112:
                    // Armor is multiplied by the energy bar steps (scale x * 5, truncated), and
                    // the bar is then emptied, as in case 15.
                    int barTimes = (int)(energyBar.transform.localScale.x * 5);
                    playerNow.changeBlood(2, trueArmor * barTimes, bloodChange);
                    energyBar.transform.localScale = new Vector2(0, 1);
                    break;
                // 立即回复
                case 113:
                    playerNow.changeBlood(0, baseChange, bloodChange);
                    break;
                // 立即摸取
                case 114:
                    // Adds a copy of the configured card at index baseChange to the pack and
                    // reshuffles. The slot and moveType stay as they are.
                    card tCard2 = (card)tools.CopyObject(tools.cardConfig[baseChange].copy());
                    fightPack.Add(tCard2);
                    fightPack = tools.RandomSortList(fightPack);
                    renewNextCard();
                    break;
                // 设置结束直接弹出此卡
                case 115:
                    // moveType 2 keeps the card out of fightPack while the slot is still refilled
                    // from the pack.
                    moveType = 2;
                    break;
                // 两次攻击效果
                case 116:
                    // Armor is given twice when the previous play was a toy card.
                    int times = 1;
                    if (toyCardState)
                        times = 2;
                    for (int i2 = 0; i2 < times; i2++)
                    {
                        playerNow.changeBlood(2, trueArmor, bloodChange);
                    }
                    break;
                // 直接摸取随机玩具卡
                case 117:
                    card tCard4 = (card)tools.CopyObject(tools.cardConfig[tools.constConfig[0].randToyPool[UnityEngine.Random.Range(0, tools.constConfig[0].randToyPool.Length)]].copy());
                    tCard4.useCostBase[0] = tCard4.useCostBase[1] = 0;
                    drawCard(tCard4, handPos);
                    moveType = 3;
                    break;
                case 119:
                    // Every hand card must be an animal, either dept 5 or type 0 under
                    // allAnimalState. One card that fails breaks the check, and then the bar is
                    // left alone.
                    bool haveNotGood = true;
                    for (int i2 = 0; i2 < 4; i2++)
                    {
                        if (handPack[i2].type != 0 || !allAnimalState)
                        {
                            if (handPack[i2].dept != 5)
                            {
                                haveNotGood = false;
                                break;
                            }
                        }
                    }
                    if (haveNotGood)
                        energyBar.transform.localScale = new Vector2(1 + energyMaxChange / 5, 1);
                    break;
                case 120:
                    changeEnergy(1, baseChange);
                    break;
                // “复读”
                case 121:
                    // 复读玩具卡
                    List<int> temp = new List<int>();
                    // Collects the slots holding toy cards. A random one other than handPos is
                    // played. The count must be above 1 so that the do-while always finds such a
                    // slot.
                    for (int i2 = 0; i2 < 4; i2++)
                    {
                        if (handPack[i2].dept == 4)
                        {
                            temp.Add(i2);
                        }
                    }
                    // 除掉这张玩具卡
                    if (temp.Count > 1)
                    {
                        int tID;
                        do
                        {
                            tID = UnityEngine.Random.Range(0, temp.Count);
                        } while (temp[tID] == handPos);
                        // The nested play refills the chosen slot. The loop below then checks the
                        // refilled hand: if any other toy card is still there, this card takes its
                        // slot again with moveType 1.
                        playACard(temp[tID]);
                        for (int j = 0; j < 4; j++)
                        {
                            if (handPack[j].dept == 4 && j != handPos)
                            {
                                moveType = 1;
                                drawCard(c, handPos);
                                break;
                            }
                        }
                    }
                    break;
                // 设置噪音系列
                case 122:
                    // The first noise from zero swaps this card for configured card 10000 in its
                    // slot. noiseNum then grows and the factors are rebuilt, because types 19 and
                    // 123 depend on it.
                    if (noiseNum == 0)
                    {
                        moveType = 1;
                        drawCard((card)tools.CopyObject(tools.cardConfig[10000].copy()), handPos);
                    }
                    noiseNum += baseChange;
                    setHandMoveFactor();
                    // At 30 noise or more, every enemy gets its full bloodMax through changeBlood
                    // type 5.
                    if (noiseNum >= 30)
                    {
                        for (int i2 = 0; i2 < enemyNow.Count; i2++)
                        {
                            enemyNow[i2].changeBlood(5, enemyNow[i2].attr.bloodMax, -1);
                        }
                        playerNow.showTalk(39, 2);
                    }
                    break;
                // 获得状态牌
                case 124:
                    // The state id comes from the second row's column 2, the time from the first
                    // row, and the count from the second row's column 3. getAState returns 1 when
                    // it has placed a new card in this slot and 0 otherwise.
                    moveType = getAState(c.useEffect[1][2], c.haveUp ? c.useEffect[0][3] : c.useEffect[0][2], handPos, c.dept == 3, c.useEffect[1][3]);
                    break;

                #region v1.0.6更新
                // 把状态牌的time数乘以
                case 125:
                    // Each state card's timer is multiplied, and its base is set to the new time
                    // so that its countdown starts again from full. The fill is reset to 0.
                    for (int i2 = 0; i2 < 4; i2++)
                    {
                        if (handPack[i2].type == 1)
                        {
                            handPack[i2].stateTimeNow *= baseChange;
                            handPack[i2].stateTimeBase = handPack[i2].stateTimeNow;
                            handNode[i2].GetComponent<card>().countNow.fillAmount = 0;
                        }
                    }
                    break;
                // 吃掉其他果物卡牌
                case 126:
                    // Slots are checked in order. Each nested play refills its slot, so a later
                    // slot is checked only after earlier plays have changed the hand. This card's
                    // own slot is included if it is dept 3.
                    for (int i2 = 0; i2 < 4; i2++)
                    {
                        if (handPack[i2].dept == 3)
                        {
                            playACard(i2);
                        }
                    }
                    break;
                // 所有手牌固定长度+
                case 127:
                    // Raises the short energy change of all four slots. The played slot's share is
                    // cleared again at the end of playACard.
                    for (int i2 = 0; i2 < 4; i2++)
                    {
                        shortEnergyChange[i2] += baseChange;
                    }
                    break;
                // 吃掉其他垃圾卡牌
                case 128:
                    // Plays every type -1 card in the hand, slot by slot, with the same nested
                    // refills as case 126.
                    for (int i2 = 0; i2 < 4; i2++)
                    {
                        if (handPack[i2].type == -1)
                        {
                            playACard(i2);
                        }
                    }
                    break;
                case 129:
                    // A random state from randStatePool, lasting baseChange, with a count of 1.
                    moveType = getAState(tools.constConfig[0].randStatePool[UnityEngine.Random.Range(0, tools.constConfig[0].randStatePool.Length)], baseChange, handPos, c.dept == 3, 1);
                    break;
                case 130:
                    // Both branches put a new card in this slot and keep the played card out of
                    // the pack. Only the randomCards branch sets the new card's cost to zero.
                    moveType = 3;
                    card tCard6;
                    // 50%概率：忧虑牌，50%概率：摸1张平平无奇
                    if (UnityEngine.Random.Range(0, 100) < 50)
                    {
                        tCard6 = randomCards(1, new int[] { 66, 33 })[0];
                        tCard6.useCostBase[0] = tCard6.useCostBase[1] = 0;
                        drawCard(tCard6, handPos);
                    }
                    else
                    {
                        card tCard7 = (card)tools.CopyObject(tools.cardConfig[tools.constConfig[0].randWorryPool[UnityEngine.Random.Range(0, tools.constConfig[0].randWorryPool.Length)]].copy());
                        drawCard(tCard7, handPos);
                    }
                    break;
                #endregion

                #region v1.0.8更新
                case 131:
                    // These flags last until playACard clears them at the start of the next play.
                    nextGoodsCost0 = true;
                    break;
                case 132:
                    nextVegetableCost0 = true;
                    break;
                case 133:
                    nextBallCost0 = true;
                    break;
                #endregion
                #region v1.0.9更新
                case 134:
                    // Passes baseChange to the player's changeBlood type 1 with -1.
                    playerNow.changeBlood(1, baseChange, -1);
                    break;
                case 135:
                    moveType = 3;
                    // Replaces this card in its slot with a copy of the configured card at index
                    // baseChange, and keeps this card out of the pack.
                    card tCard8 = (card)tools.CopyObject(tools.cardConfig[baseChange].copy());
                    drawCard(tCard8, handPos);
                    break;
                case 136:
                    changeCoin(1, baseChange);
                    break;
                case 137:
                    // On 0–49 out of 0–99 the player gets a random state card. Otherwise a random
                    // worry card replaces this one and this one goes back into the pack.
                    int goodOrBad = 0;
                    // 50%概率是好牌
                    if (UnityEngine.Random.Range(0, 100) < 50)
                        goodOrBad = 1;
                    if (goodOrBad == 1)
                    {
                        moveType = getAState(tools.constConfig[0].randStatePool[UnityEngine.Random.Range(0, tools.constConfig[0].randStatePool.Length)], baseChange, handPos, c.dept == 3, 1);
                    }
                    else
                    {
                        moveType = 1;
                        card tCard9 = (card)tools.CopyObject(tools.cardConfig[tools.constConfig[0].randWorryPool[UnityEngine.Random.Range(0, tools.constConfig[0].randWorryPool.Length)]].copy());
                        drawCard(tCard9, handPos);
                    }
                    break;
                case 138:
                    noiseNum = 0;
                    break;
                case 139:
                    playerNow.changeIgnore(baseChange);
                    break;
                case 140:
                    // Plays the first hand card with id 78 and sets moveType 2. If none is found,
                    // moveType is left as it was.
                    for (int j = 0; j < 4; j++)
                    {
                        if (handPack[j].id == 78)
                        {
                            // 被迫吃掉一张果汁牌
                            playACard(j);
                            moveType = 2;
                            break;
                        }
                    }
                    break;
                case 141:
                    for (int j = 0; j < enemyNum; j++)
                    {
                        // Each enemy slot below enemyNum gets baseChange added to its
                        // attackCantTime.
                        enemyNow[j].attackCantTime += baseChange;
                    }
                    break;
                case 142:
                    // Plays one random slot whose card is not id 81, when there is at least one.
                    List<int> others = new List<int>();
                    for (int i2 = 0; i2 < 4; i2++)
                    {
                        if (handPack[i2].id != 81)
                        {
                            others.Add(i2);
                        }
                    }
                    if (others.Count != 0)
                    {
                        playACard(others[UnityEngine.Random.Range(0, others.Count)]);
                    }
                    break;
                    #endregion
            }


        }
        // This value is only meaningful to playACard. Values 0 and 2 there pull the next card from
        // fightPack.
        return moveType;

    }

    /// <summary>
    /// Gives the hand state card id for time seconds, scaled by num. An existing copy in the hand
    /// is stacked, and otherwise a new card goes into handPos. The return value of 1 or 0 becomes
    /// attack's moveType, so playACard knows whether the slot is already filled.
    /// </summary>
    public int getAState(int id, float time, int handPos, bool isFruit, int num)
    {
        // The time gets the same bonuses as in setHandMoveFactor. Time 5, skillStateTimeUp 1,
        // skillFruitTimeUp 2 and fruitTimeDouble 2 give (5 + 1 + 2) * 2 = 16 for fruit cards and 6
        // otherwise.
        float tTime = time + skillStateTimeUp;
        if (isFruit)
        {
            tTime += skillFruitTimeUp;
            tTime *= fruitTimeDouble;
        }

        bool ifHave = true;
        for (int i = 0; i < 4; i++)
        {
            // Only the first matching slot is stacked. Its timer is reset to the new time rather
            // than added to, and its value grows by num times the configured value, with
            // renewStateData getting only the amount added.
            if (handPack[i].id == id)
            {
                handPack[i].stateTimeBase = handPack[i].stateTimeNow = tTime;
                handPack[i].useEffect[0][2] += num * tools.cardConfig[id].effect[0][2];
                renewStateData(i, num * tools.cardConfig[id].effect[0][2]);
                handNode[i].GetComponent<card>().countNow.fillAmount = 0;
                ifHave = false;
                break;
            }
        }
        if (ifHave)
        {
            // A new copy starts at num times the configured value, replacing whatever card is in
            // handPos.
            card tCard = (card)tools.CopyObject(tools.cardConfig[id].copy());
            tCard.stateTimeBase = tCard.stateTimeNow = tTime;
            tCard.useEffect[0][2] = num * tools.cardConfig[id].effect[0][2];
            drawCard(tCard, handPos);
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Changes coin and the coin text. Type 0 spends only if coin covers num and returns false
    /// otherwise. Type 1 always adds. Type 2 subtracts but never goes below zero. Any other type
    /// returns false and changes nothing.
    /// </summary>
    public bool changeCoin(int type, int num)
    {
        // { "花", "赚", " 增加" }
        switch (type)
        {
            case 0:
                // Spending exactly what is held is allowed. The sound plays only for a non-zero
                // spend.
                if (coin >= num)
                {
                    coin -= num;
                    mainCoinNum.text = coin.ToString();
                    if (num != 0)
                    {
                        tools.playAudio("gold", false, 1);
                    }
                    return true;
                }
                else
                {
                    showSmallTips("零花钱不够了！");
                    return false;
                }
            case 1:
                coin += num;
                mainCoinNum.text = coin.ToString();
                tools.playAudio("gold", false, 1);
                return true;
            case 2:
                if (coin >= num)
                {
                    // Type 2 always succeeds. For example, coin 5 and num 8 set coin to 0.
                    coin -= num;
                    mainCoinNum.text = coin.ToString();
                    tools.playAudio("gold", false, 1);
                }
                else
                {
                    coin = 0;
                    mainCoinNum.text = coin.ToString();
                    tools.playAudio("gold", false, 1);
                }
                return true;
            default:
                return false;

        }
    }

    /// <summary>
    /// Lowers the step count and makes the right button usable again. The left button is hidden at
    /// 0, which is the only thing that stops the count going negative.
    /// </summary>
    public void stepLeft()
    {
        tools.playAudio("click", false, 1);
        stepNumNow--;
        stepNumText.text = stepNumNow.ToString();
        stepRightNode.GetComponent<Button>().interactable = true;
        stepRightNode.transform.Find("image").GetComponent<Image>().color = new Color(1, 1, 1, 1);
        if (stepNumNow == 0)
        {
            stepLeftNode.SetActive(false);
        }
    }

    /// <summary>
    /// Raises the step count and shows the left button. At stepNumHigh the right button is disabled
    /// and greyed out, which is what keeps the count at or below stepNumHigh.
    /// </summary>
    public void stepRight()
    {
        tools.playAudio("click", false, 1);
        stepNumNow++;
        stepNumText.text = stepNumNow.ToString();
        stepLeftNode.SetActive(true);
        if (stepNumNow == stepNumHigh)
        {
            stepRightNode.GetComponent<Button>().interactable = false;
            stepRightNode.transform.Find("image").GetComponent<Image>().color = new Color(0.8f, 0.8f, 0.8f, 0.5f);
        }
    }

    /// <summary>
    /// Ends the current stage. It resets the game speed, sends off the enemies, pays the reward,
    /// heals, and then starts either the win ending or the next building choice.
    /// </summary>
    public void endMission()
    {
        while (true)
        {
            // changeSpeed is called again and again until gameTimeScale reads 1, so the stage ends
            // at normal speed.
            changeSpeed();
            if (gameTimeScale == 1)
            {
                break;
            }
        }
        // Once for each won road, the enemies are sent off and cleared, the road's coins are paid,
        // then the end-of-stage heal is given. The extra heal is checked after the first one, so
        // it applies only if health is still at 50% or below.
        for (int i = 0; i < enemyNow.Count; i++)
        {
            // State -1 marks each enemy as gone, which the all-enemy targeting in attack skips.
            // Turning moveState off stops its movement while it is tweened off the left side over
            // 2 s.
            enemyNow[i].state = -1;
            enemyNow[i].moveState = false;
            enemyNow[i].transform.DOMoveX(-2000, 2);
        }
        changeCoin(1, missionRewardCoin);
        playerNow.changeBlood(1, skillEndRecover, -1);
        if ((float)playerNow.attr.bloodNow / playerNow.attr.bloodMax <= 0.5f)
        {
            playerNow.changeBlood(1, skillEnd50PRecover, -1);
        }
        // Street 3, road 5 is the last stage. The battle UI is hidden and the win ending starts
        // after 10 s. Any other stage stops the battle and opens the building choice after 4 s.
        if (streetNum == 3 && roadNum == 5)
        {
            battleState = false;
            startState = false;
            playerNow.moveState = false;
            renewData();
            nextCardNode.SetActive(false);
            changeTargetButton.SetActive(false);
            energyBarNode.SetActive(false);
            titleTipsNode.SetActive(false);
            cardsNode.SetActive(false);
            topNode.SetActive(false);
            playerNow.bloodBarNode.SetActive(false);
            playerNow.ignoreNode.SetActive(false);
            playerNow.transform.DOLocalMoveX(-200, 4);
            buildFNode.GetComponent<CanvasGroup>().DOFade(0, 4);
            buildBNode.GetComponent<CanvasGroup>().DOFade(0, 4);
            StartCoroutine(wait());
            IEnumerator wait()
            {
                yield return new WaitForSeconds(10);
                StartCoroutine(winEndingShow());
            }
        }
        else
        {
            startState = false;
            StartCoroutine(wait2());
            IEnumerator wait2()
            {
                yield return new WaitForSeconds(4);
                lastUp();
            }
        }
    }
}
