/*
 * Drives a fighting ant that patrols around the anthill and joins battles with enemies it touches.
 * Each Update, Think acts only while no coroutine is marked running: it calls Attack when
 * isInFight is set, otherwise Patrols. OnTriggerEnter2D sets isInFight, reserves a slot around the
 * enemy through BasicEnemy and walks the ant there. Attack then starts Fight, which deals damage
 * once a second until the enemy object is gone. The health bar is shown only during a fight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Guardian : BasicAnt, IFightable
{
    [SerializeField] private Vector3 fightPosition;
    [SerializeField] private bool isInFight;
    [SerializeField] private BasicEnemy enemy;
    [SerializeField] private Vector3 homePosition;
    /// <summary>
    /// Scales mainSession.maxDistanceLength into the patrol radius: with a maximum of 10 the
    /// guardian wanders up to 15 units from the anthill entrance.
    /// </summary>
    private float maxRouteLengthModifier = 1.5f;
    private GameObject popUpParent;
    private GameObject canvas;
    public GameObject healthBar;
    public Guardian()
    {
        requiredFood = 9;
        antType = "Gold";
    }

    private void Awake()
    {
        InitializeHealthBar();
    }
    void Start()
    {
        // Scene objects are looked up once by type, so MainSession, Anthill, AnthillExit and Shop
        // must exist when the guardian starts.
        mainSession = FindObjectOfType<MainSession>();
        health = 113;
        attack = 9;
        attackSpeed = 1f;
        initHealth = health;
        popUpParent = GameObject.Find("PopUpTextParent");
        moveSpeed = 0.6f;
        animator = GetComponent<Animator>();
        anthillEnter = GameObject.FindObjectOfType<Anthill>().gameObject.transform.position;
        anthillExit = GameObject.FindObjectOfType<AnthillExit>().gameObject.transform.position;
        homePosition = GameObject.FindObjectOfType<Shop>().transform.position;
    }
    private void InitializeHealthBar()
    {
        // The bar is placed under HidableCanvas, follows this transform with a (0, 6) offset, and
        // stays hidden until a fight begins.
        canvas = GameObject.Find("HidableCanvas");
        healthBarKeeper = Instantiate(healthBar, transform.position, Quaternion.identity, canvas.transform);
        healthBarKeeper.GetComponentInChildren<HealthBar>().SetHealthBarData(transform, canvas, healthBarKeeper.GetComponent<RectTransform>(), new Vector2(0, 6));
        healthBarKeeper.SetActive(false);
    }
    private void Attack()
    {
        // Acts only once the ant stands on its reserved slot. With an enemy present it faces it
        // and hands control to Fight; otherwise it leaves the fight.
        if (CheckEqual(transform.parent.position, fightPosition))
        {
            if (enemy != null)
            {
                Vector3 direction = enemy.gameObject.transform.parent.position - transform.parent.position;
                float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                Quaternion q = Quaternion.AngleAxis(angle, Vector3.forward);
                // A Slerp with t = 1 returns q itself, so the turn is instant; an enemy straight
                // to the right gives an angle of 0 degrees.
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
        // The busy flag stops Think from calling Attack again. A destroyed enemy compares equal to
        // null in Unity, which ends the loop and lets Think return to patrolling.
        isInCoroutine = true;
        while (isInFight)
        {
            yield return new WaitForSeconds(1);
            if (enemy != null)
            {
                Vector3 direction = enemy.gameObject.transform.parent.position - transform.parent.position;
                float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                Quaternion q = Quaternion.AngleAxis(angle, Vector3.forward);
                transform.rotation = Quaternion.Slerp(transform.rotation, q, 1);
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
    void Update()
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
            else { Patrols(); }
        }
    }
    public void GetInfoAboutThreat(GameObject threat)
    {
        // Only logs; the threat is not stored.
        Debug.Log("Got it");
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Enemy")
        {
            // A guardian that is already fighting ignores further enemies.
            if (isInFight)
            {
                return;
            }
            // If the battle is already running, the guardian joins only when a slot is free (-1
            // means full, and it keeps patrolling). Otherwise it starts the battle with InitBattle
            // and takes a slot. StopAllCoroutines cancels the current walk before heading to the
            // reserved slot.
            if (collision.GetComponent<BasicEnemy>().isInBatle())
            {
                int position = collision.GetComponent<BasicEnemy>().TryToJoinBatle();
                if (position != -1)
                {
                    isInFight = true;
                    healthBarKeeper.SetActive(true);
                    StopAllCoroutines();
                    fightPosition = collision.GetComponent<BasicEnemy>().GetFightPosition(position, gameObject);
                    StartCoroutine(DirectMove(fightPosition));
                    enemy = collision.GetComponent<BasicEnemy>();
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
                fightPosition = collision.GetComponent<BasicEnemy>().GetFightPosition(position, gameObject);
                StartCoroutine(DirectMove(fightPosition));
            }
        }
    }
    private void Patrols()
    {
        // Underground, the ant walks to the exit and calls OutAnthill there. CheckEqual ignores z,
        // so the z of 20 does not affect the test.
        if (isUnderGround)
        {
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
            // Inside the radius it takes a random walk; outside it, it walks straight back to the
            // entrance.
            if (Vector3.Distance(anthillEnter, transform.parent.position) < maxRouteLengthModifier * mainSession.maxDistanceLength)
            {
                // Random.Range(0.4, 0.9) times 10, truncated, gives 4 to 9 steps; for example,
                // 0.57 gives 5.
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
