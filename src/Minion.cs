using UnityEngine;

/// <summary>
/// A minion on the field, standing on its cell.
/// </summary>
public class Minion : MonoBehaviour
{
    public int
        Index;
    [SerializeField] private GameObject
        cell;

    public GameObject GetCell()
    {
        return this.cell;
    }
}
