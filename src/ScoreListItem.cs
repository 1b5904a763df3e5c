/*
 * Fills one leaderboard row with a player's name and score, while the caller sets the position
 * text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreListItem : MonoBehaviour
{
	public Text textName;
	public Text textScore;
	public Text textPosition;

	public void SetupWithScore(PlayerScore score)
	{
		textName.text = score.name;
		textScore.text = string.Format("{0}", score.score);
	}
}
