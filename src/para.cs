/*
 * Flies the object from pointA toward pointB on an arc lasting mainGame's flyTime, turning it half
 * a turn, then destroys it. startPara must run first to arm the countdown that Update uses.
 */
using DG.Tweening;
using UnityEngine;

public class para : MonoBehaviour
{
    public Transform pointA;
    public Transform pointB;
    

    private Vector3 speed;

    public float g = -10f; // 重力加速度

    private Vector3 Gravity;

    private bool startState;
    private float ySpeed;
    private float xSpeed;

    private float hTime;

    private int k;

    private mainGame mg;
    private player caster;

    public void startPara(Transform pa, Transform pb, mainGame m, player c) {
        pointA = pa;
        pointB = pb;
        transform.position = pointA.position;
        hTime = m.flyTime;
        mg = m;
        caster = c;
        if(pointA.position.x >= pointB.position.x) {
            k = -1;
        } else {
            k = 1;
        }
        
        transform.DOLocalRotateQuaternion(Quaternion.Euler(0, 0, 180), hTime);
        startState = true;
    }

    void Update() {
        if (startState) {
            // Dividing the remaining distance by the remaining time lands x on pointB as hTime
            // reaches zero.
            xSpeed = Mathf.Abs(pointB.position.x - transform.position.x) / hTime;
            // With flyTime 1, ySpeed goes from 1500 to 0 at halfway to -1500 at the end, so the
            // path rises, then falls.
            ySpeed = (hTime - mg.flyTime / 2)*3000;
            transform.position = new Vector2(transform.position.x + k * xSpeed * Time.deltaTime, transform.position.y + ySpeed * Time.deltaTime);

            hTime -= Time.deltaTime;

            if(hTime <= 0) {
                startState = false;
                Destroy(gameObject);
            }
        }
    }
}
