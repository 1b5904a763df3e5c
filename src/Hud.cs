/*
 * Drives the in-level HUD. The score text is refreshed every frame from the LevelManager, and two
 * power-up sliders are switched by ModeChangeEvent and PowerupCountEvent listeners that are added
 * in Start and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using BRIREVAN.Events;

public class Hud : MonoBehaviour
{
	public LevelManager levelManager;
	public Slider sliderJumping;
	public Slider sliderFlying;
	public Text textScore;

	// Use this for initialization
	void Start()
	{
		sliderJumping.maxValue = ItemDetector.AMOUNT_TO_POWERUP;
		// Update drains this 7-unit slider by Time.deltaTime while it is active, so a full slider
		// empties after about 7 seconds of flying.
		sliderFlying.maxValue = 7;

		EventManager.Instance.AddListener<ModeChangeEvent>(OnModeChange);
		EventManager.Instance.AddListener<PowerupCountEvent>(OnPowerupCountChange);
	}

	// Update is called once per frame
	void Update()
	{
		textScore.text = string.Format("{0}", levelManager.Score);

		if (sliderFlying.IsActive()) {
			sliderFlying.value -= Time.deltaTime;
		}
	}

	public void OnDestroy()
	{
		EventManager.Instance.RemoveListener<ModeChangeEvent>(OnModeChange);
		EventManager.Instance.RemoveListener<PowerupCountEvent>(OnPowerupCountChange);
	}

	void OnModeChange(ModeChangeEvent e)
	{
		sliderJumping.gameObject.SetActive(e.GetMode() == Mode.JUMPING);
		sliderFlying.gameObject.SetActive(e.GetMode() == Mode.FLYING);

		if (sliderFlying.IsActive()) {
			sliderFlying.value = sliderFlying.maxValue;
		}
	}

	void OnPowerupCountChange(PowerupCountEvent e)
	{
		// The jumping slider shows the raw count out of ItemDetector.AMOUNT_TO_POWERUP.
		sliderJumping.value = e.GetCount();
	}
}
