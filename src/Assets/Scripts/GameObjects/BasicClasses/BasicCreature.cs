/*
 * Base behaviour for moving creatures: random heading choice, a stepwise walk coroutine, pauses
 * and a loose position test. DirectMove keeps isInCoroutine set for its whole run. isBusy exposes
 * that flag, and subclasses use it to start one action at a time. StayForSeconds pauses a running
 * DirectMove through isWaitFor, and Interrupt stops it at its next step.
 */
using System;
using System.Collections;
using UnityEngine;

public class BasicCreature : MonoBehaviour
{
    protected enum Directions
    {
        Top, RightTop, Right, RightBottom, Bottom, LeftBottom, Left, TopLeft
    }
    protected Directions currentDirection;

    protected float moveSpeed;
    [SerializeField] public int health;
    [SerializeField] public int attack;
    [SerializeField] public float attackSpeed;
    protected bool isInCoroutine;
    protected bool isWaitFor;
    private bool interrupt;
    protected void generateDirection()
    {
        int angle = -1;
        // The first call picks a random heading. After that, each call moves about 30% of the time
        // to index minus one, 30% to index plus one, and otherwise keeps the heading. Indices
        // wrap, so TopLeft (7) plus one becomes Top (0).
        if (isFirstStep)
        {
            currentDirection = (Directions)UnityEngine.Random.Range(0, 8);
            isFirstStep = false;
        }

        float dirSeed = UnityEngine.Random.Range(0f, 1f);
        if (dirSeed <= 0.3)
        {
            angle = (int)(currentDirection) - 1;
        }
        else
        if (dirSeed > 0.7 && dirSeed < 1)
        {
            angle = (int)(currentDirection) + 1;
        }
        else
        {
            angle = (int)currentDirection;
        }



        if (angle == 8)
        {
            angle = 0;
        }
        else
        if (angle == -1)
        {
            angle = 7;
        }
        currentDirection = (Directions)angle;
    }
    public IEnumerator StayForSeconds(float time)
    {
        isWaitFor = true;
        yield return new WaitForSeconds(time);
        isWaitFor = false;
    }
    protected virtual void Rotate(Vector3 coordinates)
    {
        Vector3 direction = coordinates - transform.parent.position;
        direction.Normalize();
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0, 0, angle);
    }
    protected bool isFirstStep = true;
    protected IEnumerator DirectMove(Vector3 coordinates)
    {
        // The interrupt flag is cleared at start, so an Interrupt called before the walk begins is
        // lost.
        interrupt = false;
        isInCoroutine = true;
        Rotate(coordinates);
        float distance = Vector3.Distance(transform.parent.position, coordinates);
        // The counter advances by the same step the parent moves, so the loop ends near the
        // target. While paused, the loop waits half a second and undoes the increment, so paused
        // time does not count toward the distance. Only x and y move.
        for (float f = 0; f < distance; f += moveSpeed * 4 * Time.deltaTime)
        {
            if (interrupt)
            {
                isInCoroutine = false;
                yield break;
            }
            if(!isWaitFor)
            {
                // Keeps the creature centred on its parent, which is the object actually moved.
                transform.localPosition = new Vector3(0, 0, 0);
                Vector2 nextPosition = Vector2.MoveTowards(transform.parent.position, coordinates, moveSpeed * 4 * Time.deltaTime);
                transform.parent.position = new Vector3(nextPosition.x, nextPosition.y, transform.parent.position.z);
                yield return new WaitForSeconds(moveSpeed * Time.deltaTime);
            }
            else
            {
                yield return new WaitForSeconds(0.5f);
                f -= moveSpeed * 4 * Time.deltaTime;
            }
            
        }
        isInCoroutine = false;
    }
    public void Interrupt()
    {
        interrupt = true;
    }
    public bool isBusy()
    {
        return isInCoroutine;
    }
    private void Update()
    {
        
    }
    /// <summary>
    /// Compares only x and y, adding 0.1 to a and accepting a match under rounding, flooring or
    /// ceiling. For example, a.x = 2.45 and b.x = 2.0 fail rounding (3 against 2) but pass flooring
    /// (2 against 2).
    /// </summary>
    protected bool CheckEqual(Vector3 a, Vector3 b)
    {
        if(RoundCheck(a,b))
            return true;
        if(FloorCheck(a,b))
        return true;
        if(CeilCheck(a, b))
        return true;
        return false;
    }
    private bool RoundCheck(Vector3 a, Vector3 b)
    {
        if(Math.Round(a.x + 0.1)!= Math.Round(b.x)) 
            return false;
        if(Math.Round(a.y + 0.1)!= Math.Round(b.y)) 
            return false;
        return true;
    }
    private bool FloorCheck(Vector3 a, Vector3 b)
    {
        if(Math.Floor(a.x + 0.1)!= Math.Floor(b.x)) 
            return false;
        if(Math.Floor(a.y + 0.1)!= Math.Floor(b.y)) 
            return false;
        return true;
    }
    private bool CeilCheck(Vector3 a, Vector3 b)
    {
        if(Math.Ceiling(a.x + 0.1)!= Math.Ceiling(b.x)) 
            return false;
        if(Math.Ceiling(a.y + 0.1)!= Math.Ceiling(b.y)) 
            return false;
        return true;
    }
}
