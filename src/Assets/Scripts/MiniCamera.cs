/*
 * Moves the camera with a one-finger drag and keeps it within bounds: above ground, the top
 * tilemap's area inset by half the visible view; underground, the underworld sprite's area.
 * Dragging is ignored while blocked, while the pause menu is open, while underground, or when the
 * pointer is over UI. Update clamps the position every frame regardless and pins z at -10.
 * setUnderWorld remembers the surface position, jumps to the underworld, and later returns to the
 * remembered spot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class MiniCamera : MonoBehaviour
{
    // Adjust the speed for the application.
    public int cameraDragSpeed = 24;
    /// <summary>
    /// Overwritten in Start with twice the orthographic size, which is the full visible height.
    /// </summary>
    public float vertExtent = 24;
    float touchesPrevPosDifference, touchesCurPosDifference, zoomModifier;
    float zoomModifierSpeed = 0.05f;

    Vector2 firstTouchPrevPos, secondTouchPrevPos;

    private float pointer_x, pointer_y;

    private bool isBlocked;
    private bool isUnderWorld;

    //Boundaries
    float minX, maxX, minY, maxY, Under_minX, Under_maxX, Under_minY, Under_maxY;
    public SpriteRenderer underworld;
    
    //Default position to return after underground exploring
    public Vector3 positionKeeper;
    public UnityEngine.Tilemaps.Tilemap tilemapTop;
    public GameObject tilemap;
    float horzExtent;
    int cullingMask;
    Camera mainCamera;
    PauseMenu pauseMenu;
    Shop shop;

    void Start()
    {
        pauseMenu = FindObjectOfType<PauseMenu>();
        shop = FindObjectOfType<Shop>();
        mainCamera = GetComponent<Camera>();

        RecountBoundaries();
        
        vertExtent = mainCamera.orthographicSize * 2f;
        horzExtent = vertExtent * mainCamera.aspect;
        
        // These bounds keep the view inside the tilemap. For example, orthographicSize 5 and
        // aspect 2 give a view 10 high and 20 wide, so minX is origin.x + 11 and maxX is origin.x
        // + size.x - 10.
        minX = tilemapTop.origin.x + horzExtent / 2+1;
        maxX = (tilemapTop.origin.x + tilemapTop.size.x) - (horzExtent / 2);
        minY = tilemapTop.origin.y + (vertExtent / 2)+1;
        maxY = (tilemapTop.origin.y + tilemapTop.size.y) - (vertExtent / 2)+2;

        // The underworld bounds are centred on the sprite's rect position, extending half the
        // sprite's size to each side.
        Under_minX = underworld.sprite.rect.position.x - underworld.size.x / 2;
        Under_maxX = underworld.sprite.rect.position.x + underworld.size.x / 2;
        Under_minY = underworld.sprite.rect.position.y - underworld.size.y / 2;
        Under_maxY = underworld.sprite.rect.position.y + underworld.size.y / 2;

        cullingMask = mainCamera.cullingMask;
    }

    public void RecountBoundaries()
    {
    }


    void TouchInteraction()
    {
        if (!isBlocked)
        {
            if (pauseMenu.IsBlocked())
                return;
            if (isUnderWorld)
                return;

            // The test needs exactly one touch, so two-finger gestures never move the camera here.
            if (Input.touchCount == 1 && !IsPointerOverUIObject())
            {
                if (Input.touchCount > 0)
                {
                    pointer_x = Input.touches[0].deltaPosition.x;
                    pointer_y = Input.touches[0].deltaPosition.y;
                }
                // Moves against the finger's delta, scaled by 0.1, so a 50-pixel swipe to the
                // right shifts the camera 5 units left and the scene follows the finger.
                transform.Translate(-pointer_x * 0.1f, -pointer_y * 0.1f, 0);
                Vector3 position = transform.position;
                if (isUnderWorld)
                {
                    position.x = Mathf.Clamp(transform.position.x, Under_minX, Under_maxX);
                    position.y = Mathf.Clamp(transform.position.y, Under_minY, Under_maxY);
                }
                else
                {
                    position.x = Mathf.Clamp(transform.position.x, minX, maxX);
                    position.y = Mathf.Clamp(transform.position.y, minY, maxY);
                }

                transform.position = position;

                Debug.Log(pointer_x + " " + pointer_y);
            }
        }

    }

    void Update()
    {
        TouchInteraction();
        Vector3 pos = transform.position;
        if (isUnderWorld)
        {
            pos.x = Mathf.Clamp(transform.position.x, Under_minX, Under_maxX);
            pos.y = Mathf.Clamp(transform.position.y, Under_minY, Under_maxY);
        }
        else
        {
            pos.x = Mathf.Clamp(transform.position.x, minX, maxX);
            pos.y = Mathf.Clamp(transform.position.y, minY, maxY);
        }

        // z is forced to -10 every frame, so the z of 2 set in setUnderWorld lasts only until the
        // next Update.
        transform.position = new Vector3(pos.x, pos.y, -10f);
    }

    public void blockCamera(bool value)
    {
        isBlocked = value;
    }

    /// <summary>
    /// Entering stores the current position and moves to the underworld sprite's rect position;
    /// leaving returns to the stored position.
    /// </summary>
    public void setUnderWorld(bool value)
    {
        if (value)
        {
            positionKeeper = transform.position;
            transform.position = new Vector3(underworld.sprite.rect.position.x, underworld.sprite.rect.position.y, 2f);
        }
        else
        {
            transform.position = positionKeeper;
        }
        isUnderWorld = value;
    }

    /// <summary>
    /// Raycasts the UI at Input.mousePosition through the current EventSystem; any hit counts as
    /// being over UI.
    /// </summary>
    public bool IsPointerOverUIObject()
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }
}
