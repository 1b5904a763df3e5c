/*
 * Holds the game's mode, difficulty and start-type values and the event classes raised through
 * BRIREVAN.Events. Each event keeps its values in private fields set by its constructor and
 * exposes them through getters, so its data is fixed once it is constructed.
 */
using UnityEngine;

public enum Mode
{
    JUMPING,
    FLYING
}

public enum Difficulty
{
    VERY_EASY,
    EASY,
    MEDIUM,
    HARD,
    VERY_HARD
}

public enum StartType
{
    NEW,
    // START and NEW name one value: the menu's start is both the first platform and a new run.
    START = NEW,
    RETRY
}

public class CurrencyUpdateEvent : BRIREVAN.Events.Event
{
    private int currency;

    public CurrencyUpdateEvent(int currency)
    {
        this.currency = currency;
    }

    public int GetCurrency()
    {
        return currency;
    }
}

public class ModeChangeEvent : BRIREVAN.Events.Event
{
    private Mode mode;

    public ModeChangeEvent(Mode mode)
    {
        this.mode = mode;
    }

    public Mode GetMode()
    {
        return mode;
    }
}

public class PowerupCountEvent : BRIREVAN.Events.Event
{
    private int count;

    public PowerupCountEvent(int count)
    {
        this.count = count;
    }

    public int GetCount()
    {
        return count;
    }
}

/// <summary>
/// Carries no data.
/// </summary>
public class PlayerDeathEvent : BRIREVAN.Events.Event
{
}

public class StartGameEvent : BRIREVAN.Events.Event
{
    private StartType startType;
    private Vector3 startSwipe;

    /// <summary>
    /// A swipe start is always START, the same value as NEW.
    /// </summary>
    public StartGameEvent(Vector3 startSwipe)
    {
        this.startType = StartType.START;
        this.startSwipe = startSwipe;
    }

    /// <summary>
    /// Here startSwipe stays Vector3.zero.
    /// </summary>
    public StartGameEvent(StartType startType)
    {
        this.startType = startType;
    }

    public StartType GetStartType()
    {
        return startType;
    }

    public Vector3 GetStartSwipe()
    {
        return startSwipe;
    }

    /// <summary>
    /// The stage chosen in PlayerInfo.stage.
    /// </summary>
    public Stage GetStage()
    {
        // Read when called rather than stored in the event, so it gives the stage current at that
        // moment.
        return Stages.Current();
    }
}

public class JumpEvent : BRIREVAN.Events.Event
{
    private float force;
    private float estimatedY;

    public JumpEvent(float force, float estimatedY)
    {
        this.force = force;
        this.estimatedY = estimatedY;
    }

    public float GetEstiatedY()
    {
        return estimatedY;
    }
}

public class DifficultyChangeEvent : BRIREVAN.Events.Event
{
}

public class StageUnlockEvent : BRIREVAN.Events.Event
{
    private Stage stage;

    public StageUnlockEvent(Stage stage)
    {
        this.stage = stage;
    }
}
