/*
 * Animates the player's skin model, which sits under the object holding the Rigidbody: each frame
 * it eases the model's yaw toward a facing chosen from horizontal velocity, and it exposes
 * one-shot animator states, sounds and wing animations that other components trigger.
 */
using UnityEngine;

public class PlayerModel : MonoBehaviour {


    private Animator leftWingAnimator;

    private Animator rightWingAnimator;


    private Rigidbody rigidBody;

    private Animator animator;

    private float yVelocity;

    private float xVelocity;



	// Use this for initialization
	void Start () {

        animator = GetComponent<Animator>();

        // The Rigidbody lives on the parent, so this needs the model parented first, as LoadSkin
        // does before this Start runs.
        rigidBody = transform.parent.GetComponent<Rigidbody>();

	}
	
	// Update is called once per frame
	void Update () {
       
        xVelocity = rigidBody.velocity.x;

        float yAngle = 180;

        // Targets are 180 when still, 225 moving left and 125 moving right; SmoothDampAngle eases
        // toward them over about 0.1 s using yVelocity as its running speed.
        if (xVelocity < 0)
        {
            yAngle = 180 + 45;
        }
        else if (xVelocity > 0)
        {
            yAngle = 180 - 55;
        }

        float angle = Mathf.SmoothDampAngle(transform.eulerAngles.y, yAngle, ref yVelocity, 0.1f);


        transform.eulerAngles = new Vector3(transform.eulerAngles.x, angle, transform.eulerAngles.z);
    }


    public void Flip()
    {
        SoundManager.PlayRandomSound("Flip_V1", "Flip_V2");

        animator.Play("Flip");
    }

    public void Jump()
    {
        animator.Play("Land");
    }

    public void SuperJump()
    {
        if (Singleton<PlayerSession>.Instance.Info.skin == 9)
        {
            SoundManager.PlayTrumpWord("China");
        }
        else
        {
            SoundManager.PlayRandomTrumpWord("Great", "Amazing", "Tremendous");
        }

        animator.Play("Land");



        // After 0.2 s, Spin replaces the jump only if the body is still rising and the animator
        // has reached the JumpUp state.
        StartCoroutine(CoroutineUtils.DelaySeconds(() =>
        {
            if (rigidBody.velocity.y > 0)
            {
                if (animator.GetCurrentAnimatorStateInfo(0).IsName("JumpUp"))
                {
                    Spin();
                }
            }
        }, 0.2f));

    }

    public void Spin()
    {
       animator.Play("Spin");
    }

    public void Abduction()
    {
        animator.Play("Abduction");
    }

    public void Hit()
    {
        animator.Play("Hit");
    }

    public void HitDeath()
    {
        SoundManager.PlaySound("CandidateExplosion");

        animator.Play("HitCandidate");
    }



    public void StartFlight()
    {
        SoundManager.PlaySound("EagleMode");

        StartCoroutine(CoroutineUtils.DelaySeconds(() => 
        {
            SoundManager.PlayTrumpWord("Yuge_V4_Largest");
        }, 0.2f));


        // The Flying bool is set besides playing the state, and EndFlight clears it to leave
        // flight.
        animator.SetBool("Flying", true);

        animator.Play("Flying");


        OpenWings();
    }

    public void EndFlight()
    {
        animator.SetBool("Flying", false);

        CloseWings();
    }



    public void InitWings(GameObject wingsPrefab)
    {
        GameObject wing = (GameObject)Instantiate(wingsPrefab, new Vector3(-1.05f, -2.25f, -1.55f), wingsPrefab.transform.rotation);

        wing.transform.SetParent(transform);

        // GameObject.Find searches the whole scene by name and returns one match, not necessarily
        // one under the wing just created.
        leftWingAnimator = GameObject.Find("Wing_Left").GetComponent<Animator>();

        rightWingAnimator = GameObject.Find("Wing_Right").GetComponent<Animator>();
    }

    private void OpenWings()
    {
        leftWingAnimator.Play("Fly");

        rightWingAnimator.Play("Fly");
    
    }

    private void CloseWings()
    {
        leftWingAnimator.Play("CloseWing");

        rightWingAnimator.Play("CloseWing");
    }
}
