/*
 * Serializable snapshot of one worker's saved state: position, rotation, food target, underground
 * flag, health and food name. The constructor rounds the x and y of both vectors to whole numbers
 * and keeps z unchanged.
 */
using UnityEngine;

[System.Serializable]
public struct WorkerSaver
{
    public Vector3 pos;
    public Quaternion rot;
    public Vector3 foodC;
    public bool isUnd;
    public int health;
    public string food;

    public WorkerSaver(Vector3 position, Quaternion rotation, Vector3 foodCoordinates, bool isUndeground, int health, string food)
    {
        // For example, a position of (2.6, -1.4, 5.3) is stored as (3, -1, 5.3).
        pos = new Vector3(Mathf.Round(position.x), Mathf.Round(position.y), position.z);
        rot = rotation;
        foodC = new Vector3(Mathf.Round(foodCoordinates.x), Mathf.Round(foodCoordinates.y), foodCoordinates.z);
        isUnd = isUndeground;
        this.health = health;
        this.food = food;
    }
}
