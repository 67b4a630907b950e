/*
 * Runs survival-mode sessions: scoring, high-score stats and end-of-session rewards, using fixed
 * per-difficulty settings. Init fills the difficulty table and then the XP-level unlock messages
 * derived from it. GameManager events drive a session: loadSurvivalModeParams zeroes the counters,
 * beginSurvivalMode starts a coroutine adding one point and one second each second, and
 * levelFailed during a survival game ends that loop, which then records the score stat. Kills add
 * XP to the buffer and the score, penalties subtract from the score, and the reward methods turn
 * XP and seconds survived into items and difficulty bonuses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Soomla;
using Soomla.Store;

using Soomla.Store.norlavia;

public class SurvivalModeManager : Singleton<SurvivalModeManager>, IInitCallBack
{
    readonly Dictionary<DifficultyLevel.name, SurvivalModeParams> SurvivalModeDetails = new Dictionary<DifficultyLevel.name, SurvivalModeParams>();

    /// <summary>
    /// Keys are each difficulty's xpLevelReq (2, 6 and 10); Add throws if two difficulties share a
    /// requirement.
    /// </summary>
    public readonly Dictionary<int, string> xplevelUnlocksDict = new Dictionary<int, string>();//must have each obj unique id


    private int xpBuffer = 0;
    private int enemiesDestroyed = 0;

    private int powerAndCrystalCountPerCycle = 50;
    public int PowerCrystalCountPerCycle { get { return powerAndCrystalCountPerCycle; } }

    public int XPBuffer{ get{ return xpBuffer; } }
    public int EnemiesDestroyed { get { return enemiesDestroyed; } }
    private int totalScore = 0;
    public int TotalScore { get { return totalScore; } }
    private int totalTimeSurvived = 0;
    public int TotalTimeSurvived { get { return totalTimeSurvived; } }

    bool endSession = false;
    bool newBest = false; 
    public bool IsNewBest { get { return newBest; } }

    /// <summary>
    /// Held so OnLevelWasLoaded can stop the timer when a scene loads.
    /// </summary>
    Coroutine scoreCalculator;
    
    public static event Action<int> scoreBonus;
    public static event Action<int> scorePenalty;

	#region IINITCALLBACK
	public void Init(Action callBack)
	{
		// AddParams must come first, because AddXPLevelUnlocks reads the table through
		// GetParamsForDifficulty, whose indexer throws on a missing difficulty.
		AddParams();
		AddXPLevelUnlocks();
        InitComplete();
        callBack();
	}

	#region events
	private void OnEnable()
	{
		GameManager.loadSurvivalModeParams += GameManager_loadSurvivalModeParams;

        GameManager.beginSurvivalMode += GameManager_beginSurvivalMode;

        GameManager.levelFailed += SurvialModeEnded;
	}

    private void OnDisable()
	{
		GameManager.loadSurvivalModeParams -= GameManager_loadSurvivalModeParams;

        GameManager.beginSurvivalMode -= GameManager_beginSurvivalMode;
        GameManager.levelFailed -= SurvialModeEnded;
	}

    private void SurvialModeEnded(string obj)
    {
        // levelFailed also fires for other game types; only a survival game ends the session.
        if (CurrentGame.currentGameType == GameManager.GameType.Survival)
        {
            endSession = true;
        }
    }


	void GameManager_beginSurvivalMode ()
	{
        Singleton<UISystem>.Instance.ShowGenericUINotification("Survive as long as you can!", 4, UISystem.NotificationLocation.Middle);
        endSession = false;
        newBest = false;
        // Flags are reset before the coroutine starts, since its loop tests endSession at once.
        scoreCalculator = StartCoroutine(StartSurvivalModeTimer());
	}

	private void GameManager_loadSurvivalModeParams()
    {
        totalTimeSurvived = 0;
        totalScore = 0;
		xpBuffer = 0;
		enemiesDestroyed = 0;
	}

    #endregion
	private void InitComplete()
	{
		SplashScreen.UnRegisterSingleton(gameObject);
	}
    #endregion


    private void AddXPLevelUnlocks()
    {
        xplevelUnlocksDict.Add(GetParamsForDifficulty(DifficultyLevel.name.Normal).xpLevelReq, "<color=lime>Survival Mode Normal unlocked!</color>");
        xplevelUnlocksDict.Add(GetParamsForDifficulty(DifficultyLevel.name.Hard).xpLevelReq, "<color=lime>Survival Mode Hard unlocked!</color>");
        xplevelUnlocksDict.Add(GetParamsForDifficulty(DifficultyLevel.name.Extreme).xpLevelReq, "<color=lime>Survival Mode Extreme unlocked!</color>");


    }

    void AddParams()
    {
        // Arguments are XP bonus, coin bonus, required XP level, color, prefab name, level factor,
        // count factor and slot count; Normal has no bonuses and unlocks at level 2.
        SurvivalModeDetails.Add(DifficultyLevel.name.Normal, new SurvivalModeParams(0, 0, 2, "#0080FFFF", "SurvivalNormal", 3.5f, 8f, 4));
        SurvivalModeDetails.Add(DifficultyLevel.name.Hard, new SurvivalModeParams(15, 15, 6, "#FF0000FF", "SurvivalHard", 3.2f, 7.5f, 4));
        SurvivalModeDetails.Add(DifficultyLevel.name.Extreme, new SurvivalModeParams(30, 30, 10, "#9F1FFFFF", "SurvivalExtreme", 3f, 7f, 4));
    }

    void OnLevelWasLoaded()
    {
        if (scoreCalculator != null)
        {
            // Stopping here also skips RecordScoreStats, so a scene change before the session ends
            // logs no score.
            StopCoroutine(scoreCalculator);
            scoreCalculator = null;
        }
    }

    #region Functionality
    public SurvivalModeParams GetParamsForDifficulty(DifficultyLevel.name diffLevel)
    {
        return SurvivalModeDetails[diffLevel];
    }

    public string GetPrefabNameForDifficulty(DifficultyLevel.name diffLevel)
    {
        return GetParamsForDifficulty(diffLevel).PrefabName;
    }

    IEnumerator StartSurvivalModeTimer()
    {
        while (!endSession)
        {
            
            yield return new WaitForSeconds(1);
            // Checked again after the wait so the partial second in which the session ended isn't
            // counted; e.g. failing 2.5 s after start scores 2, since the third tick sees
            // endSession and exits.
            if (!endSession)
            {
                totalScore += 1;
                totalTimeSurvived += 1;
            }
        }
        RecordScoreStats();
        yield break;
    }
    #endregion

    #region Rewards
    /// <summary>
    /// Gets the rewards for current session.
    /// Since this is easier to do differently from other modes, this is not in RewardSystem
    /// </summary>
    /// <returns>The rewards for current session.</returns>
    public List<VirtualItemReward> GetRewardsForCurrentSession()
    {
        VirtualItemReward xpReward = new VirtualItemReward("SM_XP", "XP", StoreAssets.XP_ID, xpBuffer);
        // Coins equal whole seconds survived, clamped at zero; score and penalties don't affect
        // them.
        int reward = totalTimeSurvived;
        if (totalTimeSurvived < 0)
        {
            reward = 0;
        }
        VirtualItemReward coinReward = new VirtualItemReward("SM_COINS", "Coins", StoreAssets.COINS_ITEM_ID, reward);
        List<VirtualItemReward> toreturn = new List<VirtualItemReward>();
        toreturn.Add(xpReward);
        toreturn.Add(coinReward);

        // Bonuses are registered with RewardSystem on every call, as a side effect of fetching
        // rewards.
        ProcessRewardBonus();
        return toreturn;
    }

    private void ProcessRewardBonus()
    {
        SurvivalModeParams p = GetParamsForDifficulty(CurrentGame.currentDifficultyChosen);
        // Each double bonus is registered while the player holds at least one of its store item,
        // passing 100 as the last argument.
        if (StoreInventory.GetItemBalance(StoreAssets.DOUBLE_COINS_ID) > 0)
        {
            Singleton<RewardSystem>.Instance.AddRewardBonus("DoubleCoins", StoreAssets.COINS_ITEM_ID, "Double Coins", 100);
        }
        if (StoreInventory.GetItemBalance(StoreAssets.DOUBLE_XP_ID) > 0)
        {
            Singleton<RewardSystem>.Instance.AddRewardBonus("DoubleXP", StoreAssets.XP_ID, "Double XP", 100);
        }


        // Zero bonuses, as on Normal, are not registered; Hard passes 15 for both.
        if (p.xpBonus > 0)
        {
            Singleton<RewardSystem>.Instance.AddRewardBonus("SM_XP_BONUS", StoreAssets.XP_ID, CurrentGame.currentDifficultyChosen.ToString() + " Bonus", p.xpBonus);
        }
        if (p.coinBonus > 0)
        {
            Singleton<RewardSystem>.Instance.AddRewardBonus("SM_COIN_BONUS", StoreAssets.COINS_ITEM_ID, CurrentGame.currentDifficultyChosen.ToString() + " Bonus", p.coinBonus);
        }
    }

    private void RecordScoreStats()
    {
        int current = GetBestScore();
        // The comparison runs before the stat is logged, so it uses the best from earlier
        // sessions.
        if (totalScore > current)
        {
            newBest = true;
        }
        switch (CurrentGame.currentDifficultyChosen)
        {
            case DifficultyLevel.name.Normal:
                Singleton<GameStatistics>.Instance.LogMaxStat("STAT_SURVIVAL_HIGH_SCORE_NORMAL", totalScore);
                break;
            case DifficultyLevel.name.Hard:
                Singleton<GameStatistics>.Instance.LogMaxStat("STAT_SURVIVAL_HIGH_SCORE_HARD", totalScore);
                break;
            case DifficultyLevel.name.Extreme:
                Singleton<GameStatistics>.Instance.LogMaxStat("STAT_SURVIVAL_HIGH_SCORE_EXTREME", totalScore);
                break;
            
        }
    }

    public void GiveRewardsForCurrentSession()
    {
        List<VirtualItemReward> rewards = GetRewardsForCurrentSession();
        for (int i = 0; i < rewards.Count; i++)
        {
            // Only the base XP and coin amounts are given here; bonuses stay with RewardSystem.
            StoreInventory.GiveItem(rewards[i].AssociatedItemId, rewards[i].Amount);
        }
    }

    #endregion
    #region STATS
    public int GetCurrentSessionScore()
    {
        return totalScore;
    }

    public int GetBestScore()
    {
        GameStat bestScoreStat = null;
        switch (CurrentGame.currentDifficultyChosen)
        {
            case DifficultyLevel.name.Normal:
                bestScoreStat = Singleton<GameStatistics>.Instance.GetGameStat("STAT_SURVIVAL_HIGH_SCORE_NORMAL");
                break;
            case DifficultyLevel.name.Hard:
                bestScoreStat = Singleton<GameStatistics>.Instance.GetGameStat("STAT_SURVIVAL_HIGH_SCORE_HARD");
                break;
            case DifficultyLevel.name.Extreme:
                bestScoreStat = Singleton<GameStatistics>.Instance.GetGameStat("STAT_SURVIVAL_HIGH_SCORE_EXTREME");
                break;
            
        }
        return bestScoreStat.Count;

    }
    #endregion

    #region XP
    /// <summary>
    /// Each call counts one destroyed enemy; e.g. a score of 30 plus a 5 XP kill gives 35 and a
    /// buffer 5 higher.
    /// </summary>
    public void AddXpToBuffer(int xp)
    {
        //double_xp won't have any effect here 
        xpBuffer += xp;
        enemiesDestroyed += 1;
        totalScore = totalScore + xp;
        if (scoreBonus != null)
        {
            scoreBonus(xp);
        }
    }

    public void AddPenaltyToScore(int amt)
    {
        // There is no floor, so penalties can push the score below zero.
        totalScore = totalScore - amt;
        if (scorePenalty != null)
        {
            scorePenalty(amt);
        }
    }
    #endregion
    
}

public class SurvivalModeParams
{
    public int xpBonus;
    public int coinBonus;

    public int xpLevelReq;
    public Color col;
    public string PrefabName;

    public float levelFactor;
    public float countFactor;

    public int slotCount;

    public SurvivalModeParams(int xpb, int cb, int xpreq, string hexCol, string prefabName, float lf, float cf, int sc)
    {
        this.xpBonus = xpb;
        this.coinBonus = cb;
        this.xpLevelReq = xpreq;
        Color col;
        // hexCol comes in #RRGGBBAA form, as passed by AddParams.
        ColorUtility.TryParseHtmlString(hexCol, out col);
        this.col = col;

        this.PrefabName = prefabName;

        this.levelFactor = lf;
        this.countFactor = cf;
        this.slotCount = sc;
    }
}
