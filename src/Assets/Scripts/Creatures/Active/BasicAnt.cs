/*
 * Holds behaviour shared by the ant types. An ant can move a step in one of eight directions,
 * switch between the underground and surface layers and positions, and take damage. Each hit shows
 * a popup number and updates the health bar, and death calls RemoveAnt on the session. The Shop
 * also builds plain instances of the subclasses just to read antType and requiredFood for its
 * order queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BasicAnt : BasicCreature
{
    protected bool isDead;

    protected Vector3 anthillExit;
    protected Vector3 anthillEnter;
    protected GameObject stock;
    protected MainSession mainSession;
    public Vector3 foodCoordinates;
    protected int steps;
    public int requiredFood;
    protected int foodPieces;
    public string antType;
    protected bool isAnthillUnderAttack;
    protected int initHealth;

    protected GameObject healthBarKeeper;
    protected GameObject foodKeeper;
    protected Animator animator;

    public GameObject floatingText;

    public bool isUnderGround = true;

    // Start is called before the first frame update
    void Start()
    {
        moveSpeed = 0.4f;
        animator = GetComponent<Animator>();
    }

    public void ProtectAnthill()
    {
        isAnthillUnderAttack = true;
    }

    protected IEnumerator Moving()
    {
        isInCoroutine = true;
        Vector3 v = transform.position;
        float offset = 1;
        // Diagonal moves split steps across both axes, so the total distance still equals steps;
        // with steps 2, each axis moves about 1.41.
        float diag = steps / (float)System.Math.Sqrt(2);
        switch (currentDirection)
        {
            case Directions.Top:
                v = new Vector3(v.x, v.y + steps * offset);
                break;
            case Directions.RightTop:
                v = new Vector3(v.x + diag * offset, v.y + diag * offset);
                break;
            case Directions.Right:
                v = new Vector3(v.x + steps * offset, v.y);
                break;
            case Directions.RightBottom:
                v = new Vector3(v.x + diag * offset, v.y - diag * offset);
                break;
            case Directions.Bottom:
                v = new Vector3(v.x, v.y - steps * offset);
                break;
            case Directions.LeftBottom:
                v = new Vector3(v.x - diag * offset, v.y - diag * offset);
                break;
            case Directions.Left:
                v = new Vector3(v.x - steps * offset, v.y);
                break;
            case Directions.TopLeft:
                v = new Vector3(v.x - diag * offset, v.y + diag * offset);
                break;
        }

        // A zero foodCoordinates counts as having no food target, and only then does the ant walk;
        // otherwise the coroutine flag is cleared without moving.
        if (foodCoordinates == default)
        {
            StartCoroutine(DirectMove(v));
        }
        else
        {
            isInCoroutine = false;
        }
        
        

        yield break;
    }

    public void SetUnderGround(bool value)
    {
        isUnderGround = value;
        // Underground ants go on layer 8 and surface ants on layer 9, which keeps the two groups
        // on separate layers.
        if (value)
        {
            transform.gameObject.layer = 8;
        }
        else
        {
            transform.gameObject.layer = 9;
        }
    }

    protected void OutAnthill()
    {
        SetUnderGround(false);
        // The whole parent object is moved, not just this transform, so everything under the
        // parent travels with it; surface ants sit at z -0.5 and underground ones at z 20.
        transform.parent.position = new Vector3(anthillEnter.x, anthillEnter.y, -0.5f);
    }

    protected void InAnthill()
    {
        
        SetUnderGround(true);
        foodKeeper.GetComponent<SpriteRenderer>().sortingOrder = 0;
        transform.parent.position = new Vector3(anthillExit.x, anthillExit.y,20);
    }

    protected void Dye()
    {
        // Setting isDead first keeps further hits that arrive before the deferred Destroy from
        // calling Dye again and removing the ant from the count twice.
        isDead = true;
        FindObjectOfType<MainSession>().RemoveAnt();
        Destroy(healthBarKeeper);
        Destroy(transform.parent.gameObject);


    }

    public bool GetDamage(int value)
    {
        // Returns true while the ant survives the hit; health at or below zero kills it.
        health = health - value;
        if (health > 0)
        {
            VisualizeDamage(value);
            return true;

        }
        else
        {
            if (!isDead)
            {
                Dye();
            }
            return false;
        }

    }

    protected void VisualizeDamage(int damage)
    {


        if (!healthBarKeeper.activeSelf)
        {
            healthBarKeeper.SetActive(true);
        }
        Vector3 vector = new Vector3(transform.position.x + Random.Range(-0.3f, 0.3f), transform.position.y + Random.Range(-0.3f, 0.3f), transform.position.z);
        GameObject textPopUp = Instantiate(floatingText, vector, Quaternion.identity, transform.parent);

        var mesh = textPopUp.GetComponentInChildren<TextMesh>();
        mesh.text = damage.ToString();
        // The health bar receives the hit as a percentage of starting health: 5 damage against
        // initHealth 20 passes 25.
        healthBarKeeper.GetComponentInChildren<HealthBar>().HpChanged(100f * damage / initHealth);
    }

}
