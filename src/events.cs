/*
 * Data for one event: name, image key, choice count, effect text, and cost and effect arrays.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class events : MonoBehaviour
{
    public int id;
    public string eventName;
    public string eventImage;
    public int chooseNum;
    public string effectDes;
    public int[] cost;
    public int[] effect;
}
