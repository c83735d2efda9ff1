/*
 * Holds the colony's food count and reports every change through UpdateFoodInfo, except a direct
 * SetFood. KnockOut removes food lost to attacks, floors it at zero and makes the shop drop orders
 * it can no longer afford. takeFood withdraws only when enough remains.
 */
using UnityEngine;

public class Stock : MonoBehaviour
{
    private MainSession mainSession;
    private Shop shop;
    public int food = 25;

    private void Start()
    {
        shop = FindObjectOfType<Shop>();
        mainSession = FindObjectOfType<MainSession>();
        mainSession.UpdateFoodInfo(food);
    }

    public void SetFood(int count)
    {
        food = count;
    }

    public bool KnockOut(int value)
    {
        // Returns true only when food is left: 10 food hit for 10 drops to 0 and returns false.
        if (food - value > 0)
        {
            food = food - value;
            shop.RecountOrder();
            mainSession.UpdateFoodInfo(food);
            mainSession.FoodDamage();
            return true;
        }
        else
        {
            food = 0;
            shop.RecountOrder();
            mainSession.FoodDamage();
            mainSession.UpdateFoodInfo(food);
            return false;
        }
    }

    public int GetFoodInfo()
    {
        return food;
    }

    public void PutFood(int pieces)
    {
        food = food + pieces;
        mainSession.UpdateFoodInfo(food);
    }

    public bool takeFood(int pieces)
    {
        if ((food - pieces) >= 0)
        {
            food = food - pieces;
            mainSession.UpdateFoodInfo(food);
            return true;
        }
        return false;
    }
}
