/*
 * When LoadLanguage is called, it puts the TextManager string for `key` into the Text on this
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour
{
    public string key;

    public void LoadLanguage()
    {
        GetComponent<Text>().text = TextManager.GetText(key);
    }
}
