/*
 * Data for one guide step: dialog, attached UI name, position, size, next value, talk position,
 * button text and effect.
 */
using UnityEngine;

public class guide 
{
    public int id;
    public string dialog;
    public string attachUI;
    public int[] pos;
    public int[] size;
    public int next;
    public int[] talkPos;
    public string talkButtonText;
    public string effect;
}
