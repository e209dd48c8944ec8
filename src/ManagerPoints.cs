/*
 * Keeps score for a mission: damage and destruction of garden items add points to a running combo,
 * and Update ends that combo once a one-second timer runs out. Ending a combo multiplies its
 * points by the combo multiplier and adds them to the combo total. It also raises combo-finished
 * and high-score events and pushes the totals to Screen_HUD. Goal and trophy points are stored
 * apart from the combo total and are counted only in the mission total. Each points source gets
 * its own spawned points effect on first use, linked both ways so OnPointsFXDestroy can clear the
 * link. OnLevelStart resets all score state.
 */
using UnityEngine;

public class ManagerPoints : MonoBehaviour
{
    public enum EPointsFXType
    {
        DEFAULT = 0,
        SPECIAL = 1,
    }

    /// <summary>
    /// A visual effect that shows points at a position and keeps a back-reference to the source it
    /// belongs to.
    /// </summary>
    public interface IPointsFX
    {
        void ShowPoints(ManagerPoints.EPointsFXType type, int points, int multiplier, int comboId, Vector3 pos);

        ManagerPoints.IPointsSource _pSource { get; set; }
    }

    /// <summary>
    /// Something that yields points when damaged and holds its current points effect, which is
    /// reused across hits.
    /// </summary>
    public interface IPointsSource
    {
        int GetDamagePoints(bool isFinalPoints, out int damageTypeOut);

        Vector3 _pPosition { get; }

        ManagerPoints.IPointsFX _pPointsFX { get; set; }
    }

    /// <summary>
    /// Seconds allowed between scoring hits; each hit resets the combo timer to this value.
    /// </summary>
    private const float TIME_TO_CONTINUE_COMBO = 1.0f;

    public bool _debugRenderInfo = false;

    static ManagerPoints _instance = null;

    /// <summary>
    /// Creates the manager lazily on a new GameObject that survives scene loads; if creation fails
    /// it logs an error and returns null, so callers can receive null.
    /// </summary>
    public static ManagerPoints _pInstance
    {
        get
        {
            if (_instance == null)
            {
                GameObject pointsManagerGO = new GameObject("ManagerPoints");
                if (pointsManagerGO != null)
                {
                    DontDestroyOnLoad(pointsManagerGO);
                    _instance = pointsManagerGO.AddComponent<ManagerPoints>();
                    if (_instance == null)
                    {
                        Destroy(pointsManagerGO);
                    }
                }
            }

            if (_instance == null)
            {
                Debug.LogError("ManagerPoints._pInstance - manager creation failed, no points mechanics will work");
            }

            return _instance;
        }
    }

    /// <summary>
    /// Incremented by every EndCombo, so any id below it belongs to a finished combo.
    /// </summary>
    private int _currentComboId;
    private int _currentComboCount;
    /// <summary>
    /// Limits the high-score event to at most one raise between OnLevelStart calls.
    /// </summary>
    private bool _highScoreAchieved;

    //Score storage / timers
    private float _comboTimer;

    private float _currentComboScore;
    private float _totalComboScore;
    private float _totalGoalScore;
    private float _trophyScore;
    /// <summary>
    /// Starts at 1 and grows by 1 for each scoring hit in the current combo.
    /// </summary>
    private float _scoreComboMultiplier = 1.0f;

    public static bool _pExists
    {
        get
        {
            return _instance != null;
        }
    }

    //--used by points fx--//
    public static void OnPointsFXDestroy(IPointsFX pointsFX)
    {
        if (pointsFX == null)
        {
            return;
        }

        // The link is cleared only if the source still points at this effect, so a source that
        // already holds a newer effect keeps it.
        if ((pointsFX._pSource != null) && ((object)pointsFX._pSource._pPointsFX == pointsFX))
        {
            pointsFX._pSource._pPointsFX = null;
        }
    }

    public float _pTrophyScore
    {
        get
        {
            return _trophyScore;
        }
    }

    public float _pTotalComboScore
    {
        get
        {
            return _totalComboScore;
        }
    }

    /// <summary>
    /// Equals the combo total alone, leaving out goal and trophy points, which appear only in
    /// _pTotalMissionScore.
    /// </summary>
    public float _pTotalGameplayScore
    {
        get
        {
            return _totalComboScore;
        }
    }

    public float _pTotalMissionScore
    {
        get
        {
            return _totalComboScore + _totalGoalScore + _trophyScore;
        }
    }

    public int _pCurrentComboCount
    {
        get
        {
            return _currentComboCount;
        }
    }

    /// <summary>
    /// Each subscription here has a matching removal in OnDestroy.
    /// </summary>
    void Start()
    {
        InitialiseData();

        GameplayEvents._pGardenItemDamaged._pCallbacks += OnGardenItemDamaged;
        GameplayEvents._pGardenItemDestroyed._pCallbacks += OnGardenItemDestroyed;
        GameplayEvents._pMissionGoalAcheived._pCallbacks += OnGoalAchieved;

        GameplayEvents._pMissionSessionEnded._pCallbacks += OnMissionSessionEnded;
    }

    void OnDestroy()
    {
        GameplayEvents._pGardenItemDamaged._pCallbacks -= OnGardenItemDamaged;
        GameplayEvents._pGardenItemDestroyed._pCallbacks -= OnGardenItemDestroyed;
        GameplayEvents._pMissionGoalAcheived._pCallbacks -= OnGoalAchieved;

        GameplayEvents._pMissionSessionEnded._pCallbacks -= OnMissionSessionEnded;
    }

    void OnGoalAchieved(MissionGoal goal)
    {
        ScoreGoalAchieved(goal._pScore);
    }

    /// <summary>
    /// With the score game changer active, points grow by the BONUS fraction; if BONUS were 0.5,
    /// 100 points would add 150.
    /// </summary>
    public void ScoreGoalAchieved(int points)
    {
        float pointsAmount = (float)points;
        if (GameChangers._pGameChangerScore)
        {
            pointsAmount += (pointsAmount * GameChangers.BONUS);
        }

        _totalGoalScore += pointsAmount;
        Screen_HUD._pScoreTotal = _pTotalGameplayScore;
    }

    public void ScoreTrophyAchieved(int points)
    {
        float pointsAmount = (float)points;
        if (GameChangers._pGameChangerScore)
        {
            pointsAmount += (pointsAmount * GameChangers.BONUS);
        }

        // Replaces the trophy score instead of adding to it.
        _trophyScore = pointsAmount;
    }

    void Update()
    {
        //-score-//
        if (_currentComboCount > 0)
        {
            //-update combo timer-//
            if (_comboTimer > 0.0f)
            {
                bool update = true;
                // The combo timer pauses while the mission manager reports the mission is not
                // playing; without a manager it always counts down.
                if (MissionManager._pInstance != null)
                {
                    update = MissionManager._pInstance._pIsMissionPlaying;
                }

                if (update == true)
                {
                    _comboTimer -= Time.deltaTime;
                }
            }

            // This also ends a combo whose timer was already at zero or below.
            if (_comboTimer <= 0.0f)
            {
                EndCombo();
            }
        }
    }

    public void OnLevelStart()
    {
        _currentComboId = 0;
        _currentComboCount = 0;
        _scoreComboMultiplier = 1.0f;
        _currentComboScore = 0.0f;
        _totalComboScore = 0.0f;
        _totalGoalScore = 0.0f;
        _trophyScore = 0.0f;
        Screen_HUD._pScoreTotal = 0.0f;
        Screen_HUD._pScoreCombo = 0.0f;
        Screen_HUD._pScoreMultip = 1.0f;
        _highScoreAchieved = false;
    }

    public void OnLevelFinish()
    {
        EndCombo();
    }

    /// <summary>
    /// Raises combo-started on the first hit only. The multiplier becomes 2 after one hit and 4
    /// after three.
    /// </summary>
    void OnComboPointsCollected(float amount)
    {
        //event starting combo
        if (_currentComboCount == 0)
        {
            GameplayEvents._pScoreComboStarted.OnEvent();
        }

        _currentComboCount++;
        _scoreComboMultiplier += 1.0f;
        _currentComboScore += amount;

        Screen_HUD._pScoreMultip = _scoreComboMultiplier;
        _comboTimer = TIME_TO_CONTINUE_COMBO;
    }

    /// <summary>
    /// Effects get the combo id that was current at the time of the hit, so this reports whether
    /// that combo has since been closed.
    /// </summary>
    public bool HasComboEnded(int comboId)
    {
        return (comboId < _currentComboId);
    }

    /// <summary>
    /// Example: hits of 10, 20 and 30 give a combo score of 60 and a multiplier of 4, so 240 is
    /// added to the total. This also runs with no open combo, from level finish or session end; it
    /// then adds nothing but still advances the id and checks for a high score.
    /// </summary>
    void EndCombo()
    {
        playerProgressionFacade progressionFacade = playerProgressionFacade.Instance;

        if (_currentComboScore > 0.0f)
        {
            float pendingScore = (_currentComboScore * _scoreComboMultiplier);
            if (GameChangers._pGameChangerScore)
            {
                pendingScore += (pendingScore * GameChangers.BONUS);
            }

            _totalComboScore += pendingScore;
            _currentComboScore = 0.0f;
        }

        if (_currentComboCount > 0)
        {
            // Passes the running combo total, not only this combo's share.
            GameplayEvents._pScoreComboFinished.OnEvent(_currentComboCount, _totalComboScore);
        }

        // Without the progression facade, the high score to beat is taken as 0.
        float currentHighscore = progressionFacade != null ? progressionFacade._pCurrentMissionHighScore : 0.0f;
        float totalScore = _pTotalGameplayScore;
        if ((_highScoreAchieved == false) && (totalScore > currentHighscore))
        {
            GameplayEvents._pMissionHighScoreAchieved.OnEvent(totalScore, currentHighscore);
            _highScoreAchieved = true;
        }

        _currentComboId++;
        _currentComboCount = 0;
        _scoreComboMultiplier = 1.0f;
        Screen_HUD._pScoreTotal = _pTotalGameplayScore;
        Screen_HUD._pScoreMultip = 1.0f;
    }

    /// <summary>
    /// Reuses the source's existing effect. Otherwise it spawns a points effect at the source's
    /// position, finds its IPointsFX component and links the two. If any step yields null, it
    /// returns without showing anything.
    /// </summary>
    void ShowPointsFX(EPointsFXType type, int points, int multiplier, int comboId, IPointsSource source)
    {   
        if (source == null)
        {
            return;
        }

        if (source._pPointsFX == null)
        {
            if (Facades<MirevexEngine.ObjectSpawnFacade>.Instance == null)
            {
                return;
            }

            GameObject pointsFXGO = Facades<MirevexEngine.ObjectSpawnFacade>.Instance.Spawn(GameDefines.ESpawnObjectType.POINTS_FX, source._pPosition);
            if (pointsFXGO == null)
            {
                return;
            }
            
            source._pPointsFX = pointsFXGO.GetComponent(typeof(IPointsFX)) as IPointsFX;

            if (source._pPointsFX == null)
            {
                return;
            }

            source._pPointsFX._pSource = source;
        }

        source._pPointsFX.ShowPoints(type, points, multiplier, comboId, source._pPosition);
    }

    EPointsFXType GetPointsFXTypeFromDamageType(int damageType)
    {
        EPointsFXType pointsFXType = EPointsFXType.DEFAULT;

        // Only random-explosion damage maps to the special effect type.
        if (damageType == (int)GardenItem.EDamageType.RANDOM_EXPLOSION)
        {
            pointsFXType = EPointsFXType.SPECIAL;
        }

        return pointsFXType;
    }


    void OnDestructionPoints(IPointsSource source, bool isFinal)
    {
        int damageType;
        // Zero or negative points are ignored, so they neither extend the combo nor show an
        // effect.
        int pointsAmount = source.GetDamagePoints(isFinal, out damageType);
        if (pointsAmount <= 0)
        {
            return;
        }

        OnComboPointsCollected(pointsAmount);

        EPointsFXType pointsFXType = GetPointsFXTypeFromDamageType(damageType);
        
        // The multiplier shown already includes this hit's increment and is truncated to an int.
        ShowPointsFX(pointsFXType, pointsAmount, (int)_scoreComboMultiplier, _currentComboId, source);
    }

    void OnGardenItemDamaged(GardenItem item, float damage, int damageType)
    {
        // The event's damage amount and type are unused; the damage type is read from the source
        // instead.
        OnDestructionPoints(item, false);
    }

    void OnGardenItemDestroyed(GardenItem item)
    {
        OnDestructionPoints(item, true);
    }

    void InitialiseData()
    {
    }

    /// <summary>
    /// Each total is scaled and then rounded to the nearest integer, e.g. 101 × 1.3 = 131.3 becomes
    /// 131.
    /// </summary>
    public void MultiplyPointsScored(float multiplier)
    {
        _totalComboScore *= multiplier;
        _totalGoalScore *= multiplier;
        _trophyScore *= multiplier;

        int roundedCombo = Mathf.RoundToInt(_totalComboScore);
        int roundedGoal = Mathf.RoundToInt(_totalGoalScore);
        int roundedTrophy = Mathf.RoundToInt(_trophyScore);

        _totalComboScore = roundedCombo;
        _totalGoalScore = roundedGoal;
        _trophyScore = roundedTrophy;

        Screen_HUD._pScoreTotal = _pTotalGameplayScore;
    }

    void OnMissionSessionEnded(MissionSession session)
    {
        // Closes any open combo so its points count when the session ends.
        EndCombo();
    }
}
