/*
 * Returns the camera from the underground view to the surface when this object is clicked. Clicks
 * that land on UI elements are ignored, and so are requests made while the pause menu is blocking
 * input.
 */
using UnityEngine;

public class AnthillExit : MonoBehaviour
{
    private GameObject mainCamera;
    private PauseMenu pauseMenu;
    private MainSession mainSession;

    // Start is called before the first frame update
    private void Start()
    {
        mainSession = FindObjectOfType<MainSession>();
        pauseMenu = FindObjectOfType<PauseMenu>();
        mainCamera = FindObjectOfType<CameraController>().gameObject;
    }

    public void OutOfAnthill()
    {
        if (pauseMenu.IsBlocked())
        {
            return;
        }
        mainCamera.GetComponent<CameraController>().setUnderWorld(false);
    }

    private void OnMouseUp()
    {
        if (!mainCamera.GetComponent<CameraController>().IsPointerOverUIObject())
        {
            OutOfAnthill();
        }
    }
}
