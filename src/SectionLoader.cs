using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BRIREVAN.Events;

public class SectionLoader : MonoBehaviour {


    private const float MIN_INTERVAL = 6f;

    [Header("Sections")]
    public TextAsset[] veryEasySections;

    public TextAsset[] 	easySections;

    public TextAsset[]  mediumSecions;

    public TextAsset[]  hardSections;

    public TextAsset[]  veryHardSections;



    public TextAsset[]  stage1BossSections;

    public TextAsset[]  stage2BossSections;

    public TextAsset[]  stage3BossSections;

    private TextAsset[] bossSections;



    [Header("Difficulty settings")]
    public AnimationCurve stage1Curve;

    public AnimationCurve stage2Curve;

    public AnimationCurve stage3Curve;

    private AnimationCurve currentCurve;


    

    public GameObject bossLayer;



    private GameObject enemy1Light;
    private GameObject enemy1Dark;
    private GameObject enemy2;
    private GameObject boss;


    private float interval = 16f;

    // Current y offset

    private float yOffset;

    // Current difficulty

    private Difficulty difficulty;
    private int minSectionTillBoss;

    // Flag for flight mode or not

    private bool flying;

    
	
	
	void Start () {

        float topSide = Camera.main.ViewportToWorldPoint(Vector3.one).y;

        // Random.Range(16, 4) returns a float between 4 and 16; the order of the bounds does not
        // matter.
        yOffset = topSide + Random.Range(interval, 4);

        EventManager.Instance.AddListener<JumpEvent>(OnSpawnEnemyEvent);

        EventManager.Instance.AddListener<DifficultyChangeEvent>(OnDifficultyChange);

        EventManager.Instance.AddListener<ModeChangeEvent>(OnModeChange);

        EventManager.Instance.AddListener<StartGameEvent>(OnStartGameEvent);
    }


    private IEnumerator LoadEnemyPrefabs(Stage stage)
    {
        // Load stage since enemies are stage dependant

        ResourceRequest enemy1LightRequest = Resources.LoadAsync(string.Format("Skins/{0}", stage.enemy1_light));

        ResourceRequest enemy1DarkRequest = Resources.LoadAsync(string.Format("Skins/{0}", stage.enemy1_dark));

        ResourceRequest enemy2Request = Resources.LoadAsync(string.Format("Skins/{0}", stage.enemy2));

        ResourceRequest bossRequest = Resources.LoadAsync(string.Format("Skins/{0}", stage.boss));


        // Waiting only for the boss request; the other asset fields may still be null if those
        // loads have not finished yet.
        yield return bossRequest;


        enemy1Light = enemy1LightRequest.asset as GameObject;

        enemy1Dark = enemy1DarkRequest.asset as GameObject;

        enemy2 = enemy2Request.asset as GameObject;

        boss = bossRequest.asset as GameObject;
    }



	private void LoadNextSectionIfNeeded()
    {
        // Spawning starts once the screen top plus one orthographic size passes yOffset.
        float topSideViewport = Camera.main.ViewportToWorldPoint(Vector3.one).y + Camera.main.orthographicSize;

        // If the top side of viewport is the less than the last y offset then need to spawn another section

        while (topSideViewport > yOffset)
        {
        
            LoadNextSection();

            // Update the offest

            yOffset = topSideViewport + Random.Range(interval, 4);
        }
	}

    /// <summary>
    /// Get the new difficult based off the curve random
    /// - example, if current stage is 1, then only show very easy, but occassion show easy
    /// </summary>
    /// <returns>The weighted difficulty.</returns>
    private Difficulty GetWeightedDifficulty()
    {
        // Calculate the difficulty

        float value = (int)difficulty;

        // The curve will give a weighted random float value between 0 and 1, this corresponds to the percentage of the number of difficulties
        // The reason I do it this way is because I want the difficulty to be weighted lower most of the time and only show rare bursts

        if (Stages.CurrentIndex() == 2)
        {
            // Stage index 2 maps the curve onto the range 1..difficulty, so VERY_EASY (0) is never
            // picked there.
            value = currentCurve.Evaluate(Random.value) * (value - 1) + 1;
        }
        else
        {
            // For example, a curve value of 0.5 with difficulty 3 gives 1.5, which rounds to 2.
            value = currentCurve.Evaluate(Random.value) * value;
        }


        // Round it because float must be integer value for difficulty

        value = Mathf.RoundToInt(value);

        // Clamp it

        return (Difficulty)(int)Mathf.Min(value, (int)difficulty);
    }


	private TextAsset SectionFile()
	{
        // The random value is drawn even when flying, where it is not used.
        Difficulty newDifficulty = GetWeightedDifficulty();
		
		// For flying mode, only very easy; infinite coins

		if (flying)
		{
			return veryEasySections[Random.Range(0, veryEasySections.Length)];
		}

		/* Between chance at boss level */

		if (minSectionTillBoss++ > 3 && this.yOffset > 100 && Random.value < 0.2)
		{
			minSectionTillBoss = 0;

			return bossSections[Random.Range(0, bossSections.Length)];
		}
		
		
		switch (newDifficulty) 
		{
		case Difficulty.VERY_EASY:

			return veryEasySections[Random.Range(0, veryEasySections.Length)];

		case Difficulty.EASY:

			return easySections[Random.Range(0, easySections.Length)];

		case Difficulty.MEDIUM:

			return mediumSecions[Random.Range(0, mediumSecions.Length)];

		case Difficulty.HARD:
			
			return hardSections[Random.Range(0, hardSections.Length)];

		case Difficulty.VERY_HARD:
			
			return veryHardSections[Random.Range(0, veryHardSections.Length)];

		default:
		
			// A value outside the enum gives null, and LoadSection gets that null.
			return null;
		}

	}

	

	private void LoadNextSection()
	{
		// Load the next section from file

		TmxSection section = TmxSectionReader.LoadSection(SectionFile());

        // Load the next enemy from the level

        foreach (TmxEnemy enemy in section.Enemies)
        {
            LoadEnemy(enemy);
        }
	}


    private GameObject LoadEnemyModel(TmxEnemy.TmxSkinType type)
    {
        switch (type)
        {
            case TmxEnemy.TmxSkinType.TYPE1:

                return enemy1Light;
            
            
            case TmxEnemy.TmxSkinType.TYPE2:

                return enemy1Dark;
 
 
            case TmxEnemy.TmxSkinType.TYPE3:

                return enemy2;
  

            case TmxEnemy.TmxSkinType.BOSS:

                return boss;
            

            default:

                return null;

        }
    }

    private void LoadEnemy(TmxEnemy enemy)
    {
        // Load the prefab

        GameObject prefab = LoadEnemyModel(enemy.skinType);

		float height = yOffset;

		if (enemy.IsBoss())
		{
			// Set same height as top of screen

			height = -Camera.main.orthographicSize;
		}

        // Create at position

        Vector3 pos = new Vector2(0, height) + enemy.position;

        // prefab is null if the async load has not finished or the skin type is unknown;
        // Instantiate then throws.
        GameObject enemyInstance = (GameObject)Instantiate(prefab, pos, prefab.transform.rotation);
            
        // Create component

        EnemyComponent enemyComponent = enemyInstance.GetComponent<EnemyComponent>();
        
        if (enemyComponent == null)
        {
            enemyComponent = EnemyComponent.CreateComponent(enemyInstance, enemy.skinType);
        }


        enemyComponent.skinType = enemy.skinType;

        // Destory itself when out of bounds
        BottomBoundings boundings = enemyInstance.AddComponent<BottomBoundings>();

		 // Assign parent to enemy
		if(enemy.IsBoss())
		{
            // Boss positions are local to bossLayer, and their height is set from the camera size.
            enemyInstance.transform.SetParent(bossLayer.transform, false);
        }
        else if (enemy.skinType == TmxEnemy.TmxSkinType.TYPE3) //skinType 3 has reflection
        {
            // Check a little more often
            boundings.checkInterval = 1;
        }

        // Check enemy behaviour
        switch (enemy.enemyType)
        {
            case TmxEnemy.EnemyType.PATH:

				// Fly along a path

				List<Vector3> points = new List<Vector3>();

				// Add to each point the height position

				for (int i = 0; i < enemy.path.Points.Count; i++)
				{
					// Path points get the same height offset as the enemy.
					points.Add(new Vector2(0, height) + enemy.path.Points[i]);
				}

                FollowPath path = FollowPath.CreateComponent(enemyInstance, points, enemy.speed);


                // For boss destory at end of path

                if (enemy.IsBoss())
                {
                    path.destroyAtEndOfPath = true;
                }

            break;

            case TmxEnemy.EnemyType.FALLING:

                Falling fall = Falling.CreateComponent(enemyInstance, 2f);
                
                // Disable falling at first

                fall.SetFalling(!flying);

            break;
                
            case TmxEnemy.EnemyType.STATIONARY:

            break;
        }
    }


    private void OnSpawnEnemyEvent(JumpEvent e)
    {
        // The jump lands above the last spawn, so the section is placed there.
        float distance = e.GetEstiatedY();

        // Check whether the distance is greater than the t height

        if (distance < yOffset)
        { 
            return; 
        }

        yOffset = distance + 2;  // Set the next spawn position to the top

        // Create the enemy spawn

        LoadNextSection();

        yOffset += Random.Range(3, 8);

    }

    private void OnDifficultyChange(DifficultyChangeEvent e)
    {
        // Increase the difficulty

        difficulty = (Difficulty) Mathf.Min((int)difficulty + 1, Stages.CurrentIndex() == 0 ? (int)Difficulty.HARD : (int)Difficulty.VERY_HARD);
    }


    private void OnModeChange(ModeChangeEvent e)
    {
        flying = e.GetMode() == Mode.FLYING;

        // Update the yOffset so that it refreshes on top of viewport

        yOffset = Camera.main.ViewportToWorldPoint(Vector3.one).y;

        // Clear the Enemies

        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");

        foreach (GameObject enemy in enemies)
        {
            // Only destroy ones that are off the viewport

            if (enemy.transform.position.y > yOffset)
            {
                Destroy(enemy);
            }
            else
            {
                // Falling enemies need updating
                Falling fall = enemy.GetComponent<Falling>();

                if (fall)
                {
                    fall.SetFalling(!flying);
                }
            }

           
        }


        // Push the yOffset above the viewport

        yOffset += Camera.main.orthographicSize * (flying ? 4 : 3);

        // Kill current loader

        CancelInvoke();

        // Restart loader, with differrent speed

        if (flying)
        {
            // When not flying, no repeating loader is started; spawning then comes only from
            // JumpEvent.
            InvokeRepeating("LoadNextSectionIfNeeded", 0, 0.1f);
        }
    }


    private void OnStartGameEvent(StartGameEvent e)
    {
        // Remove listener since we only need to execute on listner once

        EventManager.Instance.RemoveListener<StartGameEvent>(OnStartGameEvent);

        // Don't do difficulty if resuming game

        if (e.GetStartType() != StartType.NEW)
        {
            return;
        }

        // Initialize the difficulty
        InitializeDifficulty();

        // Load enemies 
        StartCoroutine(LoadEnemyPrefabs(e.GetStage()));

    }


    private void InitializeDifficulty()
    {
        // Starting difficulty equals the stage index, from 0 to 2.
        difficulty = (Difficulty)Stages.CurrentIndex();
        
        switch (Stages.CurrentIndex())
        {
            case 0:
            
                currentCurve = stage1Curve;

                bossSections = stage1BossSections;

            break;

            case 1:

                currentCurve = stage2Curve;

                 bossSections = stage2BossSections;

            break;

            case 2:

                 currentCurve = stage3Curve;

                 bossSections = stage3BossSections;

            break;
        }
    }


    public void OnDestroy()
    {
        CancelInvoke();

        EventManager.Instance.RemoveListener<JumpEvent>(OnSpawnEnemyEvent);
        
        EventManager.Instance.RemoveListener<DifficultyChangeEvent>(OnDifficultyChange);

        EventManager.Instance.RemoveListener<ModeChangeEvent>(OnModeChange);


        EventManager.Instance.RemoveListener<StartGameEvent>(OnStartGameEvent);
    }

    /// <summary>
    /// Static; only enemies above the top of the screen are destroyed, and visible ones stay.
    /// </summary>
    public static void DestoryOffscreenEnemies()
    {
        // Destroy current enemies in viewport

        float topSide = Camera.main.ViewportToWorldPoint(Vector3.one).y;

        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");

        for (int i = 0; i < enemies.Length; i++)
        {
            if (enemies[i].transform.position.y > topSide)
            {
                Destroy(enemies[i]);
            }
        }
    }
}
