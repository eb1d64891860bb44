/*
 * Holds one card's data on a MonoBehaviour and fills its on-screen parts from a template card.
 * initCard copies the template's fields, fills placeholders in the description through
 * mg.tools.changeString, picks the upgraded or base column of cost and effect, and sets the type
 * label, sprite and quality tint. copy fills useCostBase and useEffect with fresh
 * element-by-element copies of costBase and effect and returns the same instance, so later changes
 * to the use arrays leave the base arrays as they were.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class card:MonoBehaviour
{
    public int id;
    public int unlock;
    public int quality;
    public string image;
    public string cardName;
    public string cardDes;
    public int[] costBase;
    public int[] useCostBase;
    public int type;
    public int dept;
    public int dept2;
    /// <summary>
    /// Each row is one effect; initCard reads column 2 for a base card and column 3 for an upgraded
    /// one.
    /// </summary>
    public int[][] effect;
    public int[][] useEffect;

    public mainGame mg;
    public TextMeshProUGUI cardNameText;
    public TextMeshProUGUI cardDesText;
    public TextMeshProUGUI cardCostText;
    public TextMeshProUGUI cardTypeText;
    public Image cardImage;
    public GameObject costNode;
    public GameObject countNode;
    public Image countNow;
    public Image cardBackImage;
    public GameObject hideNode;
    public Image qualityImage;

    /// <summary>
    /// Selects the upgraded values: index 1 of costBase and column 3 of effect, instead of index 0
    /// and column 2.
    /// </summary>
    public bool haveUp;
    public float stateTimeBase;
    public float stateTimeNow;

    /// <summary>
    /// st becomes stateTimeBase. useCostBase and useEffect are not copied here.
    /// </summary>
    public void initCard(card c,mainGame m,float st = 0)
    {
        // costBase and effect are assigned by reference, so this card shares those arrays with c.
        mg = m;
        this.image = c.image;
        this.cardName = c.cardName;
        this.cardDes = c.cardDes;
        this.costBase = c.costBase;
        this.type = c.type;
        this.dept = c.dept;
        this.dept2 = c.dept2;
        this.haveUp = c.haveUp;
        this.effect = c.effect;
        quality = c.quality;
        this.stateTimeBase = st;
        // The first pass puts 0 in {s1}, {s2} and {db} and the chosen effect value in {t}; with
        // haveUp and effect[0] = {a,b,4,6}, {t} becomes 6. effect[0] must reach index 3 when
        // haveUp and index 2 otherwise.
        this.cardDesText.text = mg.tools.changeString(this.cardDes, new string[] { "{s1}", "{s2}", "{db}","{t}" }, new string[] { "0", "0", "0",haveUp? this.effect[0][3].ToString():this.effect[0][2].ToString()});
        if (haveUp)
        {
            this.cardNameText.text = this.cardName+"+";
            this.cardCostText.text = this.costBase[1].ToString();
            // With one effect row, {0}, {atk} and {def} all get the same value; with two or more,
            // {1} takes the second row's value and later rows are not shown.
            if(this.effect.Length==1)
                this.cardDesText.text = mg.tools.changeString(this.cardDesText.text, new string[] { "{0}", "{atk}", "{def}" }, new string[] { this.effect[0][3].ToString(), (this.effect[0][3]).ToString(), (this.effect[0][3]).ToString()});
            if(this.effect.Length>=2)
                this.cardDesText.text = mg.tools.changeString(this.cardDesText.text, new string[] { "{0}","{atk}", "{def}", "{1}" }, new string[] { this.effect[0][3].ToString(), (this.effect[0][3]).ToString(), (this.effect[0][3]).ToString(),this.effect[1][3].ToString()});
        }else
        {
            this.cardNameText.text = this.cardName;
            this.cardCostText.text = this.costBase[0].ToString();
            if (this.effect.Length == 1)
                this.cardDesText.text = mg.tools.changeString(this.cardDesText.text, new string[] { "{0}", "{atk}", "{def}" }, new string[] { this.effect[0][2].ToString(), (this.effect[0][2]).ToString(), (this.effect[0][2]).ToString() });
            if (this.effect.Length >= 2)
                this.cardDesText.text = mg.tools.changeString(this.cardDesText.text, new string[] { "{0}", "{atk}", "{def}", "{1}" }, new string[] { this.effect[0][2].ToString(), (this.effect[0][2]).ToString(), (this.effect[0][2]).ToString(), this.effect[1][2].ToString() });
        }
        // Type 0 labels an item with a subcategory from dept, type 1 is a status card that swaps
        // the cost display for a counter, and type -1 is a worry card that turns on hideNode;
        // other values leave the label text as it was.
        if (type==0)
        {
            switch(dept)
            {
                case 0:this.cardTypeText.text = "物品";break;
                case 1: this.cardTypeText.text = "物品-球类"; break;
                case 2: this.cardTypeText.text = "物品-蔬菜"; break;
                case 3: this.cardTypeText.text = "物品-水果"; break;
                case 4: this.cardTypeText.text = "物品-玩具"; break;
                    case 5: this.cardTypeText.text = "物品-动物"; break;
                case 6: this.cardTypeText.text = "物品-垃圾食品"; break;
                case 7: this.cardTypeText.text = "物品-全部属性"; break;
            }
        }else if(type==1)
        {
            this.cardTypeText.text = "状态";
            costNode.SetActive(false);
            countNode.SetActive(true);
        }
        else if(type==-1)
        {
            this.cardTypeText.text = "烦恼";
            hideNode.SetActive(true);
        }
        cardImage.sprite = mg.tools.cardImage.GetSprite(image);
        // Qualities -1 to 2 pick a tint with alpha 180/255; other values keep the image's current
        // color.
        switch(quality)
        {
            case -1: this.qualityImage.color = new Color(0, 0, 0, 180f / 255); break;
            case 0:this.qualityImage.color= new Color(0, 0, 180f / 255, 180f / 255);break;
            case 1: this.qualityImage.color = new Color(180f / 255, 0, 100f / 255, 180f / 255); break;
            case 2: this.qualityImage.color = new Color(180f / 255, 100f / 255, 0, 180f / 255); break;
        }
    }

    public card copy()
    {
        // Builds fresh arrays on each call, so repeated calls replace earlier use values.
        useCostBase = new int[costBase.Length];
        for (int i = 0; i < costBase.Length; i++)
            useCostBase[i] = costBase[i];

        useEffect = new int[effect.Length][];
        for(int i=0;i<effect.Length;i++)
        {
            useEffect[i] = new int[effect[i].Length];
            for(int j=0;j<effect[i].Length;j++)
                useEffect[i][j] = effect[i][j];
        }
        return this;
    }

}
