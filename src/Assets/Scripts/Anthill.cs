/*
 * Makes the anthill a clickable target on the surface that can take damage. A click outside the
 * pause menu switches the camera to the underground view. Attack passes damage to the Stock's food
 * store, and plays a red flash and a floating damage number only if the stock still holds food
 * afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Anthill : MonoBehaviour
{
    private GameObject mainCamera;
    private GameObject popUpParent;
    private GameObject stock;
    public GameObject floatingText;

    private PauseMenu pauseMenu;
    private MainSession mainSession;

    // Start is called before the first frame update
    private void Start()
    {
        mainSession = FindObjectOfType<MainSession>();
        stock = FindObjectOfType<Stock>().gameObject;
        pauseMenu = FindObjectOfType<PauseMenu>();
        mainCamera = FindObjectOfType<CameraController>().gameObject;
        popUpParent = GameObject.Find("PopUpTextParent");
    }

    private void OnMouseUp()
    {
        if (pauseMenu.IsBlocked())
        {
            return;
        }
        mainCamera.GetComponent<CameraController>().setUnderWorld(true);
    }

    public bool Attack(int damage)
    {

        // KnockOut returns false once the hit empties the stock, so an attack that wipes out the
        // food shows no hit effect and reports false.
        if (stock.GetComponent<Stock>().KnockOut(damage))
        {
            visualizeDamage(damage);
            return true;
        };
        return false;
    }

    private IEnumerator GetHit()
    {
        transform.GetComponent<SpriteRenderer>().color = Color.red;
        yield return new WaitForSeconds(0.3f);
        transform.GetComponent<SpriteRenderer>().color = Color.white;
    }


    private void visualizeDamage(int damage)
    {
        StartCoroutine(GetHit());
        // The popup lands up to one unit off the anthill's centre on each axis, so repeated hits
        // don't stack on one spot.
        Vector3 vector = new Vector3(transform.position.x + Random.Range(-1f, 1f), transform.position.y + Random.Range(-1f, 1f), transform.position.z);
        GameObject textPopUp = Instantiate(floatingText, vector, Quaternion.identity, transform.parent);

        var mesh = textPopUp.GetComponentInChildren<TextMesh>();
        mesh.fontSize = mesh.fontSize * 2;
        mesh.text = damage.ToString();
    }

}
