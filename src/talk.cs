/*
 * Holds one dialogue line; player.showTalk reads talkString entries by id.
 */
using UnityEngine;

public class talk : MonoBehaviour
{
    public int id;
    public string talkString;
}
