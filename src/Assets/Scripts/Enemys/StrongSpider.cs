/*
 * Runs a tougher spider with 98 health and 6 damage per bite. It is tied to the EnemyBase found
 * two levels up its hierarchy. Each frame Think checks rain, then battle, then roaming, and acts
 * only when nothing is marked running and the spider is alive. In rain it walks home and then
 * turns off its collider and sprite. In battle it bites the first of three ring slots until all
 * are empty. Otherwise it wanders random legs within 15 units of home. On death it tells its base
 * and removes its parent after 5 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StrongSpider : BasicEnemy
{
    GameObject canvas;
    const float maxRouteLength = 15f;
    public GameObject healthBar;
    float attackRadius;
    Animator animator;
    WeatherController weather;
    int damage;
    protected int steps;
    Vector3 homePosition;
    EnemyBase enemyBase;
    public bool isHiding;
    int maxNumberOfAttackers = 3;
    void Start()
    {
        weather = FindObjectOfType<WeatherController>();
        animator = GetComponent<Animator>();
        health = 98;
        InitializeHealthBar();
        positionToAttack = new Vector3[maxNumberOfAttackers];
        enemies = new IFightable[maxNumberOfAttackers];
        // Awake runs before Start, so this line swaps Awake's array for a fresh one of the same
        // length.
        fightPositionChecker = new bool[maxNumberOfAttackers];
        damage = 6;
        attackSpeed = 0.4f;
        attackRadius = 2f;
        moveSpeed = 0.4f;
        homePosition = transform.parent.parent.transform.position;
        enemyBase = transform.parent.parent.GetComponent<EnemyBase>();
    }

    private void Awake()
    {
        fightPositionChecker = new bool[maxNumberOfAttackers];
    }

    // Update is called once per frame
    void Update()
    {
        Think();
    }


    private void Think()
    {
        if (!isInCoroutine && !isDead)
        {
            // While it rains, HideFromRain runs instead of any fight, and it also clears
            // isBatling.
            if (weather.isRainig) HideFromRain();
            else if (isBatling)
            {
                // Shows and re-enables a hidden spider before it fights or roams.
                if (isHiding) Appear();
                StartCoroutine(Attack());
            }
            else
            {
                if (isHiding) Appear();
                RandomMove();
            }
        }
    }

    private void HideFromRain()
    {
        isBatling = false;
        // The spider hides only after its parent has reached home. Before that, each Think
        // restarts the walk home.
        if (CheckEqual(transform.parent.position, homePosition)) Hide();
        else
        {
            StartCoroutine(DirectMove(homePosition));
        }
    }

    private void Hide()
    {
        isHiding = true;
        GetComponent<CircleCollider2D>().enabled = false;
        GetComponent<SpriteRenderer>().enabled = false;
    }

    private void Appear()
    {
        isHiding = false;
        GetComponent<CircleCollider2D>().enabled = true;
        GetComponent<SpriteRenderer>().enabled = true;
    }

    public int GetBaseId()
    {
        // Returns the spawnId of the owning base.
        return enemyBase.spawnId;
    }

    private IEnumerator Attack()
    {
        isInCoroutine = true;
        animator.SetBool("isWalking", false);
        animator.SetBool("isStaying", false);
        animator.SetBool("isFighting", true);
        animator.SetBool("isDead", false);
        // Every fixed 2 seconds the lowest occupied slot takes 6 damage. GetDamage returning false
        // empties that slot.
        while (hasEnemies())
        {
            yield return new WaitForSeconds(2f);
            int currentEnemy = getEnemy();
            if (!enemies[currentEnemy].GetDamage(damage))
            {
                enemies[currentEnemy] = null;
                fightPositionChecker[currentEnemy] = false;
            }
        }
        // All slots are now empty, so battle state and the health bar are reset and Think resumes
        // roaming.
        isInCoroutine = false;
        healthBarKeeper.SetActive(false);
        isBatling = false;
        isFighing = false;
        animator.SetBool("isWalking", true);
        animator.SetBool("isFighting", false);

    }

    bool hasEnemies()
    {
        foreach (IFightable enemy in enemies)
        {
            if (enemy != null) return true;
        }
        return false;
    }

    private void RandomMove()
    {
        animator.SetBool("isWalking", true);
        animator.SetBool("isStaying", false);
        animator.SetBool("isFighting", false);
        animator.SetBool("isDead", false);

        // Inside 15 units of home the spider picks a random leg; beyond that it heads straight
        // home. A roll of 0.58 gives (int)5.8 = 5 steps.
        if (Vector3.Distance(homePosition, transform.position) < maxRouteLength)
        {
            steps = (int)(Random.Range(0.4f, 0.9f) * 10);
            // currentDirection must be set here before Moving reads it.
            generateDirection();
            Moving();
        }
        else
        {
            StartCoroutine(DirectMove(homePosition));
        }
    }

    public override void InitBattle()
    {
        isBatling = true;
        StopAllCoroutines();
        healthBarKeeper.SetActive(true);
        isInCoroutine = false;
        // 120-degree spacing puts the three slots at 120, 240 and 360 degrees. Halving y gives
        // slot 1 an offset of (-1, -0.87).
        int angle = 360 / maxNumberOfAttackers;
        for (int i = 1; i <= maxNumberOfAttackers; i++)
        {
            float x = attackRadius * Mathf.Cos(Mathf.Deg2Rad * (angle * i)) + transform.position.x;
            float y = attackRadius * Mathf.Sin(Mathf.Deg2Rad * (angle * i)) / 2 + transform.position.y;
            Vector3 newVector = new Vector3(x, y);
            positionToAttack[(i - 1)] = newVector;
        }
    }

    protected override void Rotate(Vector3 coordinates)
    {

    }

    private void InitializeHealthBar()
    {
        initHealth = health;
        canvas = GameObject.Find("HidableCanvas");
        // The bar hangs under HidableCanvas, not under this spider, so Dye must remove it
        // explicitly. It stays hidden until InitBattle shows it.
        healthBarKeeper = Instantiate(healthBar, transform.position, Quaternion.identity, canvas.transform);
        healthBarKeeper.GetComponentInChildren<HealthBar>().SetHealthBarData(transform, canvas,
            healthBarKeeper.GetComponent<RectTransform>(), new Vector2(0, 6));
        healthBarKeeper.SetActive(false);
    }


    protected void Moving()
    {
        Vector3 newPosition = transform.position;
        float step = 1f;
        // Diagonals use steps / √2 per axis so that every leg has length steps; 5 steps gives
        // about 3.54 on each axis. An unmatched direction keeps the current position as the
        // target.
        float newStep = steps / Mathf.Sqrt(2);
        switch (currentDirection)
        {
            case Directions.Top:
                newPosition = new Vector3(newPosition.x, newPosition.y + steps * step);
                break;
            case Directions.RightTop:
                newPosition = new Vector3(newPosition.x + newStep * step, newPosition.y + newStep * step);
                break;
            case Directions.Right:
                newPosition = new Vector3(newPosition.x + steps * step, newPosition.y);
                break;
            case Directions.RightBottom:
                newPosition = new Vector3(newPosition.x + newStep * step, newPosition.y - newStep * step);
                break;
            case Directions.Bottom:
                newPosition = new Vector3(newPosition.x, newPosition.y - steps * step);
                break;
            case Directions.LeftBottom:
                newPosition = new Vector3(newPosition.x - newStep * step, newPosition.y - newStep * step);
                break;
            case Directions.Left:
                newPosition = new Vector3(newPosition.x - steps * step, newPosition.y);
                break;
            case Directions.TopLeft:
                newPosition = new Vector3(newPosition.x - newStep * step, newPosition.y + newStep * step);
                break;
        }
        StartCoroutine(DirectMove(newPosition));
    }

    private void VisualizeDamage(int damage)
    {
        // Places the floating damage text up to 0.35 units from the spider and tells the bar the
        // hit relative to initHealth.
        Vector3 pos = new Vector3(transform.position.x + Random.Range(-0.35f, 0.35f), transform.position.y + Random.Range(-0.35f, 0.35f), transform.position.z);
        GameObject textAlert = Instantiate(floatingText, pos, Quaternion.identity, transform.parent);
        textAlert.GetComponentInChildren<TextMesh>().text = damage.ToString();
        healthBarKeeper.GetComponentInChildren<HealthBar>().HpChanged((100f) / (initHealth / damage));
    }

    private int getEnemy()
    {
        // Returns the lowest occupied slot, or -1 if there is none.
        for (int i = 0; i < enemies.Length; i++)
        {
            if (enemies[i] != null)
            {
                return i;
            }
        }
        return -1;
    }

    protected override void Dye()
    {
        // The animator's isDead flag keeps later calls from telling the base again. Removal of the
        // bar and parent waits 5 seconds so the death animation can play.
        if (!animator.GetBool("isDead"))
        {
            isDead = true;
            StopAllCoroutines();
            Destroy(healthBarKeeper, 5f);
            animator.SetBool("isWalking", false);
            animator.SetBool("isStaying", false);
            animator.SetBool("isFighting", false);
            animator.SetBool("isDead", true);
            enemyBase.RemoveSpider();
            Destroy(transform.parent.gameObject, 5f);
        }

    }
}
