/*
 * Carries single food units from the stock to the Shop object inside the anthill, one step per
 * call. OrderFood returns false while a walk is running. Otherwise BringFoodToQueen starts a walk,
 * picks up a unit at the stock, or hands it over at the Shop. Only the hand-over returns true, so
 * callers repeat OrderFood until it succeeds.
 */
using UnityEngine;

public class UnderGroundWorker : BasicAnt
{
    GameObject queen;
    bool isFinished;
    bool isHaveTask;
    public int taskCOunt;
    public UnderGroundWorker()
    {
    }
    private void Start()
    {
        requiredFood = 0;
        moveSpeed = 1.6f;
        animator = GetComponent<Animator>();
        queen = FindObjectOfType<Shop>().gameObject;
    }
    private void Awake()
    {
        stock = FindObjectOfType<Stock>().gameObject;
        foodKeeper = transform.GetChild(0).gameObject;
    }
    public bool OrderFood()
    {
        if (isBusy())
        {
            return false;
        }
        else
            return BringFoodToQueen();
    }
    public void StopAction()
    {
        // Cancels the current walk and clears the busy flag, so the next OrderFood can start a new
        // step.
        StopAllCoroutines();
        isInCoroutine = false;
    }
    private bool BringFoodToQueen()
    {
        if (foodPieces == 0)
        {
            if (CheckEqual(transform.parent.position, stock.transform.position))
            {
                stock.GetComponent<Stock>().takeFood(1);
                foodPieces = 1;
                foodKeeper.SetActive(true);
                return false;
            }
            else
            {
                StartCoroutine(DirectMove(stock.transform.position));
                return false;
            }
        }
        else
        {
            if (CheckEqual(transform.parent.position, queen.transform.position))
            {
                queen.GetComponent<Shop>().GetFood(1);
                foodPieces = 0;
                foodKeeper.SetActive(false);
                return true;
            }
            else
            {
                StartCoroutine(DirectMove(queen.transform.position));
                return false;
            }
        }
    }
}
