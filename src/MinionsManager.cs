using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds one sprite per minion, 505 in all, and the index of the last minion unlocked.
/// </summary>
public class MinionsManager : SingletonBehaviour<MinionsManager>
{
    public int
        LastUnlockedMinion;
    public List<Sprite>
        Sprites;
}
