/*
 * Menu button handlers load scene 1 through a loader found at startup, optionally wiping saved
 * preferences first; others quit or open an external page.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour {

    private LoadingScenController loadingScenController;

    void Start()
    {
        loadingScenController = FindObjectOfType<LoadingScenController>();
    }

    public void Continue()
    {
        loadingScenController.LoadScene(1);
    }

    public void NewGame()
    {
        // Wiping every saved preference before loading is the only difference from Continue.
        ResetPrefs();
        loadingScenController.LoadScene(1);
    }

    private void ResetPrefs()
    {
        PlayerPrefs.DeleteAll();
    }

    public void CloseGame()
    {
        Application.Quit();
    }

    public void About()
    {
        Application.OpenURL("https://community.example/groups/game-community/");
    }
}
