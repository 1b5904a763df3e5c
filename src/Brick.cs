using UnityEngine;

public class Brick : MonoBehaviour {

    public bool hit;


    // The brick's own Rigidbody gets the collision, so it is handed on to its platform.
    void OnCollisionEnter(Collision collision)
    {
        hit = true;

        GetComponentInParent<Platform>().OnCollisionEnter(collision);
    }
}
