using UnityEngine;

public enum Sounds
{
    ButtonClick,
    CoinProduce,
    BoxOpen
}

/// <summary>
/// Plays the game's sounds; the engine's audio is out of reach here, so each sound is logged.
/// </summary>
public class SoundManager : SingletonBehaviour<SoundManager>
{
    public void PlaySound(Sounds sound)
    {
        Debug.Log("sound: " + sound);
    }
}
