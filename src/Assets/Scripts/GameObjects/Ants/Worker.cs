/*
 * Drives the common worker ant, which wanders, gathers food into the stock and fights enemies it
 * touches. FixedUpdate calls Think, which acts only when no coroutine runs. Fighting comes first,
 * then a known food target, then a random walk. Targets come from touching food in
 * OnTriggerEnter2D or from a scout through GetFoodCoord, and a zero vector means there is none.
 * Each trip eats three units, unloads them into the stock and returns to the same pile.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
public class Worker : BasicAnt, IFightable
{
    [SerializeField] private bool isFindFood; //понимаем если сами нашли еду
    private int antsToTellAboutFood;
    private bool isToldAboutFood;
    /// <summary>
    /// Sets the wander radius: 1.5 times mainSession.maxDistanceLength around the entrance.
    /// </summary>
    const float maxRouteLengthModifier = 1.5f;
    private Vector3 homePosition;
    private Food foodToEat;
    [SerializeField] private Vector3 fightPosition;
    [SerializeField] private bool isInFight;
    [SerializeField] private BasicEnemy enemy;
    private GameObject popUpParent;
    private GameObject canvas;
    public GameObject healthBar;
    public Worker()
    {
        antType = "Black";
        requiredFood = 4;
    }
    public Worker(string type)
    {
        requiredFood = 1;
        antType = type;
    }
    public Worker(string type, Vector3 position, bool isUnderGround)
    {
        requiredFood = 1;
        antType = type;
        transform.parent.position = position;
        this.isUnderGround = isUnderGround;
    }
    private void Awake()
    {
        foodKeeper = transform.GetChild(0).gameObject;
    }
    void Start()
    {
        // Scene objects are looked up once by type, so MainSession, Anthill, AnthillExit, Shop and
        // Stock must exist when the worker starts.
        mainSession = FindObjectOfType<MainSession>();
        foodKeeper = transform.GetChild(0).gameObject;
        InitializeHealthBar();
        health = 34;
        attack = 2;
        initHealth = health;
        popUpParent = GameObject.Find("PopUpTextParent");
        moveSpeed = 0.6f;
        animator = GetComponent<Animator>();
        anthillEnter = GameObject.FindObjectOfType<Anthill>().gameObject.transform.position;
        anthillExit = GameObject.FindObjectOfType<AnthillExit>().gameObject.transform.position;
        homePosition = GameObject.FindObjectOfType<Shop>().transform.position;
        stock = FindObjectOfType<Stock>().gameObject;
    }
    private void InitializeHealthBar()
    {
        canvas = GameObject.Find("HidableCanvas");
        // The bar starts at the parent's position under HidableCanvas, follows this transform with
        // a (0, 6) offset, and stays hidden until a fight begins.
        healthBarKeeper = Instantiate(healthBar, transform.parent.position, Quaternion.identity, canvas.transform);
        healthBarKeeper.GetComponentInChildren<HealthBar>().SetHealthBarData(transform, canvas, healthBarKeeper.GetComponent<RectTransform>(), new Vector2(0, 6));
        healthBarKeeper.SetActive(false);
    }
    void FixedUpdate()
    {
        Think();
    }
    private void Think()
    {
        if (!isInCoroutine)
        {
            if (isInFight)
            {
                Attack();
            }
            else
            if (foodCoordinates != default(Vector3))
            {
                BringingFood();
            }
            else
            {
                RandomMove();
            }
        }
    }
    public void SetFood(string name)
    {
        // One trip carries three pieces, matching the eat(3) call in BringingFood; null or empty
        // names add nothing.
        if (name == string.Empty || name == null)
        {
            return;
        }
        foodPieces += 3;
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
    private void Attack()
    {
        // Acts only once the worker stands on its reserved slot. It then faces the enemy and
        // starts Fight, or leaves the fight when the enemy is gone.
        if (CheckEqual(transform.parent.position, fightPosition))
        {
            if (enemy != null)
            {
                Vector3 direction = enemy.gameObject.transform.parent.position - transform.parent.position;
                float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                Quaternion q = Quaternion.AngleAxis(angle, Vector3.forward);
                transform.rotation = Quaternion.Slerp(transform.rotation, q, 1);
                StartCoroutine(Fight());
            }
            else
            {
                healthBarKeeper.SetActive(false);
                isInFight = false;
            }
        }
    }
    private IEnumerator Fight()
    {
        // The busy flag keeps Think from calling Attack again while the loop runs.
        isInCoroutine = true;
        while (isInFight)
        {
            yield return new WaitForSeconds(1);
            // This check is false once Unity destroys the enemy, which ends the fight and hides
            // the bar; this loop does not re-aim between hits.
            if (enemy)
            {
                enemy.GetDamage(attack);
            }
            else
            {
                healthBarKeeper.SetActive(false);
                isInFight = false;
            }
        }
        isInCoroutine = false;
    }
    private void BringingFood()
    {
        if (isUnderGround)
        {
            // Underground, the worker unloads into the stock, then heads out through the exit.
            // foodCoordinates stays set, so it walks back to the same pile.
            if (foodPieces != 0)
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
            else
            {
                if (CheckEqual(transform.parent.position, anthillExit))
                {
                    OutAnthill();
                }
                else
                {

                    StartCoroutine(DirectMove(anthillExit));
                }
            }
        }
        else
        {
            if (CheckEqual(transform.parent.position, foodCoordinates))
            {
                // foodToEat comes from the trigger when the worker touches a pile at exactly
                // foodCoordinates. A null value here drops the target.
                if (foodToEat != null)
                {
                    // When eat(3) returns false the target is cleared, and Think falls back to
                    // RandomMove.
                    if (foodToEat.eat(3))
                    {
                        // Only a worker that found the pile itself computes a recruit count, one
                        // per 6 units left with a minimum of one: 20 units gives 3, and 4 units
                        // gives 1.
                        if (isFindFood) { antsToTellAboutFood = foodToEat.GetFoodCount() / 6 > 0 ? foodToEat.GetFoodCount() / 6 : 1; }
                        SetFood(foodToEat.GetTypeOfFood());
                        StartCoroutine(DirectMove(anthillEnter));
                    }
                    else
                    {
                        foodCoordinates = default(Vector3);
                    }
                }
                else
                {
                    isToldAboutFood = false;
                    foodCoordinates = default(Vector3);
                }
            }
            else
            {

                // With nothing carried it walks to the food; when loaded it walks to the entrance
                // and calls InAnthill there.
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
                steps = (int)(UnityEngine.Random.Range(0.4f, 0.9f) * 10);
                generateDirection();
                StartCoroutine(Moving());
            }
            else
            {
                StartCoroutine(DirectMove(anthillEnter));
            }
        }
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Food")
        {
            // A new pile is taken only when no target is known. Touching the known pile, as a
            // recruited worker does on arrival, fills in foodToEat.
            if (foodCoordinates == default(Vector3))
            {
                foodCoordinates = collision.transform.position;
                foodToEat = collision.transform.gameObject.GetComponent<Food>();
                isFindFood = true;

            }
            else
            if (foodCoordinates == collision.gameObject.transform.position)
            {
                foodToEat = collision.transform.gameObject.GetComponent<Food>();
            }
        }
        else
        if (collision.gameObject.tag == "Enemy")
        {
            if (isInFight)
            {
                return;
            }
            // The worker joins a running battle only when a slot is free. When the battle is full,
            // it drops its load and forgets its food target instead.
            if (collision.GetComponent<BasicEnemy>().isInBatle())
            {
                int position = collision.GetComponent<BasicEnemy>().TryToJoinBatle();
                if (position != -1)
                {
                    isInFight = true;
                    healthBarKeeper.SetActive(true);
                    StopAllCoroutines();
                    // StopAllCoroutines can stop StayForSeconds before it resets isWaitFor. The
                    // flag is cleared here so the new DirectMove is not left paused.
                    isWaitFor = false;
                    fightPosition = collision.GetComponent<BasicEnemy>().GetFightPosition(position, gameObject);
                    StartCoroutine(DirectMove(fightPosition));
                    enemy = collision.GetComponent<BasicEnemy>();
                }
                else
                {
                    foodPieces = 0;
                    foodCoordinates = default(Vector3);
                    foodKeeper.SetActive(false);
                }
            }
            else
            {
                healthBarKeeper.SetActive(true);
                isInFight = true;
                collision.GetComponent<BasicEnemy>().InitBattle();
                int position = collision.GetComponent<BasicEnemy>().TryToJoinBatle();
                enemy = collision.GetComponent<BasicEnemy>();
                StopAllCoroutines();
                isWaitFor = false;
                fightPosition = collision.GetComponent<BasicEnemy>().GetFightPosition(position, gameObject);
                StartCoroutine(DirectMove(fightPosition));
            }
        }
    }
    public bool GetFoodCoord(Vector3 coordinates)
    {
        // Accepts a scout's coordinates only when the worker has no target, and reports whether it
        // did. The scout counts only accepted calls.
        if (foodCoordinates == default(Vector3))
        {
            foodCoordinates = coordinates;
            return true;
        }
        return false;
    }
}
