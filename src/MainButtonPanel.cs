using UnityEngine;
using UnityEngine.SceneManagement;

public class MainButtonPanel : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /**
    * Loads into the Settings menu.
    */
    public void OnClickSettings()
    {
        // Single mode unloads every open scene. The names must match scenes included in the build.
        GameManager.OnClickLoadScene("SettingsScene", LoadSceneMode.Single);
    }


    /**
    * Loads into a Wardrobe Menu.
    */
    public void OnClickWardrobe()
    {
        GameManager.OnClickLoadScene("WardrobeScene", LoadSceneMode.Single);
    }

    /**
    * Loads into a Leaderboard Menu.
    */
    public void OnClickLeaderboard()
    {
        GameManager.OnClickLoadScene("LeaderboardScene", LoadSceneMode.Single);
    }
}
