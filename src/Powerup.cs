/*
 * Destroys the powerup's object when notified that it is out of bounds.
 */
using UnityEngine;

public class Powerup : MonoBehaviour, BottomBoundings.Listener {


    public void OnOutOfBounds()
    {
        Destroy(gameObject);
    }
}
