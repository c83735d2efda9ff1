/*
 * Holds a pile of food that is eaten one or more units at a time. It swaps to smaller sprites as
 * it shrinks and removes itself through MainSession when it runs out.
 */
using UnityEngine;

public class Food : MonoBehaviour {
    int foodCount;
    int foodCountOnCreated;
    public string typeOfFood;
    public Sprite[] sprites;
    int SpriteCounter = 1;
    // Use this for initialization
    void Start () {
        // Integer Random.Range excludes the max, so a pile starts with 12 to 19 units.
        foodCount = Random.Range(12, 20);
        foodCountOnCreated = foodCount;
	}

    public string GetTypeOfFood()
    {
        return typeOfFood;
    }
    public int GetFoodCount()
    {
        return foodCount;
    }

    public void SetFood(int count)
    {
        // Adding one and then eating leaves exactly count units and runs the sprite check. A count
        // of 0 or less destroys the pile.
        foodCount = count+1;
        eat();
    }

    public bool eat()
    {
        if (foodCount > 1)
        {
            foodCount -= 1;
            // Sprites change at fifths of the starting size. With 15 units they change at 12, 9, 6
            // and 3, showing sprites[4] down to sprites[1].
            if(foodCount == foodCountOnCreated - (foodCountOnCreated/5*SpriteCounter) && sprites.Length != 0 && 5 - SpriteCounter >= 0)
            {
                GetComponent<SpriteRenderer>().sprite = sprites[5 - SpriteCounter];
                SpriteCounter++;
            }
            return true;
        }
        else
        {
            // Eating the last unit destroys the pile; both branches return true.
            FindObjectOfType<MainSession>().GetComponent<MainSession>().RemoveApple();
            Destroy(gameObject);
            return true;
        }
    }

    public bool eat(int count)
    {
        if (foodCount > 1)
        {
            foodCount -= count;
            // The sprite changes only when the count lands exactly on a threshold. After the fifth
            // change, sprites[0] is shown.
            if (foodCount == foodCountOnCreated - (foodCountOnCreated / 5 * SpriteCounter) && sprites.Length != 0)
            {
                if (5 - SpriteCounter >= 0)
                {
                    GetComponent<SpriteRenderer>().sprite = sprites[5 - SpriteCounter];
                    SpriteCounter++;
                }
                else
                {
                    GetComponent<SpriteRenderer>().sprite = sprites[0];
                }
            }
            return true;
        }
        else
        {
            FindObjectOfType<MainSession>().GetComponent<MainSession>().RemoveApple();
            Destroy(gameObject);
            return true;
        }
    }
}
