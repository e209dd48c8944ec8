using MirevexEngine;
using UnityEngine;

/// <summary>
/// Static fields are shared by the whole game, so a subscriber that outlives its scene keeps
/// receiving these events until it unsubscribes.
/// </summary>
public static class GameplayEvents
{
    /// <summary>
    /// The second float is the running session total, so a listener can show progress without
    /// summing the first value itself.
    /// </summary>
    public static AutoEvent<float, float> _pGrassCollected = new AutoEvent<float, float>();    // float: grass collected, float: total session grass

    /// <summary>
    /// The first bool separates boosts the player started from boosts started by the game.
    /// </summary>
    public static AutoEvent<GameDefines.EBoostType, bool, bool> _pBoostTriggered = new AutoEvent<GameDefines.EBoostType, bool, bool>(); // EBoostType: type of boost, bool1: triggered by input?, bool2: is001Progress
    public static AutoEvent<GameDefines.EBoostType> _pBoostFinished = new AutoEvent<GameDefines.EBoostType>();

    public static AutoEvent<MissionGoal> _pMissionGoalAcheived = new AutoEvent<MissionGoal>();
    public static AutoEvent<MissionGoal> _pMissionGoalActivated = new AutoEvent<MissionGoal>();
    public static AutoEvent<MissionGoal> _pMissionGoalDeactivated = new AutoEvent<MissionGoal>();
    public static AutoEvent<MissionSession> _pMissionSessionEnded = new AutoEvent<MissionSession>();
    public static AutoEvent<MissionSession> _pMissionSessionExtended = new AutoEvent<MissionSession>(); // MissionSession
    /// <summary>
    /// Both scores are passed so a listener can show the margin, for example 1200 against a
    /// previous 950.
    /// </summary>
    public static AutoEvent<float, float> _pMissionHighScoreAchieved = new AutoEvent<float, float>(); // float 1: new high score, float 2: previous high score
    public static AutoEvent _pMissionHighScoreSaved = new AutoEvent();    // no params
    public static AutoEvent _pMissionOnNewProMedal = new AutoEvent();    // no params

    public static AutoEvent _pScoreComboStarted = new AutoEvent();    // no params
    public static AutoEvent<int, float> _pScoreComboFinished = new AutoEvent<int, float>();   // int: combo index, float: combo multiplier

    /// <summary>
    /// Health is the value after the collision, so a listener compares it against nothing earlier.
    /// </summary>
    public static AutoEvent<GardenItem, float, int> _pGardenItemDamaged = new AutoEvent<GardenItem, float, int>();    // GardenItem: garden item; float: item's health after collision; int: number of stuck items after collision
    public static AutoEvent<GardenItem> _pGardenItemDestroyed = new AutoEvent<GardenItem>();  // GardenItem: garden item

    public static AutoEvent<CollectableItem> _pPickupCollected = new AutoEvent<CollectableItem>();    // CollectableItem: collected item
    public static AutoEvent<CollectableItem> _pPickupEnteredVortex = new AutoEvent<CollectableItem>();    // CollectableItem: collected item

    /// <summary>
    /// The value is the total awarded, not a per-item amount.
    /// </summary>
    public static AutoEvent<int> _pGameCurrencyAwarded = new AutoEvent<int>(); // int: total awarded currency
    public static AutoEvent<int> _pPremiumCurrencyAwarded = new AutoEvent<int>(); // int: total awarded currency
    public static AutoEvent<GameDefines.EGameChangerType> _pGameChangerActivated = new AutoEvent<GameDefines.EGameChangerType>();
}
