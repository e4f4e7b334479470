/*
 * One cell of the agents' maze. Its four walls are children of the node prefab, set in the
 * Inspector in the order the agents read them: 0 towards x + 1, 1 towards x - 1, 2 towards y + 1
 * and 3 towards y - 1. A removed wall is deactivated.
 */
using UnityEngine;

public class MazeNode : MonoBehaviour
{
    [SerializeField] private GameObject[] walls;

    public bool HasWall(int direction)
    {
        return walls[direction].activeSelf;
    }

    public void RemoveWall(int direction)
    {
        walls[direction].SetActive(false);
    }
}
