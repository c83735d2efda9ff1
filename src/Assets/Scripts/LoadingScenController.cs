/*
 * Shows a loading screen whose bar tracks a background scene load, then lets the scene activate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoadingScenController : MonoBehaviour {

    public GameObject screen;
    Image bar;
    AsyncOperation async;
    void Start()
    {
        bar = screen.transform.Find("BarHandler/Progress").GetComponent<Image>();
    }
    
    public void LoadScene(int sceneIndex)
    {
        StartCoroutine(LoadingScreen(sceneIndex));
    }

    private IEnumerator LoadingScreen(int sceneIndex)
    {
        screen.SetActive(true);
        async = SceneManager.LoadSceneAsync(sceneIndex);
        // With activation held back, Unity stops progress at 0.9. Reaching 0.9 fills the bar and
        // releases activation, and isDone turns true only after the scene activates.
        async.allowSceneActivation = false;
        while (!async.isDone)
        {
            bar.fillAmount = async.progress;
            if(async.progress == 0.9f)
            {
                bar.fillAmount = 1f;
                async.allowSceneActivation = true;
            }
            yield return null;
        }
    }
}
