/*
 * Runs the ant-ordering shop. Players queue ant types, and an order is accepted only if the
 * stock's food covers every queued ant's requiredFood. A coroutine polls the head of the queue and
 * sends underground workers for food until its requirement is met, then spawns that ant's prefab.
 * orderList holds BasicAnt instances that are read only for antType and requiredFood, while
 * currentFood and requiredFood track progress on the head entry. Awake must build the list before
 * SetOrderList restores a saved queue.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Shop : MonoBehaviour
{
    public GameObject ShopUI;
    public GameObject BlackWorker;
    public GameObject RedWorker;
    public GameObject GoldWorker;
    private GameObject stock;
    private GameObject GameLogic;
    public GameObject antInfo;
    private GameObject cameraScript;
    public GameObject curtain;
    private List<UnderGroundWorker> antsWorkers;

    /// <summary>
    /// Per-type counts for the UI, keyed by the same names that GetAnt and getPrefab accept.
    /// </summary>
    private Dictionary<string, int> orderCount = new Dictionary<string, int>(3);

    public int currentFood;
    public float requiredFood;
    public List<BasicAnt> orderList;
    public GameObject cameraScipt;
    private PauseMenu pauseMenu;

    public void SetOrderList(List<string> saveList)
    {
        foreach (var item in saveList)
        {
            orderList.Add(GetAnt(item));
        }
        if (orderList.Count != 0)
        {
            // Only the head's requirement is tracked; currentFood is not touched here.
            requiredFood = orderList[0].requiredFood;
        }
    }

    public int getCurrentFood()
    {
        return currentFood;
    }

    public void setCurrentFood(int food)
    {
        currentFood = food;
    }

    public List<BasicAnt> GetOrderList()
    {
        return orderList;
    }

    // Start is called before the first frame update
    private void Start()
    {
        pauseMenu = FindObjectOfType<PauseMenu>();
        cameraScipt = FindObjectOfType<CameraController>().gameObject;

        GameLogic = FindObjectOfType<MainSession>().gameObject;
        cameraScript = FindObjectOfType<CameraController>().gameObject;
        orderCount.Add("Black", 0);
        orderCount.Add("Red", 0);
        orderCount.Add("Gold", 0);
        StartCoroutine(WaitForFood());
    }

    private void Awake()
    {
        orderList = new List<BasicAnt>();
        stock = FindObjectOfType<Stock>().gameObject;
        antsWorkers = FindObjectsOfType<UnderGroundWorker>().ToList();
    }

    public void RecountOrder()
    {
        // Drops ants from the tail of the queue until stock food covers the queue plus the
        // requiredFood of a fresh UnderGroundWorker, then refreshes the UI. Emptying the queue
        // resets the head's progress.
        UnderGroundWorker worker = new UnderGroundWorker();
        if (!isEnoughFood(worker))
        {
            if (orderList.Count != 0)
            {
                orderList.RemoveAt(orderList.Count - 1);
                if (orderList.Count == 0)
                {
                    currentFood = 0;
                    requiredFood = 0;
                }
            }
            RecountOrder();
        }
        else
        {
            setUIinformation();
        }
    }

    private void OnMouseUp()
    {
        if (!EventSystem.current.IsPointerOverGameObject())
        {
            if (pauseMenu.IsBlocked())
            {
                return;
            }
            if (!cameraScipt.GetComponent<CameraController>().IsPointerOverUIObject())
            {
                ActivateUI();
            }
        }


    }

    private void setCount()
    {
        // Counts are rebuilt from scratch; ant types outside the three keys are not counted.
        var keys = orderCount.Keys.ToList();
        foreach (var item in keys)
        {
            orderCount[item] = 0;
        }
        for (int i = 0; i < orderList.Count; i++)
        {
            foreach (var key in keys)
            {
                if (orderList[i].antType == key)
                {
                    orderCount[key]++;
                }
            }

        }
    }

    public void AddUndegroundWorker(UnderGroundWorker newWorker)
    {
        antsWorkers.Add(newWorker);
    }

    public void setUIinformation()
    {
        if (orderList.Count == 0)
        {
            ClearShop();
        }
        else
        {
            // Only the head's bar is filled, from currentFood over requiredFood: 3 of 10 gives
            // 0.3. Bars for other types keep whatever fill they had.
            string requiredAnt = orderList[0].antType;
            setCount();
            foreach (var key in orderCount.Keys){
                ShopUI.transform.Find("Grid/GameObject/" + key + "/Status/Count").GetComponent<Text>().text = orderCount[key].ToString();
            }
            if (requiredFood != 0)
            {
                ShopUI.transform.Find("Grid/GameObject/" + requiredAnt + "/Status/BarFiller").GetComponent<Image>().fillAmount = currentFood / requiredFood;
            }
            else
            {
                ShopUI.transform.Find("Grid/GameObject/" + requiredAnt + "/Status/BarFiller").GetComponent<Image>().fillAmount = 0;
            }
        
        }
    }

    public void createWorker(string type)
    {
        BasicAnt orderedAnt = GetAnt(type);
        // An order is accepted only if stock food covers all queued requirements plus the new one;
        // otherwise it is ignored without feedback. requiredFood is always reset to the head's
        // value.
        if (isEnoughFood(orderedAnt))
        {
            orderList.Add(orderedAnt);
            requiredFood = orderList[0].requiredFood;
            setUIinformation();
        }
    }

    public void removeAnt(string type)
    {
        // Searches from the tail, so the most recently queued ant of that type is removed.
        // Removing the head discards its collected food and moves the target to the next ant, or
        // to 0 if none remain.
        for (int i = orderList.Count - 1; i >= 0; --i)
        {
            if (orderList[i].antType == type)
            {
                orderList.RemoveAt(i);
                if (i == 0)
                {
                    currentFood = 0;
                    requiredFood = orderList.Count != 0 ? orderList[0].requiredFood : 0;
                }
                setUIinformation();
                return;
            }
        }
    }


    public BasicAnt GetAnt(string type)
    {
        switch (type)
        {
            case "Black":
                return new Worker();
            case "Red":
                return new Scout();
            case "Gold":
                return new Guardian();
        }
        // Unknown type names give null.
        return null;
    }





    private IEnumerator WaitForFood()
    {
        while (true)
        {
            // requiredFood 0 means nothing is being built, so workers are stopped; the loop checks
            // every 0.3 seconds.
            if (requiredFood == 0)
            {
                foreach (var item in antsWorkers)
                {
                    item.StopAction();
                }
                yield return new WaitForSeconds(0.3f);
            }
            else if (currentFood < requiredFood)
            {
                foreach (var item in antsWorkers)
                {
                    item.OrderFood();
                }
                yield return new WaitForSeconds(0.3f);
            }
            else
            {
                if (orderList.Count != 0)
                {
                    // The head is complete. Its prefab spawns 2 units deeper in z as a child of
                    // the shop and the session counts a new ant. Progress then resets, the head is
                    // removed and the next ant's requirement is loaded.
                    Instantiate(getPrefab(orderList[0].antType), new Vector3(transform.position.x, transform.position.y, transform.position.z + 2), Quaternion.identity, transform);
                    GameLogic.GetComponent<MainSession>().AddAnt();
                    currentFood = 0;
                    requiredFood = 0;
                    setUIinformation();
                    orderList.RemoveAt(0);
                    if (orderList.Count != 0)
                    {
                        setUIinformation();
                        requiredFood = orderList[0].requiredFood;
                        yield return new WaitForSeconds(0.1f);
                    }
                    else
                    {
                        ClearShop();
                        yield return new WaitForSeconds(0.1f);
                    }
                }
                yield return new WaitForSeconds(0.1f);
            }
        }
    }

    private bool isEnoughFood(BasicAnt antToOrder)
    {
        int foodSum = 0;
        foreach (var item in orderList)
        {
            foodSum += item.requiredFood;
        }
        // With 25 food in stock and queued needs of 10 and 8, a new ant needing 8 is refused
        // because 25 - 26 is negative; exactly zero left is accepted.
        if ((stock.GetComponent<Stock>().GetFoodInfo() - (foodSum + antToOrder.requiredFood)) >= 0)
        {
            return true;
        }
        return false;

    }




    private void ClearShop()
    {
        foreach (var key in orderCount.Keys)
        {
            ShopUI.transform.Find("Grid/GameObject/" + key + "/Status/Count").GetComponent<Text>().text = "0";
            ShopUI.transform.Find("Grid/GameObject/" + key + "/Status/BarFiller").GetComponent<Image>().fillAmount = 0;
        }
    }

    private GameObject getPrefab(string type)
    {
        switch (type)
        {
            case "Black":
                return BlackWorker;
            case "Gold":
                return GoldWorker;
            case "Red":
                return RedWorker;
        }
        return null;
    }
    public void GetFood(int count)
    {
        currentFood = currentFood + count;
        setUIinformation();
    }

    public void ActivateUI()
    {
        // Opening shows the curtain and refreshes the counts first; the camera is blocked whenever
        // the shop ends up visible.
        if (!ShopUI.activeSelf)
        {
            curtain.SetActive(true);
            setUIinformation();
        }
        ShopUI.SetActive(!ShopUI.activeSelf);
        cameraScript.GetComponent<CameraController>().blockCamera(ShopUI.activeSelf);
    }

    public void OffUi()
    {
        // Closes the shop, curtain and ant info together and frees the camera; does nothing if the
        // shop is already hidden.
        if (ShopUI.activeSelf)
        {
            ShopUI.SetActive(false);
            curtain.SetActive(false);
            cameraScript.GetComponent<CameraController>().blockCamera(false);
            antInfo.SetActive(false);
        }

    }

    public void ShowTextInfo(string type)
    {
        if (!antInfo.activeSelf)
        {
            antInfo.SetActive(true);
        }
        antInfo.GetComponentInChildren<Text>().text = GetAntInfo(type);
    }

    private string GetAntInfo(string type)
    {
        return TextManager.GetAntInformation(type);
    }

}
