/*
 * Runs the prize wheel screen. OnClickSpin starts the spinner when a spin is allowed and stamps
 * the time. The spinner's OnSpinComplete callback then pays the prize into the shared player info
 * and shows the prize panel.
 */
using UnityEngine;
using System;

public class SpinnerUIManager : MonoBehaviour, SpinnerComponent.Listener
{
	public SpinnerComponent spinner;
	public SpinnerPrizePanel prizePanel;

	public void OnClickSpin()
	{
		PlayerInfo info = Singleton<PlayerSession>.Instance.Info;
		// A spin is allowed once seven minutes have passed since the last one, or at once after a
		// free spin was won.
		if (!info.canSpin && DateTime.UtcNow - info.lastSpinTime < TimeSpan.FromMinutes(7)) {
			return;
		}

		info.lastSpinTime = DateTime.UtcNow;
		info.canSpin = false;
		spinner.Spin();
	}

	public void OnSpinComplete(SpinnerComponent.Prize prize)
	{
		PlayerInfo info = Singleton<PlayerSession>.Instance.Info;
		switch (prize) {
		case SpinnerComponent.Prize.CURRENCY_25: info.CurrencyTotal += 25; break;
		case SpinnerComponent.Prize.CURRENCY_150: info.CurrencyTotal += 150; break;
		case SpinnerComponent.Prize.CURRENCY_500: info.CurrencyTotal += 500; break;
		case SpinnerComponent.Prize.FREE_SPIN: info.canSpin = true; break;
		}

		prizePanel.gameObject.SetActive(true);
		prizePanel.SetPrize(prize);
	}

	public void OnClickBack()
	{
		GameManager.OnClickLoadScene("LevelScene");
	}
}
