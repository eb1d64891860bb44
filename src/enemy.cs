/*
 * Drives one enemy in a fight: it builds its stats from a template, applies the template's effect
 * codes once on activation, and each frame runs timed effects and its own attack cycle. initEnemy
 * scales health and attack from mg.streetNum and mg's step values. activeEnemy applies one-shot
 * codes at once to all enemies, the player or mg, and adds timed codes to this enemy's timer
 * fields, which Update then advances. Attacks spawn a bullet and apply damage to mg.playerNow
 * after mg.flyTime through the go coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class enemy : player
{
    public int type;
    public string skillDes;
    public int[][] effect;
    public string face;
    public string goods;
    /// <summary>
    /// Part of the attack-interval divisor; effect code 0 raises it on every enemy by
    /// effect[i][1]/100, so 25 adds 0.25.
    /// </summary>
    public float attackSpeedUp=1;

    //生效用时间,敌人共享，不做局部处理
    public float attackDoubleSch;
    /// <summary>
    /// For each timed effect the Time field is the period in seconds, summed over matching effect
    /// rows, and the Sch field counts up to it; a period of 0 leaves that effect off.
    /// </summary>
    public float attackDoubleTime;
    public bool attackDoubleState;

    public float clearArmorTime;
    public float clearArmorSch;

    public float recoverTime;
    public int recoverRatio;
    public float recoverSch;

    public float ignoreAddTime;
    public int ignoreAddNum;
    public float ignoreAddSch;

    public float minEnergyTime;
    public int minEnergyNum;
    public float minEnergySch;

    public float giveWorryTime;
    public int giveWorryNum;
    public float giveWorrySch;

    public float giveHeavyTime;
    public int giveHeavyNum;
    public float giveHeavySch;

    /// <summary>
    /// Extra speed bonus set by effect code 24; Update scales it by the horizontal positions of the
    /// player and the enemy group.
    /// </summary>
    public float attackSpeedMoveUp;

    public int index;

    private float schAttack;
    /// <summary>
    /// Seconds between attacks: attr.attackSpeed divided by the summed speed bonuses, so a larger
    /// divisor means faster attacks.
    /// </summary>
    public float trueAttackSpeed;

    /// <summary>
    /// ee supplies the template. attr comes from a copy made by CopyObject, and the other fields
    /// are read from ee directly.
    /// </summary>
    public void initEnemy(enemy ee,mainGame m,int ind)
    {
        initObject();
        mg = m;
        enemy e = (enemy)mg.tools.CopyObject(ee);
        this.attr = e.attr;
        this.type = ee.type;
        // Random.Range with ints excludes 6, so attackSpeed is one of 4, 8, 12, 16 or 20.
        this.attr.attackSpeed = Random.Range(1, 6)*4;
        switch (this.type)
        {
            case 0:case -1:
                // Types 0 and -1 start at 10 health and type 1 at 20, raised by half per street
                // past the first: streetNum 3 gives 10*(1+2*0.5) = 20. Attack is attackSpeed/4*2-1
                // plus mg.stepAttack, so attackSpeed 8 gives 3 before stepAttack, and type 1
                // doubles the sum. Other types keep the copied bloodMax and attackBase.
                this.attr.bloodMax = (int)(10 * (1+(mg.streetNum-1)*0.5f));
                this.attr.attackBase =(int)(attr.attackSpeed / 4 * 2 - 1)+mg.stepAttack;break;
            case 1:
                this.attr.bloodMax = (int)(20 * (1 + (mg.streetNum - 1) * 0.5f));
                this.attr.attackBase = ((int)(attr.attackSpeed / 4 * 2 - 1) + mg.stepAttack)*2;break;
        }
        // Adds bloodMax times stepBlood, cast to int, so 20 with a stepBlood of 1 becomes 40;
        // health then starts full.
        this.attr.bloodMax += (int)(this.attr.bloodMax * mg.stepBlood);
        this.attr.bloodNow = this.attr.bloodMax;
        this.isSelf = false;
        cdNode.SetActive(true);
        bloodNumText.text = this.attr.bloodNow.ToString();
        bloodBar.fillAmount = (float)this.attr.bloodNow / this.attr.bloodMax;
        armorBar.GetComponent<RectTransform>().anchoredPosition = new Vector2(65,0);
        nameNode.text = e.playerName;
        // Starting interval without the position bonus, which Update adds each active frame;
        // attackSpeed 8 with attackSpeedUp 1 and stepAttackSpeed 0 gives 8 seconds.
        trueAttackSpeed = this.attr.attackSpeed / (attackSpeedUp+mg.stepAttackSpeed);
        this.face = ee.face;
        this.goods = ee.goods;
        this.effect = ee.effect;
        this.index = ind;
        this.id = ee.id;
        playerName = ee.playerName;
        this.skillDes = ee.skillDes;
        attackText.text = this.attr.attackBase.ToString();
        faceImage.sprite = mg.tools.faceImage.GetSprite(face);
        weaponImage.gameObject.SetActive(true);
        weaponImage.sprite = mg.tools.weaponImage.GetSprite(this.goods);

        //boss战特殊
        switch (this.type)
        {
            // Type -1 is drawn at 0.8 scale and type 1 at 1.2; other types keep their current
            // scale.
            case -1:this.transform.localScale =new Vector2(0.8f, 0.8f);break;
            case 1: this.transform.localScale = new Vector2(1.2f, 1.2f); break;
        }

        changeIgnore(mg.stepIgnore);
    }

    //启用角色
    public void activeEnemy()
    {
        // A click shows this enemy's details by index unless its state is -1.
        this.transform.Find("player").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            if(state!=-1)
            { 
            mg.tools.playAudio("click", false, 1f);
            mg.showEnemyMessage(index);
            }
        });
        // Each row holds a code in column 0 and arguments in columns 1 and 2. Codes that touch all
        // enemies loop over mg.enemyNow up to mg.enemyNum, so those enemies must already be set
        // up. Timed codes 2, 3, 4, 6, 8, 13 and 21 only add to this enemy's fields, and unknown
        // codes do nothing.
        for(int i=0;i<effect.Length;i++)
        {
            switch (effect[i][0])
            {
                case -1: showTalk(36,2,1); break;
                case 0: for(int j=0;j<mg.enemyNum;j++)
                        mg.enemyNow[j].attackSpeedUp += effect[i][1] / 100f;
                    showTalk(0, 2, 1); break;
                case 1:
                    for (int j = 0; j < mg.enemyNum; j++)
                    { mg.enemyNow[j].attr.attackBase += effect[i][1];
                        mg.enemyNow[j].attackText.text = mg.enemyNow[j].attr.attackBase.ToString();
                    }
                    showTalk(1, 2, 1); break;
                case 2: attackDoubleTime += effect[i][1]; break;
                case 3: clearArmorTime += effect[i][1]; break;
                case 4: recoverTime += effect[i][1];recoverRatio += effect[i][2]; break;
                case 5: for (int j = 0; j < mg.enemyNum; j++)
                        mg.enemyNow[j].changeIgnore(effect[i][1]);
                    showTalk(5, 2, 1); break;
                case 6: ignoreAddTime += effect[i][1];
                    ignoreAddNum +=effect[i][2];
                    break;
                case 7: for (int j = 0; j < mg.enemyNum; j++)
                    { mg.enemyNow[j].changeBlood(4, effect[i][1], -1);
                        mg.enemyNow[j].changeBlood(1, effect[i][1], -1);
                    }
                    showTalk(7, 2, 1); break;
                case 8: minEnergyTime += effect[i][1];
                    minEnergyNum +=effect[i][2];
                    break;
                case 9: mg.longEnergyChange += effect[i][1];
                        mg.setHandCost();
                    showTalk(9,2,1);break;
                case 10:mg.energyMaxChange -= effect[i][1];
                    showTalk(10,2,1);break;
                case 11:mg.energyMoveSpeed -= effect[i][1]/100f;
                    showTalk(11, 2, 1); break;
                case 12:mg.badCostDouble +=effect[i][1];
                    showTalk(12, 2, 1); break;
                case 13: giveWorryTime += effect[i][1];//给牌
                    giveWorryNum +=effect[i][2];
                    break;
                case 14:for(int j=0;j<effect[i][1];j++)
                    { card cc = (card)mg.tools.CopyObject(mg.tools.cardConfig[mg.tools.constConfig[0].randWorryPool[Random.Range(0, mg.tools.constConfig[0].randWorryPool.Length)]].copy());
                     mg.fightPack.Add(cc);
                    }
                    mg.fightPack = mg.tools.RandomSortList(mg.fightPack);
                    mg.renewNextCard();
                    showTalk(14, 2, 1);break;
                case 15: mg.badCostChange += effect[i][1];//烦恼牌费用
                    showTalk(15, 2, 1); break;
                case 16: mg.armorChange -=effect[i][1];//减护盾
                    showTalk(16, 2, 1); break;
                case 17: mg.damageChange -= effect[i][1];//减伤害
                    showTalk(17, 2, 1); break;
                case 18: mg.playerNow.getArmorMax = effect[i][1];//增护盾上限
                    showTalk(18, 2, 1); break;
                case 19: mg.playerNow.giveDamageMax = effect[i][1];//增伤害上限
                    showTalk(19, 2, 1); break;
                case 20: for(int j=0;j<effect[i][1];j++)
                    { card cc = (card)mg.tools.CopyObject(mg.tools.cardConfig[29999].copy());
                     mg.fightPack.Add(cc);
                    }
                    mg.fightPack = mg.tools.RandomSortList<card>(mg.fightPack);
                    mg.renewNextCard();break;
                case 21:    giveHeavyTime += effect[i][1];//给沉重
                    giveHeavyNum += effect[i][2];
                    break;
                case 22: mg.enemysTrans.transform.DOLocalMoveX(-150, 0.3f);showTalk(22, 2, 1); break;
                case 23: mg.speedMoveSpeed -= effect[i][1] / 100f; showTalk(23, 2, 1); break;
                case 24: for (int j = 0; j < mg.enemyNum; j++)
                        mg.enemyNow[j].attackSpeedMoveUp += effect[i][1] / 100f;
                    showTalk(24, 2, 1); break;
                case 25: mg.energyRunSpeed += effect[i][1] / 100f;showTalk(25, 2, 1);break;
            }
        }
    }

    //敌人生效物理时间
    void Update()
    {
        // All timers and the attack cycle pause while moveState is false or the player's state is
        // -1; no time builds up meanwhile.
        if(moveState&&mg.playerNow.state!=-1)//是否已经开始移动
        {
            if(attackDoubleTime>0)
            {
                attackDoubleSch += Time.deltaTime;
                // Each timer resets to 0 instead of subtracting its period, so the overshoot in
                // the firing frame is dropped.
                if(attackDoubleSch>=attackDoubleTime) 
                {
                        attackDoubleSch = 0;
                    for (int i = 0; i < mg.enemyNum; i++)
                    {
                            // Sets the flag on every enemy and shows doubled attack; each enemy
                            // clears its own flag on its next attack.
                            mg.enemyNow[i].attackDoubleState = true;
                            mg.enemyNow[i].attackText.text = (mg.enemyNow[i].attr.attackBase * 2).ToString();
                    }
                        showTalk(2, 2, 1);}
            }
            if (clearArmorTime>0)
            {
                clearArmorSch += Time.deltaTime;
                if (clearArmorSch >= clearArmorTime)
                { 
                    clearArmorSch = 0;
                    // Passes half the player's armor to changeBlood with mode 3, rounded by
                    // Mathf.Round, which sends .5 to the even number: 5 armor gives 2 and 7 gives
                    // 4.
                    mg.playerNow.changeBlood(3, (int)Mathf.Round(mg.playerNow.attr.armorNow/2f), -1);
                    showTalk(3, 2, 1);
                }
            }
            if (recoverTime>0)
            {
                recoverSch += Time.deltaTime;
                if (recoverSch >= recoverTime)
                {
                    recoverSch = 0;
                    for (int i = 0; i < mg.enemyNum; i++)
                        mg.enemyNow[i].changeBlood(1, (int)recoverRatio, -1);
                    showTalk(4, 2, 1);
                }
            }
            if (ignoreAddTime>0)
            {
                ignoreAddSch += Time.deltaTime;
                if (ignoreAddSch >= ignoreAddTime)
                {
                    ignoreAddSch = 0;
                    for (int i = 0; i < mg.enemyNum; i++)
                        mg.enemyNow[i].changeIgnore(ignoreAddNum);
                    showTalk(6, 2, 1);
                }
            }
            if (minEnergyTime>0)
            {
                minEnergySch += Time.deltaTime;
                if (minEnergySch >= minEnergyTime)
                {
                    minEnergySch = 0;
                    mg.changeEnergy(2, minEnergyNum);
                    showTalk(8, 2, 1);
                }
            }
            if (giveWorryTime>0)
            {
                    giveWorrySch += Time.deltaTime;
                    if (giveWorrySch >= giveWorryTime)
                    {
                        giveWorrySch = 0;
                    for(int i=0;i<giveWorryNum;i++)
                    { card cc = (card)mg.tools.CopyObject(mg.tools.cardConfig[mg.tools.constConfig[0].randWorryPool[Random.Range(0, mg.tools.constConfig[0].randWorryPool.Length)]].copy());
                         mg.fightPack.Add(cc);
                        }
                        mg.fightPack = mg.tools.RandomSortList(mg.fightPack);
                        mg.renewNextCard();
                        showTalk(13, 2, 1);
                    }
            }
            if (giveHeavyTime>0)
            {
                giveHeavySch += Time.deltaTime;
                if (giveHeavySch >= giveHeavyTime)
                {
                    giveHeavySch = 0;
                    for (int i = 0; i < giveHeavyNum; i++)
                    {
                        card cc = (card)mg.tools.CopyObject(mg.tools.cardConfig[29999].copy());
                        mg.fightPack.Add(cc);
                    }
                    mg.fightPack = mg.tools.RandomSortList(mg.fightPack);
                    mg.renewNextCard();
                }
            }
            
            // The position bonus scales attackSpeedMoveUp by (900 - playerX + enemiesX)/900 from
            // the anchored positions: attackSpeed 8, bonuses 1 and 0, attackSpeedMoveUp 0.5,
            // playerX 450 and enemiesX 0 give 8/(1+0.5*0.5) = 6.4 seconds.
            trueAttackSpeed = attr.attackSpeed / (attackSpeedUp+mg.stepAttackSpeed+attackSpeedMoveUp*((900-mg.playerNow.GetComponent<RectTransform>().anchoredPosition.x+mg.enemysTrans.GetComponent<RectTransform>().anchoredPosition.x)/900));
            if (attackCantTime <=0)
            {
                // The check comes before this frame's time is added, so the attack fires on the
                // frame after schAttack passes the interval.
                if (schAttack >= trueAttackSpeed)
                {
                    schAttack = 0;//攻击
                    GameObject bullet = mg.tools.setAObject(mg.tools.loadPrefab("bullet"), transform, new Vector2(0, 0));
                    bullet.GetComponent<Image>().sprite = mg.tools.cardImage.GetSprite(goods);
                    bullet.GetComponent<para>().startPara(transform, mg.playerNow.transform, mg,this);
                    // A pending double is used up here: the damage is doubled once and the shown
                    // attack returns to attackBase.
                    int trueA = attr.attackBase;
                    if(attackDoubleState)
                    {
                        attackDoubleState = false;
                        attackText.text = attr.attackBase.ToString();
                        trueA=trueA * 2;
                    }
                    // Damage comes from go after mg.flyTime, apart from the bullet object.
                    StartCoroutine(go(mg.flyTime,trueA));
                }
                schAttack += Time.deltaTime;
                cdBar.fillAmount = schAttack / trueAttackSpeed;
            }else
            {
                // While attackCantTime is positive the attack cycle is frozen; it counts down and
                // is clamped at 0.
                attackCantTime -= Time.deltaTime;
                if (attackCantTime < 0)
                    attackCantTime = 0;
            }
        }
    }

    /// <summary>
    /// Waits t seconds, then calls changeBlood mode 0 on mg.playerNow with trueA; as a coroutine of
    /// this enemy it stops if the enemy's GameObject is deactivated or destroyed first.
    /// </summary>
    IEnumerator go(float t,int trueA)
    {
        yield return new WaitForSeconds(t);
        mg.playerNow.changeBlood(0, trueA, -1);
    }
}
