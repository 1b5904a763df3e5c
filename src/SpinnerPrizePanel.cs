/*
 * Shows a spin result: the title reads YOU LOSE for the skull and YOU WON otherwise, and the prize
 * text comes from SpinnerComponent.PrizeText. All reward images are hidden first, and then the one
 * that matches the prize is shown.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SD;

public class SpinnerPrizePanel : MonoBehaviour
{
	public Text textWonTitle;
	public Text textPrize;

	[Header("Reward Images")]
	public GameObject imgSmallCoins;
	public GameObject imgMediumCoins;
	public GameObject imgLargeCoins;
	public GameObject imgSkull;
	public GameObject imgFree;

	public void SetPrize(SpinnerComponent.Prize prize)
	{
		if (prize == SpinnerComponent.Prize.SKULL) {
			textWonTitle.text = "YOU LOSE";
		} else {
			textWonTitle.text = "YOU WON";
		}

		textPrize.text = SpinnerComponent.PrizeText(prize);
		SetPrizeImage(prize);
	}

	private void SetPrizeImage(SpinnerComponent.Prize prize)
	{
		GameObject[] gameObjects = { imgSmallCoins, imgMediumCoins, imgLargeCoins, imgSkull, imgFree };

		// Hiding every image first keeps an image from an earlier prize from staying visible.
		foreach (GameObject go in gameObjects) {
			go.SetActive(false);
		}

		switch (prize) {
		case SpinnerComponent.Prize.CURRENCY_25: imgSmallCoins.SetActive(true); break;
		case SpinnerComponent.Prize.FREE_SPIN: imgFree.SetActive(true); break;
		case SpinnerComponent.Prize.CURRENCY_150: imgMediumCoins.SetActive(true); break;
		case SpinnerComponent.Prize.CURRENCY_500: imgLargeCoins.SetActive(true); break;
		case SpinnerComponent.Prize.SKULL: imgSkull.SetActive(true); break;
		// A free skin leaves every image hidden.
		case SpinnerComponent.Prize.FREE_SKIN: break;
		}
	}

	public void OnClickContinue()
	{
		SoundManager.PlaySound("MenuClick");
		// Continue only hides this panel.
		gameObject.SetActive(false);
	}
}
