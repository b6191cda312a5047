public enum TutorialStep
{
    InProgress,
    Finished
}

/// <summary>
/// Knows how far the player has come through the tutorial.
/// </summary>
public class TutorialManager : SingletonBehaviour<TutorialManager>
{
    public TutorialStep
        currentStep;
}
