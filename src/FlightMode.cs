/*
 * Runs the player's timed flight. Each enable after the player model is set turns gravity off and
 * starts a 7-second countdown, during which Update holds a fixed upward speed and steers sideways
 * toward the first touch. When the time runs out or StopFlight is called, gravity returns, the
 * model ends its flight and a jumping ModeChangeEvent is raised.
 */
using UnityEngine;
using BRIREVAN.Events;

public class FlightMode : MonoBehaviour {

    // Matches the HUD's flying countdown
    private const float DURATION = 7f;

    private const float RISE_SPEED = 10f;

    private const float SIDE_SPEED = 10f;


    public PlayerModel playerModel;


    private Rigidbody rigidBody;

    private float timeLeft;

    private bool flying;



    void OnEnable()
    {
        // Unity enables it once at load, before the player hands over its model
        if (playerModel == null)
        {
            return;
        }

        rigidBody = GetComponent<Rigidbody>();

        rigidBody.useGravity = false;

        timeLeft = DURATION;

        flying = true;

        playerModel.StartFlight();
    }

    void Update()
    {
        if (!flying)
        {
            return;
        }

        timeLeft -= Time.deltaTime;

        if (timeLeft <= 0)
        {
            StopFlight();
            return;
        }

        // Rise steadily, moving sideways toward a touch
        float xVelocity = 0;

        if (Input.touchCount > 0)
        {
            float targetX = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position).x;

            // Steering is five times the horizontal gap, capped at 10: a touch 1 unit to the right
            // gives 5, and one 3 units to the left gives -10.
            xVelocity = Mathf.Clamp((targetX - transform.position.x) * 5, -SIDE_SPEED, SIDE_SPEED);
        }

        rigidBody.velocity = new Vector3(xVelocity, RISE_SPEED, 0);
    }

    public void StopFlight()
    {
        // A second call does nothing, so the jumping event is raised only once per flight.
        if (!flying)
        {
            return;
        }

        flying = false;

        rigidBody.useGravity = true;

        playerModel.EndFlight();

        // Disables this component through PlayerComponent.OnModeChange
        EventManager.Instance.Raise(new ModeChangeEvent(Mode.JUMPING));
    }
}
