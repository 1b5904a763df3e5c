/*
 * Waits for a pan gesture anywhere on this canvas and then loads the level scene. The recognizer
 * is registered with TouchKit in Start and removed in OnDestroy, so it stops firing once this
 * object is gone.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class IntroUIManager : MonoBehaviour
{
	private TKPanRecognizer panRecognizer;

	// Use this for initialization
	void Start()
	{
		panRecognizer = new TKPanRecognizer(0.5f);
		panRecognizer.boundaryFrame = gameObject.GetComponent<RectTransform>().GetTouckKitRect(gameObject.GetComponent<Canvas>());
		panRecognizer.gestureRecognizedEvent += (r) => {
			IntroComplete();
		};
		TouchKit.addGestureRecognizer(panRecognizer);
	}

	// Update is called once per frame
	void Update()
	{
	
	}

	public void OnDestroy()
	{
		TouchKit.removeGestureRecognizer(panRecognizer);
	}

	public void IntroComplete()
	{
		SceneManager.LoadScene("LevelScene");
	}
}
