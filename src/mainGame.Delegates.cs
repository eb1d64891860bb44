/*
 * Declares parameterless, void-returning delegate types nested in the partial mainGame class,
 * usable as argument-free callbacks.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using Wind.Advertisements;

public partial class mainGame : MonoBehaviour {

    public delegate void adsCall();
    public delegate void adsCall2();

    public delegate void chooseDone();
    public delegate void showNext();

    public delegate void closeShop();
}
