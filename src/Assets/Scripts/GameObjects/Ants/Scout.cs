/*
 * Drives a scout ant that roams far from the anthill, remembers food it touches and recruits
 * workers to it. FixedUpdate calls Think, which acts only when no coroutine is running. With
 * foodCoordinates set it follows TellAboutFood, otherwise RandomMove. OnTriggerEnter2D records
 * food, passes its coordinates to workers it touches through Worker.GetFoodCoord, and drops
 * everything on contact with a crab. A zero vector in foodCoordinates means no food is known.
 */
using UnityEngine;

public class Scout : BasicAnt
{
    /// <summary>
    /// Counts how many more workers may be recruited for the current food; it is set when the scout
    /// reaches that food.
    /// </summary>
    private int antsToTellAboutFood;
    private Food foodToEat;
    bool isToldAboutFood;
    /// <summary>
    /// Holds the last food reported, so OnTriggerEnter2D does not report the same pile twice in a
    /// row.
    /// </summary>
    private Vector3 lastFoodPosition;
    /// <summary>
    /// Lets scouts roam out to three times mainSession.maxDistanceLength from the entrance.
    /// </summary>
    private float maxRouteLengthModifier = 3;
    public Scout()
    {
        antType = "Red";
        requiredFood = 6;
    }
    public void Awake()
    {
        foodKeeper = transform.Find("FoodKeeper").gameObject;
    }
    void Start()
    {
        mainSession = FindObjectOfType<MainSession>();
        antType = "Red";
        requiredFood = 5;
        health = 34;
        attack = 2;
        stock = FindObjectOfType<Stock>().gameObject;
        moveSpeed = 1.2f;
        anthillEnter = GameObject.FindObjectOfType<Anthill>().gameObject.transform.position;
        anthillExit = GameObject.FindObjectOfType<AnthillExit>().gameObject.transform.position;
        animator = GetComponent<Animator>();
    }

    void FixedUpdate()
    {
        Think();
    }
    private void Think()
    {
        if (!isInCoroutine)
        {
            if (foodCoordinates != default(Vector3))
            {
                TellAboutFood();
            }
            else
            {
                RandomMove();
            }
        }
    }
    private void TellAboutFood()
    {
        // Underground, the scout unloads into the stock. Once it is empty, it clears
        // foodCoordinates and heads for the exit, which returns Think to RandomMove.
        if (isUnderGround)
        {
            if (foodPieces == 0)
            {
                foodCoordinates = default(Vector3);
                StartCoroutine(DirectMove(anthillExit));
            }
            else
            {
                if (CheckEqual(transform.parent.position, stock.transform.position))
                {
                    stock.GetComponent<Stock>().PutFood(foodPieces);
                    foodPieces = 0;
                    foodKeeper.SetActive(false);
                }
                else
                {
                    StartCoroutine(DirectMove(stock.transform.position));
                }
            }
        }
        else
        {
            // Above ground, the scout takes a sample at the food, then walks to the entrance and
            // calls InAnthill.
            if (CheckEqual(transform.parent.position, foodCoordinates))
            {
                // Allows one recruit per 10 food units, with a minimum of one: 35 units gives 3,
                // and 7 units gives 0, which falls back to 1.
                antsToTellAboutFood = foodToEat.GetFoodCount() / 10 > 0 ? foodToEat.GetFoodCount() / 10 : 1;
                // SetFood adds a piece without calling eat, so the pile's count is not reduced
                // here.
                SetFood(foodToEat.GetTypeOfFood());
                StartCoroutine(DirectMove(anthillEnter));
            }
            else
            {
                if (foodPieces == 0)
                {
                    StartCoroutine(DirectMove(foodCoordinates));
                }
                else
                {

                    if (CheckEqual(transform.parent.position, anthillEnter))
                    {
                        InAnthill();
                    }
                    else
                    {
                        StartCoroutine(DirectMove(anthillEnter));
                    }
                }
            }
        }
    }
    public void SetFood(string name)
    {
        // Null or empty names add nothing; otherwise the scout carries one more piece and shows
        // its image on foodKeeper.
        if (name == string.Empty || name == null)
        {
            return;
        }
        foodPieces++;
        foodKeeper.SetActive(true);
        foodKeeper.GetComponent<FoodKeeper>().SetFoodImage(name);
    }
    public string GetFoodInfo()
    {
        if (foodPieces != 0)
        {
            return foodKeeper.GetComponent<FoodKeeper>().GetFoodName();
        }
        return string.Empty;
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {

        switch (collision.tag)
        {
            case "Food":
                {
                    // Food within 15 units of the anthill entrance is ignored, as is the pile just
                    // reported.
                    if (Vector3.Distance(collision.gameObject.transform.position, anthillEnter) < 15)
                        break;
                    if (CheckEqual(lastFoodPosition, collision.transform.position))
                    {
                        break;
                    }
                    // A new pile is recorded only when no food is known. Touching the known pile
                    // again refreshes foodToEat.
                    if (foodCoordinates == default(Vector3))
                    {
                        foodCoordinates = collision.transform.position;
                        foodToEat = collision.transform.gameObject.GetComponent<Food>();
                        lastFoodPosition = foodCoordinates;
                    }
                    else
                    if (foodCoordinates == collision.gameObject.transform.position)
                    {
                        foodToEat = collision.transform.gameObject.GetComponent<Food>();
                    }
                    break;
                }
            case "Worker":
                {
                    // GetFoodCoord returns true only when that worker had no target, so workers
                    // that are already busy do not use up the count.
                    if (foodCoordinates != default(Vector3) && antsToTellAboutFood > 0)
                    {
                        isToldAboutFood = collision.gameObject.GetComponent<Worker>().GetFoodCoord(foodCoordinates);
                        if (isToldAboutFood)
                        {
                            antsToTellAboutFood--;
                        }
                    }
                    break;
                }
            case "Crab":
                {
                    // A crab makes the scout forget the food and drop its load. StopAllCoroutines
                    // cancels the current walk before it runs to the entrance.
                    foodCoordinates = default(Vector3);
                    foodPieces = 0;
                    foodKeeper.SetActive(false);
                    StopAllCoroutines();
                    StartCoroutine(DirectMove(anthillEnter));
                    break;
                }
        }
    }
    private void RandomMove()
    {
        if (isUnderGround)
        {
            // CheckEqual ignores z, so the z of 20 does not affect the test.
            if (CheckEqual(transform.parent.position, new Vector3(anthillExit.x, anthillExit.y, 20)))
            {
                OutAnthill();
            }
            else
            {
                StartCoroutine(DirectMove(anthillExit));
            }
        }
        else
        {
            if (Vector3.Distance(anthillEnter, transform.parent.position) < maxRouteLengthModifier * mainSession.maxDistanceLength)
            {
                // This gives 4 to 9 random steps; for example, a roll of 0.57 gives 5.
                steps = (int)(Random.Range(0.4f, 0.9f) * 10);
                generateDirection();
                StartCoroutine(Moving());
            }
            else
            {

                StartCoroutine(DirectMove(anthillEnter));
            }
        }
    }
}
