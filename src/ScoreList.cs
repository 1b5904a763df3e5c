/*
 * Shows one stage's leaderboard. setupWithStage fills the title, top score and player name, and
 * LoadScoresIfNeeded requests the score list and the player's rank from ParseService, handling the
 * results on the main thread. Each returned score becomes an instantiated row numbered by its
 * order, and the content is then resized to fit all rows.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using Parse;

public class PlayerScore {
	public string name;
	public int score;

	public PlayerScore(string name, int score) {
		this.name = name;
		this.score = score;
	}

	/// <summary>
	/// Reads the "score" and "playername" fields of a fetched Parse record.
	/// </summary>
	public PlayerScore(ParseObject obj) {
		this.score = obj.Get<int>("score");
		this.name = obj.Get<string>("playername");
	}
}

public class ScoreList : MonoBehaviour
{
	public GameObject listItemPrefab;
	public Transform contentView;
	public Text textTitle;
	public Text textRank;
	public Text textTopScore;
	public Text textUsername;
	public GameObject loadingIndicator;

	private float itemHeight;
	private Stage stage;
	private bool scoresLoaded;

	// Use this for initialization
	void Start()
	{
		itemHeight = listItemPrefab.GetComponent<RectTransform>().rect.height;
	}

	public void setupWithStage(Stage stage)
	{
		this.stage = stage;

		textTitle.text = string.Format("TOP 100 {0}", stage.name);
		textTopScore.text = string.Format("{0}M", stage.TopScore);
		textUsername.text = string.Format("{0}", Singleton<PlayerSession>.Instance.Info.playerName);
	}

	public void LoadScoresIfNeeded()
	{
		if (scoresLoaded) {
			return;
		}

		// The flag is set before any reply arrives, so a failed load is not retried when the page
		// is shown again.
		scoresLoaded = true;
		loadingIndicator.SetActive(true);

		ParseService.GetScores(stage.LeaderBoardName())
			.OnMainThread()
			.Then(OnScoresLoaded, OnParseError);

		// A top score of 0 means there is no rank to fetch, so the rank step finishes at once with
		// 0, which leaves the rank text unchanged.
		if (stage.top_score == 0) {
			OnRankLoaded(0);
		} else {
			ParseService.GetRank(stage)
				.OnMainThread()
				.Then(OnRankLoaded, OnParseError);
		}
	}

	private void OnParseError(Exception e)
	{
		loadingIndicator.SetActive(false);
	}

	private void OnScoresLoaded(IEnumerable<ParseObject> results)
	{
		var list = results.ToList();
		var scores = new List<PlayerScore>();

		for (int i = 0, size = list.Count(); i < size; i++) {
			scores.Add(new PlayerScore(list[i]));
		}

		AddScores(scores);
	}

	private void OnRankLoaded(int rank)
	{
		if (rank != 0) {
			textRank.text = string.Format("RANK {0}", rank);
		}

		// The loading indicator is hidden by the rank result or by an error, not by the score list
		// arriving.
		loadingIndicator.SetActive(false);
	}

	private void AddScores(List<PlayerScore> scores)
	{
		int size = scores.Count;

		for (int i = 0; i < size; i ++) {
			GameObject obj = (GameObject)Instantiate(listItemPrefab, listItemPrefab.transform.position, listItemPrefab.transform.rotation);
			ScoreListItem item = obj.GetComponent<ScoreListItem>();

			item.SetupWithScore(scores[i]);

			item.transform.SetParent(contentView, false);
			item.textPosition.text = string.Format("{0}", i + 1);
		}

		AdjustToFitItems();
	}

	private void AdjustToFitItems()
	{
		RectTransform content = contentView.GetComponent<RectTransform>();
		// The height grows with every child of the content, so 100 rows of 40 units give 4000.
		float adjustedHeight = itemHeight * contentView.childCount;

		content.sizeDelta = new Vector2(content.sizeDelta.x, adjustedHeight);
	}
}
