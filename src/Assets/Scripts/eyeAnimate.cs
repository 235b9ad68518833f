/*
 * Makes an eye blink by scaling its y and z axes by |cos| of a phase that counts down to -π, then
 * pausing one second. Linked peers share a random starting phase so both eyes blink together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class eyeAnimate : MonoBehaviour {
    float animateTime;
    Vector3 originScale;
    float waiteTime;
    public eyeAnimate peer;

    void Awake() {
        if (peer != null) {
            peer.peer = this;
        }
    }
	void Start () {
        this.originScale = this.transform.localScale;
        animateTime = Random.Range(0.0f, 1.0f);
        if (peer != null) {
            peer.animateTime = this.animateTime;
        }
    }
	
	void Update () {
        float speed = 5.0f;
        if (animateTime > -Mathf.PI) {
            animateTime -= Time.deltaTime * speed;
            // From phase 0, |cos| goes 1→0→1 by -π, which is one blink lasting π/5 ≈ 0.63 s at
            // speed 5.
            this.transform.localScale = new Vector3(originScale.x, Mathf.Abs(Mathf.Cos(animateTime)) * originScale.y, Mathf.Abs(Mathf.Cos(animateTime)) * originScale.z);
            waiteTime = 1.0f;
        }
        else if (waiteTime < 0) {
            animateTime = 0;
        } else {
            waiteTime -= Time.deltaTime;
        }
	}
    IEnumerator waite() {
        yield return new WaitForSeconds(1.0f);
        animateTime = 0;
    }
}
