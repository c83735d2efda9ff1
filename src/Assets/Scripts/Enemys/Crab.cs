/*
 * Drives a crab enemy that patrols back and forth 65 units along x, chews on an anthill it
 * touches, and fights ants that occupy up to eight slots around it. Update calls Think every
 * frame. Think starts new work only while isInCoroutine is false, and it picks battle first, then
 * the anthill, then walking. InitBattle switches the crab into battle and lays out the ring of
 * attack positions. Attack then bites one slot at a time and splashes that slot's ring neighbours.
 * Dye lowers the crab count in Environment, drops meat, and destroys the health bar and the crab's
 * parent object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Crab : BasicEnemy
{
    public Vector3 destination;
    float attackRadius;
    int damage;
    Animator animator;
    GameObject canvas;
    public GameObject healthBar;
    Environment environment;
    GameObject anthill;
    bool goBack = true;
    int maxNumberOfAttackers = 8;

	void Start ()
    {
        environment = FindObjectOfType<Environment>();
        health = 422;
        InitializeHealthBar();
        animator = GetComponent<Animator>();
        // positionToAttack, enemies and fightPositionChecker share one slot index. A slot is freed
        // by nulling enemies[i] and clearing fightPositionChecker[i] together.
        positionToAttack = new Vector3[maxNumberOfAttackers];
        enemies = new IFightable[maxNumberOfAttackers];
        damage = 9;
        attackSpeed = 0.5f;
        attackRadius = 2f;
        maxNumberOfAttackers = 8;
        moveSpeed = 0.4f;
    }

    private void Awake()
    {
        // Awake runs before any Start, so fightPositionChecker exists even before Start allocates
        // the other slot arrays.
        fightPositionChecker = new bool[maxNumberOfAttackers];
    }
    // Update is called once per frame
    void Update () {
        Think();
    }

    protected override void Rotate(Vector3 coordinates)
    {
        
    }

    private void Think()
    {
        if (!isInCoroutine)
        {
            if (isBatling) StartCoroutine(Attack());
            else if (anthill) StartCoroutine(AttackAnthill());
            else Walk();

        }
    }

    private void Walk()
    {
        animator.SetBool("isWalking", true);
        animator.SetBool("isStaying", false);
        animator.SetBool("isAttacking", false);
        // A zero destination means no patrol leg has been set yet. The first leg heads 65 units
        // left of the current position, so a crab spawned at x 66 walks to x 1.
        if (CheckEqual(destination, new Vector3(0, 0, 0)))
        {
            Vector3 newDest = new Vector3(transform.position.x - 65, transform.position.y);
            destination = newDest;
            StartCoroutine(DirectMove(destination));
        }
        else if(CheckEqual(transform.parent.position, destination)){
            if (goBack) {
                Vector3 newDest = new Vector3(transform.position.x + 65, transform.position.y);
                destination = newDest;
                StartCoroutine(DirectMove(destination));
                goBack = false;
            }
            else
            {
                Vector3 newDest = new Vector3(transform.position.x - 65, transform.position.y);
                destination = newDest;
                StartCoroutine(DirectMove(destination));
                goBack = true;
            }
        }
        else
        {
            // Still travelling, so restart the move toward the current leg's end.
            StartCoroutine(DirectMove(destination));
        }
    }

    public override void InitBattle()
    {
        isBatling = true;
        // StopAllCoroutines cancels any walk or anthill attack. Resetting isInCoroutine lets the
        // next Think start Attack.
        StopAllCoroutines();
        healthBarKeeper.SetActive(true);
        isInCoroutine = false;
        // 360 / 8 gives 45 degrees, so slots 0 to 7 sit at 45, 90 and so on up to 360 degrees. The
        // y offset is halved, which makes the ring an ellipse 2 units wide and 1 unit tall on each
        // side. Slot 0 therefore lands about (+1.41, +0.71) from the crab.
        int angle = 360 / maxNumberOfAttackers;
        for (int i = 1; i <= maxNumberOfAttackers; i++)
        {
            float x = attackRadius * Mathf.Cos(Mathf.Deg2Rad * (angle * i)) + transform.position.x;
            float y = attackRadius * Mathf.Sin(Mathf.Deg2Rad * (angle * i)) / 2 + transform.position.y;
            Vector3 newVector = new Vector3(x, y);
            positionToAttack[(i-1)] = newVector;
        }
    }


    private IEnumerator Attack()
    {
        isInCoroutine = true;
        animator.SetBool("isWalking", false);
        animator.SetBool("isStaying", false);
        animator.SetBool("isAttacking", true);
        // Bites come every fixed 2 seconds at the lowest occupied slot. The neighbour splash lands
        // before the main bite. A false return from GetDamage frees that slot.
        while (hasEnemies())
        {
            yield return new WaitForSeconds(2f);
            int currentEnemy = getEnemy();
            attackNearstandingAnts(currentEnemy);
            if (!enemies[currentEnemy].GetDamage(damage))
            {
                enemies[currentEnemy] = null;
                fightPositionChecker[currentEnemy] = false;
            }
        }
        // Once every slot is empty, battle state is cleared and the bar is hidden, so Think goes
        // back to walking or to the anthill.
        isInCoroutine = false;
        isBatling = false;
        isFighing = false;
        healthBarKeeper.SetActive(false);
        animator.SetBool("isWalking", true);
        animator.SetBool("isStaying", false);
        animator.SetBool("isAttacking", false);

    }

    private IEnumerator AttackAnthill()
    {
        if (anthill)
        {
            isInCoroutine = true;
            // Hits the anthill for 1 every attackSpeed seconds until a battle begins. When Attack
            // returns false, the anthill is dropped and Think can walk again.
            while (!isBatling)
            {
                if (!anthill.GetComponent<Anthill>().Attack(1))
                {
                    anthill = null;
                    isInCoroutine = false;
                    yield break;
                }
                yield return new WaitForSeconds(attackSpeed);
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // The anthill is recognised by object name. Outside battle, StopAllCoroutines halts the
        // current move so the crab turns to the anthill at once.
        if(collision.name == "Anthill")
        {
            anthill = collision.gameObject;
            if (!isBatling)
            {
                StopAllCoroutines();
                StartCoroutine(AttackAnthill());
            }
        }
    }

    private void attackNearstandingAnts(int position)
    {
        // Neighbours wrap around the ring: slot 0 pairs with 7 and 1, and slot 7 pairs with 6 and
        // 0. Each neighbour takes half damage, which is 9/2 = 4 in integer math, and a neighbour
        // that drops out is freed the same way as in Attack.
        int firstPos, secondPos;
        if (position == 0)
        {
            firstPos = maxNumberOfAttackers - 1;
            secondPos = 1;
        }
        else if(position == maxNumberOfAttackers - 1)
        {
            firstPos = position - 1;
            secondPos = 0;
        }
        else
        {
            firstPos = position - 1;
            secondPos = position + 1;
        }
        if (enemies[firstPos] != null && !enemies[firstPos].GetDamage(damage/2))
        {
            enemies[firstPos] = null;
            fightPositionChecker[firstPos] = false;
        }
        if (enemies[secondPos] != null && !enemies[secondPos].GetDamage(damage/2))
        {
            enemies[secondPos] = null;
            fightPositionChecker[secondPos] = false;
        }
        
    }

    private int getEnemy()
    {
        // Returns the lowest occupied slot index, or -1 when all slots are empty.
        for (int i = 0; i < enemies.Length; i++)
        {
            if (enemies[i] != null)
            {
                return i;
            }
        }
        return -1;
    }

    void VisualizeDamage(int damage)
    {
        // Places the number as floating text up to 0.35 units off the crab, under the crab's
        // parent. It then reports the hit to the health bar as a share of 100 relative to
        // initHealth.
        Vector3 pos = new Vector3(transform.position.x + Random.Range(-0.35f, 0.35f), transform.position.y + Random.Range(-0.35f, 0.35f), transform.position.z);
        GameObject textAlert = Instantiate(floatingText, pos, Quaternion.identity, transform.parent);
        textAlert.GetComponentInChildren<TextMesh>().text = damage.ToString();
        healthBarKeeper.GetComponentInChildren<HealthBar>().HpChanged((100f) / (initHealth / damage));
    }

    bool hasEnemies()
    {
        foreach(IFightable enemy in enemies)
        {
            if (enemy != null) return true;
        }
        return false;
    }

    private void InitializeHealthBar()
    {
        initHealth = health;
        // The bar is parented to HidableCanvas rather than to the crab, so Dye must destroy it
        // separately. It stays hidden until InitBattle.
        canvas = GameObject.Find("HidableCanvas");
        healthBarKeeper = Instantiate(healthBar, transform.position, Quaternion.identity, canvas.transform);
        healthBarKeeper.GetComponentInChildren<HealthBar>().SetHealthBarData(transform, canvas,
            healthBarKeeper.GetComponent<RectTransform>(), new Vector2(0, 6));
        healthBarKeeper.SetActive(false);
    }

    protected override void Dye()
    {
        isDead = true;
        // Lowering the crab count lets Environment's spawner add crabs again. Meat appears at z -2
        // under the Food object. Destroying the parent object takes the crab with it.
        environment.RemoveCrab();
        Destroy(healthBarKeeper);
        Instantiate(meat, new Vector3(transform.position.x, transform.position.y, -2), Quaternion.identity, GameObject.Find("Food").transform);
        Destroy(transform.parent.gameObject);
    }


}
