/*
 * Moves an object straight down at a fixed speed per second while its falling flag is set.
 * CreateComponent adds it with that speed and leaves falling off.
 */
using UnityEngine;

public class Falling : MonoBehaviour {

    private float speed;

    private bool falling;



    public static Falling CreateComponent(GameObject obj, float speed)
    {
        Falling fall = obj.AddComponent<Falling>();

        fall.speed = speed;

        return fall;
    }

    public void SetFalling(bool falling)
    {
        this.falling = falling;
    }

    void Update()
    {
        if (falling)
        {
            transform.position += Vector3.down * speed * Time.deltaTime;
        }
    }
}
