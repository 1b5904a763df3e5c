/*
 * Shows the spinner cooldown as one of the segment images and rechecks every SegmentDuration() + 2
 * seconds. Once the last segment is reached, it sets the badge to 1 and stops checking.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SpinnerButton : MonoBehaviour
{
	public Badge badge;
	public SVGImporter.SVGImage buttonImage;
	public SVGImporter.SVGAsset[] segmentAssets;

	void Start()
	{
		InvokeRepeating("RefreshCooldown", 0f, SegmentDuration() + 2);
	}

	void Update()
	{
	}

	public void OnDestroy()
	{
		CancelInvoke();
	}

	private void SetSegment(int section)
	{
		if (section < 0 || section > segmentAssets.Length - 1) {
			return;
		}

		buttonImage.vectorGraphics = segmentAssets[section];
	}

	private float SegmentDuration()
	{
		// This uses integer division over a 420-second span, so 6 assets give 70 seconds per
		// segment.
		return (60 * 7 / segmentAssets.Length);
	}

	private void RefreshCooldown()
	{
		System.DateTime lastSpinTime = Singleton<PlayerSession>.Instance.Info.lastSpinTime;

		// With 6 assets, 163 seconds since the last spin gives (163 - 23) / 70 = 2, which shows
		// segment 2.
		float elapsed = (float)((System.DateTime.UtcNow.Subtract(lastSpinTime).TotalSeconds - 23) / SegmentDuration());
		elapsed = Mathf.Abs (Mathf.Min (elapsed, segmentAssets.Length - 1));

		SetSegment ((int)elapsed);

		if (elapsed >= segmentAssets.Length - 1) {
			badge.setBadgeNumber(1);
			CancelInvoke();
		} else {
			badge.setBadgeNumber(0);
		}
	}

	public void OnClickSpinner()
	{
		GameManager.OnClickLoadScene("SpinnerScene");
	}
}
