/*
 * Runs a repeating rain cycle. A full-screen curtain darkens over 4 seconds, then the particle
 * system plays and one lightning flash happens at a random moment. After the duration, the curtain
 * fades back over 4 seconds, and 2 seconds into that fade the particles stop and isRainig clears.
 * God starts the first rain 2 seconds after Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WeatherController : MonoBehaviour
{
    public GameObject particle;
    public RawImage weatherCurtain;
    /// <summary>
    /// True from StartRaining until the particles stop.
    /// </summary>
    public bool isRainig { get; private set; }

    private MainSession mainSession;

    void Start()
    {
        mainSession = GetComponent<MainSession>();
        StartCoroutine(God());
    }

    private IEnumerator Lightning(float duration)
    {
        yield return new WaitForSeconds(Random.Range(0, duration));
        // The flash brightens the curtain from black to grey and back, each step taking 0.1
        // seconds, and keeps its 102 alpha.
        StartCoroutine(FadeImage(new Color32(0, 0, 0, 102), new Color32(106, 106, 106, 102), 0.1f, weatherCurtain));
        yield return new WaitForSeconds(0.1f);
        StartCoroutine(FadeImage(new Color32(106, 106, 106, 102), new Color32(0, 0, 0, 102), 0.1f, weatherCurtain));
    }

    private IEnumerator Raining(float duration)
    {
        StartCoroutine(FadeImage(new Color32(0, 0, 0, 0), new Color32(0, 0, 0, 102), 4, weatherCurtain));
        yield return new WaitForSeconds(4);
        particle.GetComponent<ParticleSystem>().Play();

        StartCoroutine(Lightning(duration));

        yield return new WaitForSeconds(duration);
        StartCoroutine(FadeImage(new Color32(0, 0, 0, 102), new Color32(0, 0, 0, 0), 4, weatherCurtain));
        // Waits only half of the fade; the fade keeps running after the flag clears.
        yield return new WaitForSeconds(2);

        particle.GetComponent<ParticleSystem>().Stop();
        isRainig = false;
    }

    public void StartRaining(float duration)
    {
        isRainig = true;
        StartCoroutine(Raining(duration));
    }

    private IEnumerator FadeImage(Color32 from, Color32 to, float duration, RawImage image)
    {
        float ElapsedTime = 0.0f;

        // On the last frame the ratio can go past 1, and Color32.Lerp clamps it, so the image ends
        // exactly at `to`.
        while (ElapsedTime < duration)
        {
            ElapsedTime += Time.deltaTime;
            image.color = Color32.Lerp(from, to, ElapsedTime / duration);
            yield return null;
        }
    }

    private IEnumerator God()
    {
        yield return new WaitForSeconds(2);
        while (true)
        {
            // For example, a rainTime of 40 gives about 46 seconds of weather, and the next rain
            // starts 720 seconds after this one began.
            float rainTime = Random.Range(30f, 60f);
            StartRaining(rainTime);
            yield return new WaitForSeconds(rainTime * 18);
        }
    }
}
