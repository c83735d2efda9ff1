/*
 * Drives the main orthographic camera. One-finger drags pan it within bounds taken from a tilemap,
 * two-finger pinches zoom it on the surface, and Escape toggles the pause menu or closes the shop.
 * setUnderWorld swaps between the surface and a fixed underground view, saving the surface
 * position and zoom to restore later. blockCamera stops touch input here and passes the same flag
 * to the minimap camera. The pan limits depend on zoom and screen aspect, so they are recomputed
 * each time the zoom changes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

public class CameraController : MonoBehaviour
{
    private float touchesPrevPosDifference;
    private float touchesCurPosDifference;
    private float zoomModifier;

    private Vector2 firstTouchPrevPos;
    private Vector2 secondTouchPrevPos;

    private float pointer_x;
    private float pointer_y;

    public float scroll;

    [SerializeField]
    private float zoomModifierSpeed = 0.05f;

    public int cameraDragSpeed = 24;

    public float maxZ = -45f;
    public float minZ = -8f;

    /// <summary>
    /// Set through blockCamera while an overlay such as the shop is open; touch input is ignored
    /// while it is set.
    /// </summary>
    private bool isBlocked;

    private bool isUnderWorld;

    private float minX;
    private float maxX;
    private float minY;
    private float maxY;

    private float Under_minX;
    private float Under_maxX;
    private float Under_minY;
    private float Under_maxY;

    public SpriteRenderer underworld;

    /// <summary>
    /// Surface camera position, saved on entering the underground view and restored on leaving it.
    /// </summary>
    public Vector3 positionKeeper;
    private float orthographicSizeKeeper;

    public Tilemap tilemapTop;
    public Tilemap underground;
    public GameObject tilemap;

    private float vertExtent;

    private float horzExtent;

    /// <summary>
    /// Original culling mask, kept so the underground view can hide layer 10 and the surface view
    /// can restore the mask exactly.
    /// </summary>
    private int cullingMask;

    private MiniCamera minicamera;

    public Text fpsText;
    private float deltaTime;

    private Camera mainCamera;

    private PauseMenu pauseMenu;
    private Shop shop;

    private void Start()
    {
        minicamera = FindObjectOfType<MiniCamera>();
        pauseMenu = FindObjectOfType<PauseMenu>();
        shop = FindObjectOfType<Shop>();
        mainCamera = GetComponent<Camera>();

        RecountBoundaries();
        Under_minX = underground.origin.x;
        Under_maxX = underground.origin.x + underground.size.x;
        Under_minY = underground.origin.y;

        Under_maxY = underground.origin.y + underground.size.y;

        cullingMask = mainCamera.cullingMask;

    }

    public void RecountBoundaries()
    {
        vertExtent = GetComponent<Camera>().orthographicSize;
        // Half-width of the view in world units: size 8 on a 1920x1080 screen gives about 14.2.
        horzExtent = vertExtent * Screen.width / Screen.height;


        // Surface limits apply to the camera centre and stay half a view inside the tilemap, with
        // small offsets of 1 and 2 units.
        minX = tilemapTop.origin.x + horzExtent +1;
        maxX = tilemapTop.origin.x + tilemapTop.size.x - horzExtent;
        minY = tilemapTop.origin.y + vertExtent + 1;
        maxY = tilemapTop.origin.y + tilemapTop.size.y - vertExtent +2;
    }


    private void TouchInteraction()
    { 
        if (!isBlocked)
        {
            if (pauseMenu.IsBlocked())
            {
                return;
            }
            // Zooming
            if (Input.touchCount == 2)
            {


                // Zoom is disabled underground, where the size is fixed at 8.
                if (isUnderWorld)
                {
                    return;
                }

                Touch firstTouch = Input.GetTouch(0);
                Touch secondTouch = Input.GetTouch(1);

                firstTouchPrevPos = firstTouch.position - firstTouch.deltaPosition;
                secondTouchPrevPos = secondTouch.position - secondTouch.deltaPosition;

                touchesPrevPosDifference = (firstTouchPrevPos - secondTouchPrevPos).magnitude;
                touchesCurPosDifference = (firstTouch.position - secondTouch.position).magnitude;

                // The zoom amount is how fast the fingers move relative to each other, scaled by
                // zoomModifierSpeed. Whether they moved apart or together decides the direction.
                zoomModifier = (firstTouch.deltaPosition - secondTouch.deltaPosition).magnitude * zoomModifierSpeed;

                if (touchesPrevPosDifference > touchesCurPosDifference)
                {
                    GetComponent<Camera>().orthographicSize += zoomModifier;
                }

                if (touchesPrevPosDifference < touchesCurPosDifference)
                {
                    GetComponent<Camera>().orthographicSize -= zoomModifier;
                }
                // Size stays between 6 and 15, and the pan limits are rebuilt for the new view
                // width.
                mainCamera.orthographicSize = Mathf.Clamp(mainCamera.orthographicSize, 6, 15);
                RecountBoundaries();

            }
            // Camera draging
            else if (Input.touchCount == 1)
            {
                if (Input.touchCount > 0)
                {
                    pointer_x = Input.touches[0].deltaPosition.x;
                    pointer_y = Input.touches[0].deltaPosition.y;
                }
                // The camera moves opposite the finger, scaled by zoom: at size 10 a 100-pixel
                // drag moves 2.5 units.
                this.transform.Translate(-pointer_x * 0.0025f * mainCamera.orthographicSize, -pointer_y * 0.0025f * mainCamera.orthographicSize, 0f);

                // Clamp if we are too far away from our world
                var position = this.transform.position;
                if (isUnderWorld)
                {
                    // Underground limits are the raw tilemap bounds, without the half-view margin
                    // used on the surface.
                    position.x = Mathf.Clamp(this.transform.position.x, Under_minX, Under_maxX);
                    position.y = Mathf.Clamp(this.transform.position.y, Under_minY, Under_maxY);
                }
                else
                {
                    position.x = Mathf.Clamp(this.transform.position.x,minX, maxX);
                    position.y = Mathf.Clamp(this.transform.position.y, minY, maxY);
                }
                this.transform.position = position;
            }
        }
    }

    private void Update()
    {
        ShowFPS();

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // When underworld is assigned and the camera is blocked, Escape first closes an open
            // pause menu and otherwise closes the shop and unblocks. In every other case it
            // toggles the pause menu.
            if (underworld && isBlocked)
            {
                if (pauseMenu.IsBlocked())
                {
                    pauseMenu.HidePauseMenu();
                }
                else
                {
                    shop.OffUi();
                    isBlocked = false;
                }
            }
            else
            {
                if (pauseMenu.IsBlocked())
                {
                    pauseMenu.HidePauseMenu();
                }
                else
                {
                    pauseMenu.ShowPauseMenu();
                }
            }
        }


        TouchInteraction();

    }

    public void blockCamera(bool value)
    {
        isBlocked = value;
        minicamera.blockCamera(value);
    }

    public void setUnderWorld(bool value)
    {
        if (value)
        {
            orthographicSizeKeeper = mainCamera.orthographicSize;
            // Entering the underground view saves the surface zoom and position, then applies a
            // fixed size and position and a mask that drops layer 10.
            mainCamera.orthographicSize = 8;
            mainCamera.cullingMask = (~(1 << 10)) & cullingMask;
            positionKeeper = transform.position;
            transform.position = new Vector3(4, 8, 2);
        }
        else
        {
            mainCamera.orthographicSize = orthographicSizeKeeper;
            mainCamera.cullingMask = cullingMask;
            transform.position = positionKeeper;
        }
        isUnderWorld = value;
    }

    private void ShowFPS()
    {
        if (fpsText != null)
        {
            // Smooths frame time with a moving average that takes a tenth of each new sample, so
            // the shown FPS doesn't jump every frame.
            deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
            float fps = 1.0f / deltaTime;
            fpsText.text = fps.ToString();
        }
    }

    public bool IsPointerOverUIObject()
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> result = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, result);
        // True when any UI raycast target lies under Input.mousePosition.
        return result.Count > 0;
    }

}
