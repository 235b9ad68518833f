using UnityEngine;

// Turns the shop's pet preview about its vertical axis: by itself while enabled, and when dragged.
public class rotateAction : MonoBehaviour
{
    public float speed = 30;

    void Update()
    {
        Rotate(speed * Time.deltaTime);
    }

    public void Rotate(float angle)
    {
        transform.Rotate(0, angle, 0);
    }
}
