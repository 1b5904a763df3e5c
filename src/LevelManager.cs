/*
 * Runs one level: Start finds the Player, subscribes to the death, mode-change and start-game
 * events and loads the menu scene additively. A start event shows the HUD and switches to jumping
 * mode, a mode change swaps platform creation for flying items, and death stores the score and
 * coins and loads the game-over scene. The static retry flag outlives the scene, so a reload can
 * restart play.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using BRIREVAN.Events;

public class LevelManager : MonoBehaviour
{
	public PlatformCreator platformCreator;
	public ItemGenerator itemGenerator;
    public GameObject hud;
    public int Score { get; private set; }

    private Transform player;
    /// <summary>
    /// Static so the value set by a start event is still there after the level scene reloads, where
    /// OnLevelWasLoaded reads it.
    /// </summary>
    private static bool retry;

    // Use this for initialization
    void Start()
    {
        GameObject p = GameObject.FindGameObjectWithTag("Player");
        // Without a Player-tagged object nothing is subscribed and player stays null, so Update
        // never scores.
        if(p != null)
        {

			player = p.transform;
			EventManager.Instance.AddListener<PlayerDeathEvent>(OnPlayerDeath);
			EventManager.Instance.AddListener<ModeChangeEvent>(OnModeChange);
			EventManager.Instance.AddListener<StartGameEvent>(OnStartGameEvent);
            StartCoroutine(GameManager.LoadSceneAdditive("MenuScene", p));
        }
    }

    void Update()
    {
        if(player != null)
        {
            // Score only rises: ten points per world unit of peak height, truncated, so a height
            // of 3.47 gives 34.
            Score = (int) Mathf.Max(Score, player.transform.position.y*10.0f);

        }
    }
    void OnDestroy()
    {
		EventManager.Instance.RemoveListener<PlayerDeathEvent>(OnPlayerDeath);
		EventManager.Instance.RemoveListener<ModeChangeEvent>(OnModeChange);
		EventManager.Instance.RemoveListener<StartGameEvent>(OnStartGameEvent);
	}


    private void OnPlayerDeath(PlayerDeathEvent e)
    {
         GameOver();

    }
    private void OnModeChange(ModeChangeEvent e) {
        // Any mode other than JUMPING counts as flying.
        bool is_jumping = e.GetMode() == Mode.JUMPING;
        platformCreator.enabled = is_jumping;
        itemGenerator.SetIsFlying(!is_jumping);
    }  	

	private void OnStartGameEvent(StartGameEvent e) {
		retry = e.GetStartType() == StartType.RETRY;

        EventManager.Instance.Raise(new ModeChangeEvent(Mode.JUMPING));
        hud.SetActive(true);
		itemGenerator.enabled = true;

        // Only a fresh start narrows the camera aspect and builds the first platform; a retry
        // skips both.
        if (e.GetStartType() == StartType.START)
		{
            // On presque 9:16
			if (Camera.main.aspect > 0.6f) {
				Camera.main.aspect = 0.5625f;
			}
			platformCreator.CreatePlatform(e.GetStartSwipe());
		}
    } 
    private void GameOver()
    {
        platformCreator.enabled = false;
        Stages.Current().TopScore = Score;
        Singleton<PlayerSession>.Instance.Info.CurrencyTotal += GetCollectedCoinCount();
        SceneManager.LoadSceneAsync("GameOverScene", LoadSceneMode.Additive);
        hud.SetActive(false);
    }

    // En chargeant la scène additivement, Unity fait une vérification, 
    // voir https://docs.unity3d.com/Manual/RunningCodeAtLaunch.html
    // uniquement si aucune autre scène a été chargé juste avant.
    public IEnumerator OnLevelWasLoaded(int level)
    {
        // Only a retry restarts play: after the frame ends it raises a START event, which the
        // start handler treats as a fresh start.
        if (!retry){
            yield break;
        }else{
		    yield return new WaitForEndOfFrame();            
            EventManager.Instance.Raise(new StartGameEvent(StartType.START));
        }
    }

	public int GetCollectedCoinCount()
	{
		return player.gameObject.GetComponentInChildren<ItemDetector>().GetCoinCount();
	}

	public static void DisplayPowerupTutorial()
	{
		SceneManager.LoadSceneAsync("TutorialPowerupScene", LoadSceneMode.Additive);
	}

	public static void DisplayEagleModeTutorial()
	{
		SceneManager.LoadSceneAsync("TutorialEagleModeScene", LoadSceneMode.Additive);
	}

	public static void DisplayCandidatesTutorial()
	{
		SceneManager.LoadSceneAsync("TutorialCandidatesScene", LoadSceneMode.Additive);
	}

	

}
