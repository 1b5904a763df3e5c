/*
 * Fills a stage-select page with the stage name, its top score, and foreground and background
 * sprites loaded from Resources.
 */
using UnityEngine;
using SD;
using UnityEngine.UI;
using UEx;

public class MenuPage : MonoBehaviour
{
	public Image leftLine;
	public Image rightLine;
	public Image imageBackground;
	public Image imageForground;
	public Text textName;
	public Text textScore;

	private Stage stage;

	// Use this for initialization
	void Start()
	{
	
	}

	// Update is called once per frame
	void Update()
	{
	
	}

	public void SetupWithStage(Stage stage)
	{
		textName.text = stage.name;
		textScore.text = string.Format("{0}", stage.TopScore);

		Sprite fgSprite = Resources.Load<Sprite>(stage.ForegroundFilePath());
		imageForground.sprite = fgSprite;
		// The aspect ratio comes from the sprite's pixel rect, so a 1024x512 sprite gives 2. The
		// image is then moved so that its Y position equals half the sprite height.
		imageForground.GetComponent<AspectRatioFitter>().aspectRatio = fgSprite.rect.width / fgSprite.rect.height;
		imageForground.transform.position = imageForground.transform.position.WithY(fgSprite.rect.height / 2f);

		Sprite bgSprite = Resources.Load<Sprite>(stage.BackgroundFilePath());
		imageBackground.sprite = bgSprite;
		imageBackground.GetComponent<AspectRatioFitter>().aspectRatio = bgSprite.rect.width / bgSprite.rect.height;
		imageBackground.transform.position = imageBackground.transform.position.WithY(bgSprite.rect.height / 2f);
	}
}
