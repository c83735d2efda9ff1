/*
 * Contract for objects that take damage and report a boolean result.
 */
using UnityEngine;

public interface IFightable
{
    bool GetDamage(int damage);
}
