/*
 * Opens and closes the pause overlay, freezing time while it is open and restoring the previous
 * time scale on close. MiniCamera reads its blocked flag to stop dragging, and leaving for the
 * main menu saves the game first.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PauseMenu : MonoBehaviour
{
    /// <summary>
    /// Remembers the time scale in force when the menu opened, so a game running at 2x resumes at
    /// 2x.
    /// </summary>
    private float timescaleKeeper = 1f;

    private bool isBlocked = false;

    private GameObject pauseMenu;

    MainSession mainSession;

    LoadingScenController loadingScenController;

    public GameObject curtain;

    void Start()
    {
        loadingScenController = FindObjectOfType<LoadingScenController>();
        pauseMenu = transform.Find("MenuKeeper").gameObject;
        mainSession = FindObjectOfType<MainSession>();
    }

    public bool IsBlocked()
    {
        return isBlocked;
    }

    public void ShowPauseMenu()
    {
        timescaleKeeper = Time.timeScale;
        pauseMenu.SetActive(true);
        Time.timeScale = 0;
        isBlocked = true;
        curtain.SetActive(true);
    }

    public void HidePauseMenu()
    {
        Time.timeScale = timescaleKeeper;
        isBlocked = false;
        pauseMenu.SetActive(false);
        curtain.SetActive(false);
    }

    public void Magazine()
    {
        // With a delay of 0, MainSession's realtime waits let the message play even though time is
        // frozen.
        mainSession.ShowMessage("The shop will be available soon", 0);
    }

    public void MainMenu()
    {
        mainSession.SaveGame();
        // Saves before loading scene 0, so the session can be restored on return.
        loadingScenController.LoadScene(0);
    }
}
