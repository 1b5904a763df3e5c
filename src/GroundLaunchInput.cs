/*
 * Launches the Player-tagged object toward the Platform-tagged object when the first touch ends,
 * by adding an impulse along that direction with its vertical part set to 10, then notifying the
 * player's Listener.
 */
using UnityEngine;
using UEx;

public class GroundLaunchInput : MonoBehaviour {

    /// <summary>
    /// Implemented on the player object and called right after each launch impulse.
    /// </summary>
    public interface Listener
    {
        void OnGroundLaunch();
    }


    private Transform player;


    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").transform;
    }

	// Update is called once per frame
	void Update () {
	    if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                GroundLaunch();
            }
        }
	}

    void GroundLaunch()
    {
        Transform platform = GameObject.FindGameObjectWithTag("Platform").transform;

        if (platform.childCount == 0)
        {
            return;
        }

        // Get direction from player to platform

        Vector3 direction = platform.position - player.position;

        Rigidbody rigidBody = player.GetComponent<Rigidbody>();

        rigidBody.AddForce(direction.WithY(10), ForceMode.Impulse);

        player.GetComponent<Listener>().OnGroundLaunch();

    }



}
