/*
 * Fills a skill card's data and UI from the template s. The description's {0} placeholder is
 * replaced with effect[1]. Any exception in the UI step, such as an unbound text field, an effect
 * array shorter than two, or a missing sprite, is swallowed, and the data fields stay set.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class skill : MonoBehaviour
{
    // 基础数据

    public int id;
    public int unlock;
    public string skillName;
    public string skillDes;
    public string skillImage;
    public int[] effect;

    // 静态数据

    public mainGame mg;

    // 物体

    public TextMeshProUGUI skillNameText;
    public TextMeshProUGUI skillDesText;
    public Image skillImageImage;

    public void initSkill(skill s, mainGame m)
    {
        mg = m;
        skillName = s.skillName;
        skillDes = s.skillDes;
        effect = s.effect;
        skillImage = s.skillImage;
        try
        {
            skillNameText.text = skillName;
            skillDesText.text = mg.tools.changeString(s.skillDes, new string[] { "{0}" }, new string[] { s.effect[1].ToString() });
            skillImageImage.sprite = mg.tools.skillImage.GetSprite(skillImage);
        }
        catch
        {

        }
    }
}
