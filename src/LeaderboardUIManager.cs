/*
 * Builds one leaderboard page per stage from the page template and sets each one up through
 * ScoreList. It adds the pages to the pager and opens the page of the player's current stage
 * without animation.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using SD;
using Parse;

public class LeaderboardUIManager : MonoBehaviour, HorizontalPager.Listener
{
	public HorizontalPager pager;
	public GameObject page;
	
	private Stage[] stages;

	// Use this for initialization
	void Start()
	{
		LoadStages();
	}

	private void LoadStages()
	{
		stages = Stages.All();

		for (int i = 0, size = stages.Length; i < size; i++) {
			GameObject obj = (GameObject)Instantiate(page, page.transform.position, page.transform.rotation);
			ScoreList scoreList = obj.GetComponent<ScoreList>();
			scoreList.setupWithStage(stages[i]);
			pager.AddPage(obj);
		}

		pager.AdjustToFitPages();
		pager.GoToPage(Singleton<PlayerSession>.Instance.Info.stage, false);
	}

	/// <summary>
	/// Scores load lazily: a page's ScoreList fetches only when that page becomes current, and it
	/// skips later repeat requests on its own.
	/// </summary>
	public void OnPageChanged(int index)
	{
		ScoreList scoreList = pager.content.GetChild(index).GetComponent<ScoreList>();
		scoreList.LoadScoresIfNeeded();
	}

	public void OnClickBack()
	{
		GameManager.OnClickLoadScene("LevelScene");
	}
}
