/*
 * Shows one of three food-part sprites chosen by name. An unrecognised name leaves the current
 * sprite in place.
 */
using UnityEngine;

public class FoodKeeper : MonoBehaviour
{
	public Sprite[] sprites;
	public void SetFoodImage(string name)
    {
        switch (name)
        {
            case "Red_mushroom_part":
                GetComponent<SpriteRenderer>().sprite = sprites[0];
                break;
            case "Brown_mushroom_part":
                GetComponent<SpriteRenderer>().sprite = sprites[1];
                break;
            case "Crab_part":
                GetComponent<SpriteRenderer>().sprite = sprites[2];
                break;
        }
    }

    public string GetFoodName()
    {
        // Returns the sprite asset's own name, not the string passed to SetFoodImage.
        return GetComponent<SpriteRenderer>().sprite.name;
    }
}
