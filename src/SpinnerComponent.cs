/*
 * Runs a six-section prize wheel. Spin picks a prize by weight and a target angle, Update turns
 * the wheel ever slower and then eases it onto the target, and completion notifies the parent
 * Listener and plays a prize sound.
 */
using UnityEngine;

public class SpinnerComponent : MonoBehaviour
{
	public interface Listener {
		void OnSpinComplete(Prize prize);
	}

	public enum Prize
	{
		SKULL,
		CURRENCY_25,
		FREE_SKIN,
		CURRENCY_150,
		FREE_SPIN,
		CURRENCY_500
	}

	private const int NUM_SECTIONS = 6;
	private Listener listener;

	private int stopAtIndex;
	private int targetAngle;
	private float elapsedTime;
	private bool spinning;

	// Use this for initialization
	void Start()
	{
		listener = GetComponentInParent<Listener>();
	}

	// Update is called once per frame
	void Update()
	{
		if (spinning) {
			elapsedTime += Time.deltaTime;

			// The speed is 300 * deltaTime / elapsedTime, which is 1 at 60 fps after 5 seconds.
			// Free spinning continues while this exceeds 3 or the wheel is more than 60 degrees
			// off target.
			float rotationSpeed = 300f * Time.deltaTime / elapsedTime;
			bool closeEnough = Mathf.Abs(transform.eulerAngles.z - targetAngle) <= 60;

			if (rotationSpeed > 3f || !closeEnough) {
				transform.Rotate(Vector3.forward, -1f * rotationSpeed);
			} else {
				transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0, 0, targetAngle), Time.deltaTime * 1.5f);

				if (Mathf.Abs(transform.rotation.eulerAngles.z - targetAngle) < 1f) {
					SpinComplete();
				}
			}
		}
	}

	public static string PrizeText(Prize prize)
	{
		switch (prize) {
		case Prize.CURRENCY_25: return "25 JRUMPLES";
		case Prize.CURRENCY_150: return "150 JRUMPLES";
		case Prize.CURRENCY_500: return "500 JRUMPLES";
		case Prize.FREE_SPIN: return "FREE SPIN";
		// The {0} placeholder is left for the caller to fill.
		case Prize.FREE_SKIN: return "{0} Skin have been unlocked";
		case Prize.SKULL: return string.Empty;
		}

		return string.Empty;
	}

	private int WeightedIndex()
	{
		float sum = 0; 
		float[] weights = { 13, 50, 0, 10, 25, 2 };

		for (int i = 0; i < weights.Length; i++) {
			sum += weights[i];
		}

		// The random point is walked through the weights, so a total of 100 and a value of 70
		// passes 13 and 50, then passes the zero weight, and lands on index 3. An index with
		// weight 0 is never returned.
		float randomNumber = Random.value * sum;

		for (int i = 0, size = weights.Length; i < size; i++) {
			if (randomNumber < weights[i]) {
				return i;
			}

			randomNumber -= weights[i];
		}

		return weights.Length - 1;
	}

	public void Spin()
	{
		elapsedTime = 0;
		spinning = true;

		stopAtIndex = WeightedIndex();
		// The target is three sections past the prize, wrapped, so prize 4 gives (4 + 3) - 6 = 1
		// and a 60-degree target.
		int goBackTo = (stopAtIndex + 3) > 5 ? (stopAtIndex + 3) - NUM_SECTIONS : (stopAtIndex + 3);

		targetAngle = goBackTo * (360/NUM_SECTIONS);
	}

	private void SpinComplete()
	{
		spinning = false;
		listener.OnSpinComplete((Prize)stopAtIndex);
		if (stopAtIndex == (int)Prize.SKULL)
			SoundManager.PlaySound("Winning Wheel - Skull");
		else if (stopAtIndex == (int)Prize.FREE_SKIN)
			SoundManager.PlaySound("CharacterUnlock");
		else
			SoundManager.PlaySound("Cha-Ching");
	}
}
