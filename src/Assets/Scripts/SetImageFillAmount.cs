/*
 * Tweens an Image's fillAmount to amount in a coroutine that OnMsg starts, then sends FinishMsg
 * for the next action.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// Moves its Image's fillAmount from where it stands to amount over a short time.
public class SetImageFillAmount : ActionBase
{
    public float amount;
    public float duration = 0.5f;

    public override void OnMsg(string msg)
    {
        if (canDoAction(msg))
        {
            StartCoroutine(fill());
        }
    }

    IEnumerator fill()
    {
        Image image = GetComponent<Image>();
        // Speed is fixed from the starting gap: going from 0.2 to 0.8 over 0.5 s is 1.2 per
        // second.
        float speed = Mathf.Abs(amount - image.fillAmount) / duration;
        while (image.fillAmount != amount)
        {
            yield return null;
            image.fillAmount = Mathf.MoveTowards(image.fillAmount, amount, speed * Time.deltaTime);
        }
        SendMessage("OnMsg", FinishMsg, SendMessageOptions.DontRequireReceiver);
    }
}
