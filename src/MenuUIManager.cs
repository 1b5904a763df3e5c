/*
 * Runs the stage-select menu: it fills a pager with one MenuPage per stage and opens the player's
 * last stage. Page changes show the start-swipe area and pan recognizer only for unlocked stages
 * and show a locked message otherwise. Reaching the last page records that visit, which hides the
 * arrow prompt now and on later starts. A pan inside the swipe area stores the chosen stage,
 * unloads the menu scene and raises StartGameEvent with the swipe start in world space.
 */
using UnityEngine;
using BRIREVAN.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class MenuUIManager : MonoBehaviour, HorizontalPager.Listener
{
	public RectTransform rectStartSwipe;
	public HorizontalPager pager;
	public Text textLocked;
	public GameObject page;
	public SVGImporter.SVGImage imageLogo;
	public SVGImporter.SVGAsset spriteAltLogo;
	public GameObject arrowPrompt;

	private TKPanRecognizer panRecognizer;
	private Stage[] stages;

	// Use this for initialization
	void Start()
	{
		panRecognizer = new TKPanRecognizer(0.5f);
		panRecognizer.boundaryFrame = rectStartSwipe.GetTouckKitRect(GetComponent<Canvas>());
		panRecognizer.gestureRecognizedEvent += (r) => {
			StartGame(Camera.main.ScreenToWorldPoint(r.startPoint));
		};
		TouchKit.addGestureRecognizer(panRecognizer);

		// The canvas is tied to the main camera so that the swipe point can be converted by the
		// same camera.
		GetComponent<Canvas>().worldCamera = Camera.main;
		SetupUI();
		LoadStages();
		SoundManager.PlayMusic ("backgroundMusic");

		arrowPrompt.SetActive(!Singleton<PlayerSession>.Instance.Info.swipeToLastStage);
	}

	private void SetupUI()
	{
		// A skin value of 9 swaps in the alternate logo asset.
		if (Singleton<PlayerSession>.Instance.Info.skin == 9) {
			imageLogo.vectorGraphics = spriteAltLogo;
		}
	}

	public void OnDestroy()
	{
		TouchKit.removeGestureRecognizer(panRecognizer);
	}

	private void LoadStages()
	{
		stages = Stages.All();

		for (int i = 0, size = stages.Length; i < size; i++) {
			GameObject obj = (GameObject)Instantiate(page, page.transform.position, page.transform.rotation);
			MenuPage menuPage = obj.GetComponent<MenuPage>();
			menuPage.SetupWithStage(stages[i]);
			// Divider lines are hidden on the outer sides, so the first page has no right line and
			// the last page has no left line.
			menuPage.leftLine.enabled = i != stages.Length - 1;
			menuPage.rightLine.enabled = i != 0;
			pager.AddPage(obj);
		}

		pager.AdjustToFitPages();
		pager.GoToPage(Singleton<PlayerSession>.Instance.Info.stage, false);
	}

	public void StartGame(Vector3 startSwipe)
	{
		int index = pager.CurrentPage();

		if (!stages[index].Unlocked) {
			return; // Page is locked
		}

		// The chosen index is saved before unloading, so the next menu visit opens on this stage.
		Singleton<PlayerSession>.Instance.Info.stage = index;

		SceneManager.UnloadScene("MenuScene");
		EventManager.Instance.Raise(new StartGameEvent(startSwipe));
	}

	public void OnPageChanged(int index)
	{
		Stage stage = stages[index];

		rectStartSwipe.gameObject.SetActive(stage.Unlocked);
		panRecognizer.enabled = stage.Unlocked;

		textLocked.transform.parent.gameObject.SetActive(!stage.Unlocked);
		if (!stage.Unlocked) {
			textLocked.text = stage.unlock_text;
		}

		if (index == stages.Length - 1) {
			Singleton<PlayerSession>.Instance.Info.swipeToLastStage = true;
			arrowPrompt.SetActive(false);
		}
	}

	public void OnClickExchange()
	{
		GameManager.OnClickLoadScene("ExchangeScene");
	}
}
