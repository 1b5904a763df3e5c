using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UserNameUIManager : MonoBehaviour
{
	public static bool displayedOnce;

	public InputField inputName;
	public InputField inputEmail;
	public Text textError;

	// Use this for initialization
	void Start()
	{
		PlayerInfo info = Singleton<PlayerSession>.Instance.Info;
		inputName.text = info.playerName;
		inputEmail.text = info.playerEmail;
	}

	public void OnClickSubmit()
	{
		// An empty name is refused and the scene stays.
		if (string.IsNullOrEmpty(inputName.text)) {
			textError.text = "PLEASE ENTER A NAME";
			return;
		}

		PlayerInfo info = Singleton<PlayerSession>.Instance.Info;
		info.playerName = inputName.text;
		info.playerEmail = inputEmail.text;

		// The device user signs up, or logs in where sign-up is refused (already signed up).
		ParseService.SignUp()
			.OnMainThread()
			.Then(() => {
				Debug.Log("Signed up");
			}, (e) => {
				ParseService.Login();
			});

		SceneManager.UnloadScene("UserNameScene");
	}
}
