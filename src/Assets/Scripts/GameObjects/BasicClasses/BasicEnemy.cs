/*
 * Base for enemies that ants fight from fixed slots around them. fightPositionChecker,
 * positionToAttack and enemies are parallel arrays indexed by slot, holding occupancy, the slot
 * position and the ant in it. Ants call TryToJoinBatle to find a free slot and GetFightPosition to
 * reserve one. They then hit through GetDamage until Dye destroys the enemy.
 */
using UnityEngine;

public class BasicEnemy : BasicCreature
{
    protected int initHealth;
    protected bool isDead;
    protected bool isFighing;
    protected bool isBatling;
    protected bool[] fightPositionChecker;
    protected Vector3[] positionToAttack;
    protected IFightable[] enemies;
    protected GameObject healthBarKeeper;
    public GameObject floatingText;
    public GameObject meat;
    public BasicEnemy()
    {

    }
    private void Start()
    {
    }

    void Update()
    {

    }
    public Vector3 GetFightPosition(int position, GameObject enemy)
    {
        // Stops the enemy's own movement and clears its busy flag, so it holds still while
        // attackers gather.
        isFighing = true;
        StopAllCoroutines();
        isInCoroutine = false;
        return getNearestPosition(position, enemy);

    }
    public virtual void InitBattle()
    { }
    public bool GetDamage(int value)
    {
        // Returns true while the enemy survives. isDead keeps Dye from running twice when more
        // hits land after health reaches zero.
        healthBarKeeper.SetActive(true);
        health -= value;
        if (health > 0)
        {
            VisualizeDamage(value);
            return true;
        }
        if (!isDead)
        {
            Dye();
        }
        return false;
    }
    protected virtual void Dye()
    {
        isDead = true;
        Destroy(healthBarKeeper);
        if (meat)
        {
            // Meat is dropped under the scene object named Food before the enemy's parent is
            // destroyed.
            Instantiate(meat, transform.position, Quaternion.identity, GameObject.Find("Food").transform);
        }
        Destroy(transform.parent.gameObject);
    }
    private void VisualizeDamage(int damage)
    {
        if (!healthBarKeeper.activeSelf)
        {
            healthBarKeeper.SetActive(true);
        }
        Vector3 position = (new Vector3(transform.position.x + UnityEngine.Random.Range(-0.35f, 0.35f), transform.position.y + UnityEngine.Random.Range(-0.35f, 0.35f), transform.position.z));
        var damageText = Instantiate(floatingText, position, Quaternion.identity, transform.parent);
        damageText.GetComponentInChildren<TextMesh>().text = damage.ToString();
        // The bar receives the hit as a percentage of initHealth: 9 damage against 50 initial
        // health gives 18.
        healthBarKeeper.GetComponentInChildren<HealthBar>().HpChanged(100f * damage / initHealth);
    }
    private Vector3 getNearestPosition(int position, GameObject enemy)
    {
        // Among free slots it picks the one nearest the attacker's parent, with minValue 0 meaning
        // none chosen yet; the index passed in is not used. Free slots 3 and 1.5 away give the
        // second. The attacker is then recorded and the slot is marked taken.
        float minValue = 0;
        Vector3 returnedPosition;
        returnedPosition = new Vector3();
        int returnedIndex = 0;
        for (int i = 0; i < positionToAttack.Length; i++)
        {
            if (fightPositionChecker[i] == false)
            {
                if (minValue == 0)
                {
                    returnedPosition = positionToAttack[i];
                    returnedIndex = i;
                    minValue = Vector3.Distance(positionToAttack[i], enemy.transform.parent.position);
                }
                else
                if (minValue > Vector3.Distance(positionToAttack[i], enemy.transform.parent.position))
                {
                    minValue = Vector3.Distance(positionToAttack[i], enemy.transform.parent.position);
                    returnedPosition = positionToAttack[i];
                    returnedIndex = i;
                }

            }
        }
        enemies[returnedIndex] = enemy.GetComponent<IFightable>();
        fightPositionChecker[returnedIndex] = true;
        return returnedPosition;
    }
    public bool isInFight()
    {
        return isFighing;
    }
    public bool isInBatle()
    {
        return isBatling;
    }
    public int TryToJoinBatle()
    {
        // Reports the first free slot without reserving it, or -1 when every slot is taken.
        for (int i = 0; i < fightPositionChecker.Length; i++)
        {
            if (fightPositionChecker[i] == false)
            {
                return i;
            }
        }
        return -1;
    }
}
