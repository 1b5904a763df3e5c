using UnityEngine;
using UEx;

public class CameraFollow : MonoBehaviour {

    private Transform player;


    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").transform;
    }

    // The camera only rises: a player that falls below the screen is ended by BottomBoundings.
    void LateUpdate()
    {
        if (player.position.y > transform.position.y)
        {
            transform.position = transform.position.WithY(player.position.y);
        }
    }
}
