/*
 * Drives the player's reactions to the game: it loads the chosen skin as a child model, toggles
 * the FlightMode component and its particle effects on mode-change events, and routes bounces,
 * enemy hits, abduction and falling out of bounds into model animations, impulses and a death
 * event. The PlayerModel built here is shared with FlightMode. Abduction and out-of-bounds both
 * end in Death, whose guard lets only the first call raise PlayerDeathEvent.
 */
using UnityEngine;
using System.Collections;
using BRIREVAN.Events;

public class PlayerComponent : MonoBehaviour , BottomBoundings.Listener, AlienComponent.Abductable, EnemyComponent.Hittable, GroundLaunchInput.Listener, Platform.Bounceable {


    public GameObject wingsPrefab;

    public PlayerModel playerModel;

    public ParticleSystem flyingTrailFx;

    public ParticleSystem flyingAuraFx;


    private Rigidbody rigidBody;

    private FlightMode flightMode;

    private bool isDead;





	// Use this for initialization
	void Start () {
        // LoadSkin writes the model into flightMode, so flightMode must be fetched first, and
        // InitWings must follow LoadSkin because LoadSkin replaces playerModel.
        flightMode = GetComponent<FlightMode>();

        flightMode.enabled = false;

        rigidBody = GetComponent<Rigidbody>();

        EventManager.Instance.AddListener<ModeChangeEvent>(OnModeChange);

        LoadSkin();


        playerModel.InitWings(wingsPrefab);
    }

    void FixedUpdate()
    {
        // Collisions between layers 8 and 9 are ignored while rising and restored when falling or
        // still, re-evaluated every physics step.
        Physics.IgnoreLayerCollision(8, 9, rigidBody.velocity.y > 0);
    }


	// Update is called once per frame
	void Update () {
	
	}



    void OnDestroy()
    {
        EventManager.Instance.RemoveListener<ModeChangeEvent>(OnModeChange);
    }

    private void LoadSkin()
    {
        string resource = Singleton<PlayerSession>.Instance.Info.skinPrefab;

        GameObject skinPrefab = Instantiate(Resources.Load(resource, typeof(GameObject))) as GameObject;

        playerModel = skinPrefab.AddComponent<PlayerModel>();

        flightMode.playerModel = playerModel;

        skinPrefab.transform.SetParent(transform, false);

        skinPrefab.transform.localPosition = new Vector3(0, 0, -1.7f);

        skinPrefab.transform.eulerAngles = new Vector3(10, 180, 0);
    }





    public void OnGroundLaunch()
    {
        playerModel.Jump();
    }

    public void OnPlatformBounce()
    {
        playerModel.Jump();
    }

    public void OnPlatformSuperBounce()
    {

        flyingTrailFx.Play();

        StartCoroutine(MonitorSuperBounceTrail());

        playerModel.SuperJump();
    }
  


    /// <summary>
    /// Started on a super bounce: after 0.2 s it aims the trail along the velocity each frame,
    /// tracks the highest vertical speed seen, and sums time spent below that peak; once that total
    /// passes 0.2 s outside flight mode the trail stops, which ends the loop. The sum is never
    /// reset, so separate slowdowns add up.
    /// </summary>
    private IEnumerator MonitorSuperBounceTrail()
    {
        yield return new WaitForSeconds(0.2f);

        // Don't stop effect if player is still going up

        float yVelo = rigidBody.velocity.y;

        float delta = 0;

        while (flyingTrailFx.isPlaying)
        {
            flyingTrailFx.transform.forward = rigidBody.velocity;

            yVelo = Mathf.Max(rigidBody.velocity.y, yVelo);

            if (rigidBody.velocity.y < yVelo)
            { 
                delta += Time.deltaTime; 
            }

            if (delta > 0.2 && !flightMode.enabled)
            {
                flyingTrailFx.Stop();
            }


            yield return null;
        }
    }





    void OnCollisionEnter(Collision collision)
    {
        GameObject obj = collision.collider.gameObject;

        // The flip plays only on upward contact with a wall while not flying.
        if (obj.layer == LayerMask.NameToLayer("Wall") && !flightMode.enabled)
        {
            if (rigidBody.velocity.y > 0)
            {
               playerModel.Flip();
            }
        }
    }






    public void OnEnemyHit(EnemyComponent enemy)
    {
        // Stop flight mode if applicable

        if (flightMode.enabled)
        {
            flightMode.StopFlight();
        }

        SectionLoader.DestoryOffscreenEnemies();


        // A boss hit is fatal: collisions switch off 0.1 s later and the death animation plays,
        // while other skins only play the hit animation.
        if (enemy.skinType == TmxEnemy.TmxSkinType.BOSS)
        {
            StartCoroutine(DisableCollisions());

            playerModel.HitDeath();
        }
        else
        {
            playerModel.Hit();
        }
    }

    public void OnBounceOffEnemy(EnemyComponent enemy)
    {
        // While flying, touching an enemy counts as a hit rather than a bounce.
        if (flightMode.enabled)
        {
            OnEnemyHit(enemy);
            return;
        }

        SectionLoader.DestoryOffscreenEnemies();

        // Lightl bounce to slow player down

        playerModel.Jump();

        rigidBody.AddForce(new Vector3(0, 10, 0), ForceMode.Impulse);
    }




    public void OnAbduction()
    {
        // Play animation here

        playerModel.Abduction();
        
    }


    public void OnAbducted()
    {
        Death();

        gameObject.SetActive(false);
    }


    public void OnOutOfBounds()
    {
        Death();

        // A kinematic body is no longer moved by forces or gravity after death.
        rigidBody.isKinematic = true;
    }



    private void Death()
    {
        // Needed for when player abducted, then falls out of bounds

        if (isDead)
        {
            return;
        }

        isDead = true;

        Debug.Log("player death", gameObject);

        EventManager.Instance.Raise(new PlayerDeathEvent());
    }





    private void OnModeChange(ModeChangeEvent e)
    {
        flightMode.enabled = e.GetMode() == Mode.FLYING;

        if (flightMode.enabled)
        {
            // Point the flying trail effect upwards

            flyingTrailFx.transform.forward = Vector3.up;

            flyingTrailFx.Play();
            flyingAuraFx.Play();
        }
        else
        {
            flyingTrailFx.Stop();
            flyingAuraFx.Stop();
        }
    }



    private IEnumerator DisableCollisions()
    {
        yield return new WaitForSeconds(0.1f);

        rigidBody.detectCollisions = false;
    }
}
