/*
 * Holds a fixed reward table for each stage and difficulty and hands out copies of it. Init fills
 * the table by calling AddVirtualItemRewards once per stage and difficulty; each call fans out to
 * nine per-item helpers that append one Soomla.VirtualItemReward each. GetRewardsForCurrentLevel
 * clones the entries for CurrentGame's stage and difficulty, cuts them down when GameDataManager
 * reports that pair already completed, and records bonus entries in rewardBonusDict when the store
 * inventory holds a double-coins or double-XP item. GiveRewardsForCurrentLevel passes each cloned
 * amount to StoreInventory.GiveItem, and RetrieveRewardBonuses raises rewardBonusEvent with the
 * bonus dictionary, which is emptied after each scene load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RewardSystem : Singleton<RewardSystem>, IInitCallBack
{
    /// <summary>
    /// Raised only by RetrieveRewardBonuses, and then only when at least one handler is attached.
    /// Handlers receive the live rewardBonusDict instance, keyed by store item ID, so any change a
    /// handler makes alters the dictionary this class keeps.
    /// </summary>
    public static event Action<Dictionary<string, List<RewardBonusContent>>> rewardBonusEvent;

    /// <summary>
    /// Master reward table: stage ID, then difficulty, then the reward entries for that pair. Only
    /// the Add* helpers write to it, and nothing here ever removes entries. Readers that return
    /// lists to callers go through CloneList so the amounts stored here keep their values.
    /// </summary>
    Dictionary<string, Dictionary<DifficultyLevel.name, List<Soomla.VirtualItemReward>>> rewardsDictionary = new Dictionary<string, Dictionary<DifficultyLevel.name, List<Soomla.VirtualItemReward>>>();
    /// <summary>
    /// Bonus entries keyed by the store item they apply to, such as COINS_ITEM_ID, each holding a
    /// list of RewardBonusContent. It is filled as a side effect of GetRewardsForCurrentLevel and
    /// emptied by OnLevelWasLoaded. The table in rewardsDictionary is never cleared.
    /// </summary>
    Dictionary<string, List<RewardBonusContent>> rewardBonusDict = new Dictionary<string, List<RewardBonusContent>>();

    /// <summary>
    /// Fills the table before it invokes callBack, so code that runs from the callback onward can
    /// query rewards. Each call appends another full set of entries, so a second Init would give
    /// every stage and difficulty two sets.
    /// </summary>
    public void Init(Action callBack)
    {
        AddRewardsForLevels();
        // Runs after the table is built and before the callback, so the splash screen stops
        // tracking this object only once its data is ready.
        InitComplete();
        callBack();
    }

    private void InitComplete()
    {
        SplashScreen.UnRegisterSingleton(this.gameObject);
    }

    /// <summary>
    /// Unity calls this message after a scene finishes loading. Clearing here means bonuses
    /// recorded for one scene do not carry into the next one. The static reward table is left as it
    /// is.
    /// </summary>
    void OnLevelWasLoaded()
    {
        rewardBonusDict.Clear();
    }

    /// <summary>
    /// Each row is one stage and difficulty. It runs once from Init, and the order of the rows does
    /// not matter because each row writes its own stage/difficulty slot.
    /// </summary>
    private void AddRewardsForLevels()
    {
        // Arguments by position: stage ID, difficulty, coins, DD, DR, Shield, XP, SS, SM, SL, MS.
        // The tutorial stages register only Normal, so asking for another difficulty of them makes
        // the dictionary indexer in the getters throw KeyNotFoundException.
        AddVirtualItemRewards("tut101", DifficultyLevel.name.Normal, 50,   2, 2, 2, 20,  0, 0, 0, 0);
        // A zero is still stored as an entry with amount 0. Here coins is 0 and the last argument,
        // MS, is 3.
        AddVirtualItemRewards("tut102", DifficultyLevel.name.Normal,  0,   3, 3, 3, 30,  0, 0, 0, 3);

        // Trace for the Hard row below: coins 100, DD 1, DR 0, Shield 0, XP 30, SS 0, SM 1, SL 0,
        // MS 0. That call adds nine entries under "HestiaS1" and Hard, four of them non-zero.
        AddVirtualItemRewards("HestiaS1", DifficultyLevel.name.Normal,  75,   0, 0, 0, 20,  0, 1, 0, 0);
        AddVirtualItemRewards("HestiaS1", DifficultyLevel.name.Hard,  100,   1, 0, 0, 30,  0, 1, 0, 0);
        AddVirtualItemRewards("HestiaS1", DifficultyLevel.name.Extreme,  125,   0, 1, 1, 40,  0, 0, 1, 0);
        AddVirtualItemRewards("HestiaS2", DifficultyLevel.name.Normal,  100,   0, 0, 0,  50,  0, 0, 0, 0);
        AddVirtualItemRewards("HestiaS2", DifficultyLevel.name.Hard,  125,   0, 0, 1,  60,  0, 0, 0, 0);
        AddVirtualItemRewards("HestiaS2", DifficultyLevel.name.Extreme,  150,   1, 1, 0,  70,  0, 0, 0, 0);
        AddVirtualItemRewards("HestiaS3", DifficultyLevel.name.Normal,  100,   0, 0, 1,  75,  0, 0, 0, 0);
        AddVirtualItemRewards("HestiaS3", DifficultyLevel.name.Hard,  125,   0, 1, 0,  90,  0, 0, 0, 0);
        AddVirtualItemRewards("HestiaS3", DifficultyLevel.name.Extreme,  150,   0, 1, 1, 110,  0, 0, 0, 0);
        AddVirtualItemRewards("HestiaS4", DifficultyLevel.name.Normal,  300,   0, 0, 1, 200,  1, 0, 0, 0);
        AddVirtualItemRewards("HestiaS4", DifficultyLevel.name.Hard,  350,   0, 1, 1, 240,  0, 1, 0, 0);
        AddVirtualItemRewards("HestiaS4", DifficultyLevel.name.Extreme,  400,   0, 1, 2, 285,  0, 0, 1, 0);

        AddVirtualItemRewards("EudoraS1", DifficultyLevel.name.Normal,  75,   0, 0, 0,  75,  0, 0, 0, 0);
        AddVirtualItemRewards("EudoraS1", DifficultyLevel.name.Hard,  100,   0, 0, 0, 100,  0, 0, 0, 0);
        AddVirtualItemRewards("EudoraS1", DifficultyLevel.name.Extreme,  125,   0, 0, 0, 125,  0, 0, 0, 0);
        AddVirtualItemRewards("EudoraS2", DifficultyLevel.name.Normal,  100,   0, 0, 1, 100,  0, 0, 0, 0);
        AddVirtualItemRewards("EudoraS2", DifficultyLevel.name.Hard,  125,   0, 2, 0, 125,  0, 0, 0, 0);
        AddVirtualItemRewards("EudoraS2", DifficultyLevel.name.Extreme,  150,   2, 0, 1, 150,  0, 0, 0, 0);
        AddVirtualItemRewards("EudoraS3", DifficultyLevel.name.Normal,  125,   0, 1, 0, 125,  0, 0, 0, 0);
        AddVirtualItemRewards("EudoraS3", DifficultyLevel.name.Hard,  150,   1, 0, 0, 150,  0, 0, 0, 0);
        AddVirtualItemRewards("EudoraS3", DifficultyLevel.name.Extreme,  175,   1, 1, 1, 175,  0, 0, 0, 0);
        AddVirtualItemRewards("EudoraS4", DifficultyLevel.name.Normal,  225,   1, 1, 1, 200,  1, 0, 0, 0);
        AddVirtualItemRewards("EudoraS4", DifficultyLevel.name.Hard,  250,   1, 1, 1, 225,  0, 1, 0, 0);
        AddVirtualItemRewards("EudoraS4", DifficultyLevel.name.Extreme,  275,   1, 1, 1, 250,  0, 0, 1, 0);

        AddVirtualItemRewards("NereusS1", DifficultyLevel.name.Normal,  100,   0, 0, 1, 150,  0, 0, 0, 0);
        AddVirtualItemRewards("NereusS1", DifficultyLevel.name.Hard,  125,   1, 0, 0, 175,  0, 0, 0, 0);
        AddVirtualItemRewards("NereusS1", DifficultyLevel.name.Extreme,  150,   0, 1, 1, 200,  0, 0, 0, 0);
        AddVirtualItemRewards("NereusS2", DifficultyLevel.name.Normal,  125,   0, 1, 0, 175,  0, 0, 0, 0);
        AddVirtualItemRewards("NereusS2", DifficultyLevel.name.Hard,  150,   1, 0, 0, 200,  0, 0, 0, 0);
        AddVirtualItemRewards("NereusS2", DifficultyLevel.name.Extreme,  175,   0, 0, 1, 225,  0, 0, 0, 0);
        AddVirtualItemRewards("NereusS3", DifficultyLevel.name.Normal,  250,   0, 0, 0, 300,  1, 0, 0, 0);
        AddVirtualItemRewards("NereusS3", DifficultyLevel.name.Hard,  275,   0, 0, 1, 350,  0, 1, 0, 0);
        AddVirtualItemRewards("NereusS3", DifficultyLevel.name.Extreme,  300,   0, 0, 2, 400,  0, 0, 1, 0);

        AddVirtualItemRewards("NyxS1", DifficultyLevel.name.Normal,  150,   1, 0, 0, 200,  0, 0, 0, 0);
        AddVirtualItemRewards("NyxS1", DifficultyLevel.name.Hard,  175,   0, 1, 0, 225,  0, 0, 0, 0);
        AddVirtualItemRewards("NyxS1", DifficultyLevel.name.Extreme,  200,   1, 0, 1, 250,  0, 0, 0, 0);
        AddVirtualItemRewards("NyxS2", DifficultyLevel.name.Normal,  175,   0, 1, 0, 200,  0, 0, 0, 0);
        AddVirtualItemRewards("NyxS2", DifficultyLevel.name.Hard,  200,   1, 0, 0, 225,  0, 0, 0, 0);
        AddVirtualItemRewards("NyxS2", DifficultyLevel.name.Extreme,  225,   1, 0, 1, 250,  0, 0, 0, 0);
        AddVirtualItemRewards("NyxS3", DifficultyLevel.name.Normal,  200,   0, 0, 1, 225,  1, 0, 0, 0);
        AddVirtualItemRewards("NyxS3", DifficultyLevel.name.Hard,  225,   0, 1, 0, 250,  0, 1, 0, 0);
        AddVirtualItemRewards("NyxS3", DifficultyLevel.name.Extreme,  250,   0, 0, 2, 275,  0, 0, 1, 0);
        AddVirtualItemRewards("NyxS4", DifficultyLevel.name.Normal,  300,   1, 1, 2, 300,  0, 0, 0, 0);
        AddVirtualItemRewards("NyxS4", DifficultyLevel.name.Hard,  325,   1, 2, 2, 325,  0, 0, 0, 0);
        // Only the last column, MS, is non-zero among the final four in this row, unlike the other
        // Extreme rows of this group, which leave MS at 0.
        AddVirtualItemRewards("NyxS4", DifficultyLevel.name.Extreme,  350,   0, 0, 2, 350,  0, 0, 0, 1);

        AddVirtualItemRewards("CronusS1", DifficultyLevel.name.Normal,  200,   0, 1, 0, 175,  0, 0, 0, 0);
        AddVirtualItemRewards("CronusS1", DifficultyLevel.name.Hard,  225,   0, 1, 0, 200,  0, 0, 0, 0);
        AddVirtualItemRewards("CronusS1", DifficultyLevel.name.Extreme,  250,   1, 0, 0, 225,  0, 0, 0, 0);
        AddVirtualItemRewards("CronusS2", DifficultyLevel.name.Normal,  225,   0, 1, 0, 200,  0, 0, 0, 0);
        AddVirtualItemRewards("CronusS2", DifficultyLevel.name.Hard,  250,   0, 0, 1, 225,  0, 0, 0, 0);
        AddVirtualItemRewards("CronusS2", DifficultyLevel.name.Extreme,  275,   1, 1, 0, 250,  0, 0, 0, 0);
        AddVirtualItemRewards("CronusS3", DifficultyLevel.name.Normal,  225,   0, 0, 1, 200,  0, 0, 0, 0);
        AddVirtualItemRewards("CronusS3", DifficultyLevel.name.Hard,  250,   0, 1, 0, 225,  0, 0, 0, 0);
        AddVirtualItemRewards("CronusS3", DifficultyLevel.name.Extreme,  275,   0, 0, 2, 250,  0, 0, 0, 0);
        AddVirtualItemRewards("CronusS4", DifficultyLevel.name.Normal,  300,   2, 1, 1, 300,  1, 0, 0, 0);
        AddVirtualItemRewards("CronusS4", DifficultyLevel.name.Hard,  325,   2, 2, 1, 325,  0, 1, 0, 0);
        AddVirtualItemRewards("CronusS4", DifficultyLevel.name.Extreme,  350,   2, 2, 2, 350,  0, 1, 0, 0);

        AddVirtualItemRewards("TitanS1", DifficultyLevel.name.Normal,  225,   0, 0, 1, 225,  0, 0, 0, 0);
        AddVirtualItemRewards("TitanS1", DifficultyLevel.name.Hard,  250,   0, 1, 1, 250,  0, 0, 0, 0);
        AddVirtualItemRewards("TitanS1", DifficultyLevel.name.Extreme,  275,   1, 0, 1, 275,  0, 0, 0, 0);
        AddVirtualItemRewards("TitanS2", DifficultyLevel.name.Normal,  225,   0, 0, 0, 250,  0, 0, 0, 0);
        AddVirtualItemRewards("TitanS2", DifficultyLevel.name.Hard,  250,   0, 0, 1, 275,  0, 0, 0, 0);
        AddVirtualItemRewards("TitanS2", DifficultyLevel.name.Extreme,  275,   1, 1, 0, 300,  0, 0, 0, 0);
        AddVirtualItemRewards("TitanS3", DifficultyLevel.name.Normal,  250,   0, 0, 0, 250,  0, 0, 0, 0);
        AddVirtualItemRewards("TitanS3", DifficultyLevel.name.Hard,  275,   0, 0, 0, 275,  1, 0, 0, 0);
        AddVirtualItemRewards("TitanS3", DifficultyLevel.name.Extreme,  300,   0, 0, 0, 300,  0, 1, 0, 0);
        AddVirtualItemRewards("TitanS4", DifficultyLevel.name.Normal,  250,   0, 1, 0, 250,  0, 0, 0, 0);
        AddVirtualItemRewards("TitanS4", DifficultyLevel.name.Hard,  275,   0, 0, 2, 275,  0, 0, 0, 0);
        AddVirtualItemRewards("TitanS4", DifficultyLevel.name.Extreme,  300,   1, 0, 1, 300,  0, 0, 0, 0);
        AddVirtualItemRewards("TitanS5", DifficultyLevel.name.Normal,  350,   1, 1, 1, 350,  1, 0, 0, 0);
        AddVirtualItemRewards("TitanS5", DifficultyLevel.name.Hard,  375,   1, 1, 2, 400,  0, 1, 0, 0);
        AddVirtualItemRewards("TitanS5", DifficultyLevel.name.Extreme,  400,   2, 1, 2, 450,  0, 0, 1, 0);

        AddVirtualItemRewards("NevaS1", DifficultyLevel.name.Normal,  275,   0, 0, 0, 300,  0, 0, 0, 0);
        AddVirtualItemRewards("NevaS1", DifficultyLevel.name.Hard,  300,   1, 0, 1, 325,  0, 0, 0, 0);
        AddVirtualItemRewards("NevaS1", DifficultyLevel.name.Extreme,  325,   1, 2, 1, 350,  0, 0, 0, 0);
        AddVirtualItemRewards("NevaS2", DifficultyLevel.name.Normal,  275,   0, 1, 1, 325,  0, 0, 0, 0);
        AddVirtualItemRewards("NevaS2", DifficultyLevel.name.Hard,  300,   0, 0, 1, 350,  0, 0, 0, 0);
        AddVirtualItemRewards("NevaS2", DifficultyLevel.name.Extreme,  325,   1, 1, 1, 375,  0, 0, 0, 0);
        AddVirtualItemRewards("NevaS3", DifficultyLevel.name.Normal,  300,   1, 1, 1, 350,  1, 0, 0, 0);
        AddVirtualItemRewards("NevaS3", DifficultyLevel.name.Hard,  350,   1, 1, 1, 375,  0, 1, 0, 0);
        AddVirtualItemRewards("NevaS3", DifficultyLevel.name.Extreme,  400,   1, 1, 1, 400,  0, 0, 1, 0);
        AddVirtualItemRewards("NevaS4", DifficultyLevel.name.Normal,  300,   0, 0, 0, 350,  0, 0, 0, 0);
        AddVirtualItemRewards("NevaS4", DifficultyLevel.name.Hard,  350,   0, 0, 2, 375,  0, 0, 0, 0);
        AddVirtualItemRewards("NevaS4", DifficultyLevel.name.Extreme,  400,   2, 2, 0, 400,  0, 0, 0, 0);
        AddVirtualItemRewards("NevaS5", DifficultyLevel.name.Normal,  400,   0, 0, 0, 400,  1, 0, 0, 0);
        AddVirtualItemRewards("NevaS5", DifficultyLevel.name.Hard,  450,   0, 1, 2, 450,  0, 1, 0, 0);
        AddVirtualItemRewards("NevaS5", DifficultyLevel.name.Extreme,  500,   1, 1, 1, 500,  0, 0, 1, 0);

        AddVirtualItemRewards("GulS1", DifficultyLevel.name.Normal,  300,   1, 0, 0, 300,  0, 0, 0, 0);
        AddVirtualItemRewards("GulS1", DifficultyLevel.name.Hard,   325,   0, 1, 0, 325,  0, 0, 0, 0);
        AddVirtualItemRewards("GulS1", DifficultyLevel.name.Extreme,  350,   1, 0, 1, 350,  0, 0, 0, 0);
        AddVirtualItemRewards("GulS2", DifficultyLevel.name.Normal,  350,   0, 1, 0, 300,  0, 0, 0, 0);
        AddVirtualItemRewards("GulS2", DifficultyLevel.name.Hard,   375,   1, 0, 0, 325,  0, 0, 0, 0);
        AddVirtualItemRewards("GulS2", DifficultyLevel.name.Extreme,  400,    1, 0, 1, 350,  0, 0, 0, 0);
        AddVirtualItemRewards("GulS3", DifficultyLevel.name.Normal,  350,   0, 0, 1, 350,  1, 0, 0, 0);
        AddVirtualItemRewards("GulS3", DifficultyLevel.name.Hard,    375,   0, 1, 0, 375,  0, 1, 0, 0);
        AddVirtualItemRewards("GulS3", DifficultyLevel.name.Extreme,  400,   0, 0, 2, 400,  0, 0, 1, 0);
        AddVirtualItemRewards("GulS4", DifficultyLevel.name.Normal,  450,   1, 1, 1, 450,  0, 0, 0, 0);
        AddVirtualItemRewards("GulS4", DifficultyLevel.name.Hard,    500,   1, 2, 0, 500,  0, 0, 0, 0);
        AddVirtualItemRewards("GulS4", DifficultyLevel.name.Extreme,  550,   0, 0, 2, 550,  0, 0, 0, 1);

        AddVirtualItemRewards("MidoriS1", DifficultyLevel.name.Normal,  350,   0, 0, 1, 300,  0, 0, 0, 0);
        AddVirtualItemRewards("MidoriS1", DifficultyLevel.name.Hard,    375,   0, 1, 0, 325,  0, 0, 0, 0);
        AddVirtualItemRewards("MidoriS1", DifficultyLevel.name.Extreme,  400,   1, 0, 1, 350,  0, 0, 0, 0);
        AddVirtualItemRewards("MidoriS2", DifficultyLevel.name.Normal,  375,   0, 1, 0, 325,  0, 0, 0, 0);
        AddVirtualItemRewards("MidoriS2", DifficultyLevel.name.Hard,    400,   0, 0, 1, 350,  0, 0, 0, 0);
        AddVirtualItemRewards("MidoriS2", DifficultyLevel.name.Extreme,  425,   1, 1, 0, 375,  0, 0, 0, 0);
        AddVirtualItemRewards("MidoriS3", DifficultyLevel.name.Normal,  400,   0, 0, 1, 350,  0, 0, 0, 0);
        AddVirtualItemRewards("MidoriS3", DifficultyLevel.name.Hard,    425,   0, 1, 0, 375,  0, 0, 0, 0);
        AddVirtualItemRewards("MidoriS3", DifficultyLevel.name.Extreme,  450,   0, 0, 2, 400,  0, 0, 0, 0);
        AddVirtualItemRewards("MidoriS4", DifficultyLevel.name.Normal,  500,   1, 1, 1, 425,  1, 0, 0, 0);
        // Among the final four columns, SS is 2 in this row, the only SS value above 1 in this
        // group.
        AddVirtualItemRewards("MidoriS4", DifficultyLevel.name.Hard,    550,   1, 2, 1, 450,  2, 0, 0, 0);
        AddVirtualItemRewards("MidoriS4", DifficultyLevel.name.Extreme,  600,   2, 1, 1, 475,  0, 1, 0, 0);

        AddVirtualItemRewards("TheronS1", DifficultyLevel.name.Normal,  375,   0, 0, 1, 350,  0, 0, 0, 0);
        AddVirtualItemRewards("TheronS1", DifficultyLevel.name.Hard,    400,   0, 1, 1, 375,  0, 0, 0, 0);
        AddVirtualItemRewards("TheronS1", DifficultyLevel.name.Extreme, 425,    1, 0, 1, 400,  0, 0, 0, 0);
        AddVirtualItemRewards("TheronS2", DifficultyLevel.name.Normal, 375, 0, 0, 0, 400,  0, 0, 0, 0);
        AddVirtualItemRewards("TheronS2", DifficultyLevel.name.Hard,    400,   0, 0, 1, 425,  0, 0, 0, 0);
        AddVirtualItemRewards("TheronS2", DifficultyLevel.name.Extreme,  425,   1, 1, 0, 450,  0, 0, 0, 0);
        AddVirtualItemRewards("TheronS3", DifficultyLevel.name.Normal, 400, 0, 0, 0, 425,  2, 0, 0, 0);
        AddVirtualItemRewards("TheronS3", DifficultyLevel.name.Hard,    425,   0, 0, 0, 450,  0, 1, 0, 0);
        // This Extreme row sets both SS and SM to 1, where most rows of the table set at most one
        // of the final four columns.
        AddVirtualItemRewards("TheronS3", DifficultyLevel.name.Extreme,  450,   0, 0, 0, 475,  1, 1, 0, 0);
        AddVirtualItemRewards("TheronS4", DifficultyLevel.name.Normal, 400, 0, 1, 0, 400,  0, 0, 0, 0);
        AddVirtualItemRewards("TheronS4", DifficultyLevel.name.Hard,    425,   0, 0, 2, 425,  0, 0, 0, 0);
        AddVirtualItemRewards("TheronS4", DifficultyLevel.name.Extreme,  450,   1, 0, 1, 450,  0, 0, 0, 0);
        AddVirtualItemRewards("TheronS5", DifficultyLevel.name.Normal, 500, 1, 1, 1, 500,  1, 0, 0, 0);
        AddVirtualItemRewards("TheronS5", DifficultyLevel.name.Hard,    550,   1, 1, 2, 525,  0, 1, 0, 0);
        AddVirtualItemRewards("TheronS5", DifficultyLevel.name.Extreme,  600,   2, 1, 2, 550,  0, 0, 1, 0);

        AddVirtualItemRewards("KalS1", DifficultyLevel.name.Normal, 400, 0, 0, 0, 300,  0, 0, 0, 0);
        AddVirtualItemRewards("KalS1", DifficultyLevel.name.Hard,   425,    1, 0, 1, 325,  0, 0, 0, 0);
        AddVirtualItemRewards("KalS1", DifficultyLevel.name.Extreme,  450,   1, 2, 1, 350,  0, 0, 0, 0);
        AddVirtualItemRewards("KalS2", DifficultyLevel.name.Normal, 425, 0, 1, 1, 325,  0, 0, 0, 0);
        AddVirtualItemRewards("KalS2", DifficultyLevel.name.Hard,    450,   0, 0, 1, 350,  0, 0, 0, 0);
        AddVirtualItemRewards("KalS2", DifficultyLevel.name.Extreme,  475,   1, 1, 1, 375,  0, 0, 0, 0);
        AddVirtualItemRewards("KalS3", DifficultyLevel.name.Normal, 425, 1, 1, 1, 400,  0, 0, 0, 0);
        AddVirtualItemRewards("KalS3", DifficultyLevel.name.Hard,    450,   1, 1, 1, 425,  0, 0, 0, 0);
        AddVirtualItemRewards("KalS3", DifficultyLevel.name.Extreme,  475,   1, 1, 1, 450,  0, 0, 0, 0);
        AddVirtualItemRewards("KalS4", DifficultyLevel.name.Normal, 450, 0, 0, 0, 350,  0, 0, 0, 0);
        AddVirtualItemRewards("KalS4", DifficultyLevel.name.Hard,    475,   0, 0, 2, 375,  0, 0, 0, 0);
        AddVirtualItemRewards("KalS4", DifficultyLevel.name.Extreme,  500,   1, 1, 1, 400,  0, 0, 0, 0);
        AddVirtualItemRewards("KalS5", DifficultyLevel.name.Normal, 600, 0, 0, 1, 400,  1, 0, 0, 0);
        AddVirtualItemRewards("KalS5", DifficultyLevel.name.Hard,    650,   0, 1, 1, 450,  0, 1, 0, 0);
        AddVirtualItemRewards("KalS5", DifficultyLevel.name.Extreme,  700,   1, 1, 1, 500,  0, 0, 1, 0);

        AddVirtualItemRewards("KleonS1", DifficultyLevel.name.Normal,  500,   0, 0, 1, 500,  0, 0, 0, 0);
        AddVirtualItemRewards("KleonS1", DifficultyLevel.name.Hard,    550,   0, 1, 0, 550,  0, 0, 0, 0);
        AddVirtualItemRewards("KleonS1", DifficultyLevel.name.Extreme,  600,   1, 0, 1, 600,  0, 0, 0, 0);
        AddVirtualItemRewards("KleonS2", DifficultyLevel.name.Normal,  550,   0, 1, 0, 550,  0, 0, 0, 0);
        AddVirtualItemRewards("KleonS2", DifficultyLevel.name.Hard,    600,   0, 0, 1, 600,  0, 0, 0, 0);
        AddVirtualItemRewards("KleonS2", DifficultyLevel.name.Extreme,  650,   1, 1, 0, 650,  0, 0, 0, 0);
        AddVirtualItemRewards("KleonS3", DifficultyLevel.name.Normal,  600,   0, 0, 1, 600,  0, 0, 0, 0);
        AddVirtualItemRewards("KleonS3", DifficultyLevel.name.Hard,    650,   0, 1, 0, 650,  0, 0, 0, 0);
        AddVirtualItemRewards("KleonS3", DifficultyLevel.name.Extreme,  700,   0, 0, 2, 700,  0, 0, 0, 0);
        AddVirtualItemRewards("KleonS4", DifficultyLevel.name.Normal,  750,   1, 1, 1, 800,  1, 0, 0, 0);
        AddVirtualItemRewards("KleonS4", DifficultyLevel.name.Hard,    800,   1, 2, 1, 850,  0, 1, 0, 0);
        AddVirtualItemRewards("KleonS4", DifficultyLevel.name.Extreme,  850,   2, 1, 1, 900,  0, 0, 1, 0);

        AddVirtualItemRewards("TajS1", DifficultyLevel.name.Normal,  600,   0, 0, 1, 600,  0, 0, 0, 0);
        AddVirtualItemRewards("TajS1", DifficultyLevel.name.Hard,    650,   0, 1, 1, 650,  0, 0, 0, 0);
        AddVirtualItemRewards("TajS1", DifficultyLevel.name.Extreme,  700,   1, 0, 1, 700,  0, 0, 0, 0);
        AddVirtualItemRewards("TajS2", DifficultyLevel.name.Normal,  650,   0, 0, 0, 650,  0, 0, 0, 0);
        AddVirtualItemRewards("TajS2", DifficultyLevel.name.Hard,    700,   0, 0, 1, 700,  0, 0, 0, 0);
        AddVirtualItemRewards("TajS2", DifficultyLevel.name.Extreme,  750,   1, 1, 0, 750,  0, 0, 0, 0);
        AddVirtualItemRewards("TajS3", DifficultyLevel.name.Normal,  700,   0, 0, 1, 700,  0, 0, 0, 0);
        AddVirtualItemRewards("TajS3", DifficultyLevel.name.Hard,    750,   1, 1, 0, 750,  0, 0, 0, 0);
        AddVirtualItemRewards("TajS3", DifficultyLevel.name.Extreme,  800,   1, 1, 1, 800,  0, 0, 0, 0);
        AddVirtualItemRewards("TajS4", DifficultyLevel.name.Normal,  700,   0, 1, 0, 750,  0, 0, 0, 0);
        AddVirtualItemRewards("TajS4", DifficultyLevel.name.Hard,    750,   0, 0, 2, 800,  0, 0, 0, 0);
        AddVirtualItemRewards("TajS4", DifficultyLevel.name.Extreme,  800,   1, 0, 1, 850,  0, 0, 0, 0);
        AddVirtualItemRewards("TajS5", DifficultyLevel.name.Normal,  900,   1, 1, 1, 900,  1, 0, 0, 0);
        AddVirtualItemRewards("TajS5", DifficultyLevel.name.Hard,    950,   1, 1, 2, 1000, 0, 1, 0, 0);
        // Coin and XP values pass 1000 from this point on. They are plain ints, well inside range,
        // and ReviseRewardsForRepeat still divides them with integer division.
        AddVirtualItemRewards("TajS5", DifficultyLevel.name.Extreme, 1000, 2, 1, 2, 1100, 0, 0, 1, 0);

        AddVirtualItemRewards("HypatosS1", DifficultyLevel.name.Normal,  800,   0, 0, 1,  800,  0, 0, 0, 0);
        AddVirtualItemRewards("HypatosS1", DifficultyLevel.name.Hard,    900,   1, 0, 1,  850,  0, 0, 0, 0);
        AddVirtualItemRewards("HypatosS1", DifficultyLevel.name.Extreme, 1000, 1, 2, 1,  900,  0, 0, 0, 0);
        AddVirtualItemRewards("HypatosS2", DifficultyLevel.name.Normal,  900,   0, 1, 1,  900,  0, 0, 0, 0);
        AddVirtualItemRewards("HypatosS2", DifficultyLevel.name.Hard,   1000,   0, 0, 1,  950,  0, 0, 0, 0);
        AddVirtualItemRewards("HypatosS2", DifficultyLevel.name.Extreme, 1100,   1, 1, 1, 1000,  0, 0, 0, 0);
        AddVirtualItemRewards("HypatosS3", DifficultyLevel.name.Normal, 1000,    1, 1, 1, 1000,  0, 0, 0, 0);
        AddVirtualItemRewards("HypatosS3", DifficultyLevel.name.Hard,   1100,    1, 1, 1, 1100,  0, 0, 0, 0);
        AddVirtualItemRewards("HypatosS3", DifficultyLevel.name.Extreme, 1200,    1, 1, 1, 1200,  0, 0, 0, 0);
        AddVirtualItemRewards("HypatosS4", DifficultyLevel.name.Normal, 1000,    0, 0, 0, 1000,  0, 0, 0, 0);
        AddVirtualItemRewards("HypatosS4", DifficultyLevel.name.Hard,   1100,    0, 0, 2, 1100,  0, 0, 0, 0);
        AddVirtualItemRewards("HypatosS4", DifficultyLevel.name.Extreme, 1200,    1, 1, 1, 1200,  0, 0, 0, 0);
        AddVirtualItemRewards("HypatosS5", DifficultyLevel.name.Normal, 1100,    0, 0, 1, 1100,  0, 0, 0, 0);
        AddVirtualItemRewards("HypatosS5", DifficultyLevel.name.Hard,   1200,    0, 1, 1, 1200,  0, 0, 0, 0);
        AddVirtualItemRewards("HypatosS5", DifficultyLevel.name.Extreme, 1300,    1, 1, 1, 1300,  0, 0, 0, 0);
        AddVirtualItemRewards("HypatosS6", DifficultyLevel.name.Normal, 1500,    0, 0, 1, 1300,  1, 0, 0, 0);
        AddVirtualItemRewards("HypatosS6", DifficultyLevel.name.Hard,   1750,    0, 1, 1, 1400,  0, 1, 0, 0);
        AddVirtualItemRewards("HypatosS6", DifficultyLevel.name.Extreme, 2000,    1, 1, 1, 1500,  0, 0, 1, 0);

        AddVirtualItemRewards("HadesS1", DifficultyLevel.name.Normal, 1100,    0, 0, 1,  900,  0, 0, 0, 0);
        AddVirtualItemRewards("HadesS1", DifficultyLevel.name.Hard,   1200,    0, 1, 1, 1000,  0, 0, 0, 0);
        AddVirtualItemRewards("HadesS1", DifficultyLevel.name.Extreme, 1300,    1, 0, 1, 1100,  0, 0, 0, 0);
        AddVirtualItemRewards("HadesS2", DifficultyLevel.name.Normal, 1100,    0, 0, 0, 1000,  0, 0, 0, 0);
        AddVirtualItemRewards("HadesS2", DifficultyLevel.name.Hard,   1200,    0, 0, 1, 1100,  0, 0, 0, 0);
        AddVirtualItemRewards("HadesS2", DifficultyLevel.name.Extreme, 1300,    1, 1, 0, 1200,  0, 0, 0, 0);
        AddVirtualItemRewards("HadesS3", DifficultyLevel.name.Normal, 1200,    0, 0, 1, 1000,  0, 0, 0, 0);
        AddVirtualItemRewards("HadesS3", DifficultyLevel.name.Hard,   1300,    1, 1, 0, 1100,  0, 0, 0, 0);
        AddVirtualItemRewards("HadesS3", DifficultyLevel.name.Extreme, 1400,    1, 1, 1, 1200,  0, 0, 0, 0);
        AddVirtualItemRewards("HadesS4", DifficultyLevel.name.Normal, 1300,    0, 1, 0, 1100,  0, 0, 0, 0);
        AddVirtualItemRewards("HadesS4", DifficultyLevel.name.Hard,   1400,    0, 0, 2, 1200,  0, 0, 0, 0);
        AddVirtualItemRewards("HadesS4", DifficultyLevel.name.Extreme, 1500,    1, 0, 1, 1300,  0, 0, 0, 0);
        AddVirtualItemRewards("HadesS5", DifficultyLevel.name.Normal, 1500,    1, 1, 1, 1200,  1, 0, 0, 0);
        AddVirtualItemRewards("HadesS5", DifficultyLevel.name.Hard,   1600,    1, 1, 2, 1300,  0, 1, 0, 0);
        AddVirtualItemRewards("HadesS5", DifficultyLevel.name.Extreme, 1700,    2, 1, 2, 1500,  0, 0, 1, 0);

        AddVirtualItemRewards("XeniaS1", DifficultyLevel.name.Normal, 1400,    1, 0, 0, 1000,  0, 0, 0, 0);
        AddVirtualItemRewards("XeniaS1", DifficultyLevel.name.Hard,   1500,    0, 1, 1, 1100,  0, 0, 0, 0);
        AddVirtualItemRewards("XeniaS1", DifficultyLevel.name.Extreme, 1600,    1, 0, 1, 1200,  0, 0, 0, 0);
        AddVirtualItemRewards("XeniaS2", DifficultyLevel.name.Normal, 1500,    0, 0, 1, 1100,  0, 0, 0, 0);
        AddVirtualItemRewards("XeniaS2", DifficultyLevel.name.Hard,   1600,    0, 1, 0, 1200,  0, 0, 0, 0);
        AddVirtualItemRewards("XeniaS2", DifficultyLevel.name.Extreme, 1700,    1, 1, 0, 1300,  0, 0, 0, 0);
        AddVirtualItemRewards("XeniaS3", DifficultyLevel.name.Normal, 1500,    0, 1, 0, 1100,  0, 0, 0, 0);
        AddVirtualItemRewards("XeniaS3", DifficultyLevel.name.Hard,   1600,    1, 0, 1, 1200,  0, 0, 0, 0);
        AddVirtualItemRewards("XeniaS3", DifficultyLevel.name.Extreme, 1700,    1, 1, 1, 1300,  0, 0, 0, 0);
        AddVirtualItemRewards("XeniaS4", DifficultyLevel.name.Normal, 1600,    1, 0, 0, 1200,  0, 0, 0, 0);
        AddVirtualItemRewards("XeniaS4", DifficultyLevel.name.Hard,   1700,    0, 0, 2, 1300,  0, 0, 0, 0);
        AddVirtualItemRewards("XeniaS4", DifficultyLevel.name.Extreme, 1800,    1, 0, 1, 1400,  0, 0, 0, 0);
        AddVirtualItemRewards("XeniaS5", DifficultyLevel.name.Normal, 1800,    1, 1, 1, 1300,  1, 0, 0, 0);
        AddVirtualItemRewards("XeniaS5", DifficultyLevel.name.Hard,   1900,    1, 1, 2, 1400,  0, 1, 0, 0);
        AddVirtualItemRewards("XeniaS5", DifficultyLevel.name.Extreme, 2000,    2, 1, 2, 1600,  0, 0, 1, 0);

        AddVirtualItemRewards("SolonS1", DifficultyLevel.name.Normal, 2000,    1, 0, 0, 1200,  0, 0, 0, 0);
        AddVirtualItemRewards("SolonS1", DifficultyLevel.name.Hard,   2200,    0, 1, 1, 1300,  0, 0, 0, 0);
        AddVirtualItemRewards("SolonS1", DifficultyLevel.name.Extreme, 2400,    1, 0, 1, 1400,  0, 0, 0, 0);
        AddVirtualItemRewards("SolonS2", DifficultyLevel.name.Normal, 2100,    0, 0, 1, 1300,  0, 0, 0, 0);
        AddVirtualItemRewards("SolonS2", DifficultyLevel.name.Hard,   2300,    0, 1, 0, 1400,  0, 0, 0, 0);
        AddVirtualItemRewards("SolonS2", DifficultyLevel.name.Extreme, 2500,    1, 1, 0, 1500,  0, 0, 0, 0);
        AddVirtualItemRewards("SolonS3", DifficultyLevel.name.Normal, 2200,    0, 1, 0, 1300,  0, 0, 0, 0);
        AddVirtualItemRewards("SolonS3", DifficultyLevel.name.Hard,   2400,    1, 0, 1, 1400,  0, 0, 0, 0);
        AddVirtualItemRewards("SolonS3", DifficultyLevel.name.Extreme, 2600,    1, 1, 1, 1500,  0, 0, 0, 0);
        AddVirtualItemRewards("SolonS4", DifficultyLevel.name.Normal, 2200,    1, 0, 0, 1400,  0, 0, 0, 0);
        AddVirtualItemRewards("SolonS4", DifficultyLevel.name.Hard,   2400,    0, 0, 2, 1500,  0, 0, 0, 0);
        AddVirtualItemRewards("SolonS4", DifficultyLevel.name.Extreme, 2600,    1, 0, 1, 1600,  0, 0, 0, 0);
        // All three SolonS5 difficulties set the final MS column to 1, while SS, SM and SL stay 0.
        AddVirtualItemRewards("SolonS5", DifficultyLevel.name.Normal, 2300,    1, 0, 0, 1500,  0, 0, 0, 1);
        AddVirtualItemRewards("SolonS5", DifficultyLevel.name.Hard,   2500,    0, 2, 0, 1600,  0, 0, 0, 1);
        AddVirtualItemRewards("SolonS5", DifficultyLevel.name.Extreme, 2700,    1, 0, 1, 1700,  0, 0, 0, 1);
        // SolonS6 is the last group. Its Extreme row has the largest coin (3500) and XP (2250)
        // amounts in the table.
        AddVirtualItemRewards("SolonS6", DifficultyLevel.name.Normal, 3000,    1, 1, 1, 1750,  1, 0, 0, 0);
        AddVirtualItemRewards("SolonS6", DifficultyLevel.name.Hard,   3250,    1, 2, 1, 2000,  0, 1, 0, 0);
        AddVirtualItemRewards("SolonS6", DifficultyLevel.name.Extreme, 3500,    2, 1, 2, 2250,  0, 0, 1, 0);
    }

    /// <summary>
    /// Fans one row out to nine helpers. The order of the calls sets the order of the stored list:
    /// coins, XP, SS, SM, SL, DD, DR, Shield, MS. The argument order is different. Nothing checks
    /// for an existing entry, so calling again for the same pair appends a second set of nine
    /// rather than replacing the first.
    /// </summary>
    private void AddVirtualItemRewards(string levelID, DifficultyLevel.name diffLevel, int coins = 0, int DD = 0, int DR = 0, int Shield = 0, int XP = 0,
                                       int SS = 0, int SM = 0, int SL = 0, int MS = 0)
    {
        // Every helper makes the stage and difficulty containers if they are missing. Which helper
        // runs first therefore does not matter for creating them, only for the position of its
        // entry in the list.
        AddRewardCoinsToLevel(levelID, diffLevel, coins);
        AddRewardXPToLevel(levelID, diffLevel, XP);
        AddRewardSSToLevel(levelID, diffLevel, SS);
        AddRewardSMToLevel(levelID, diffLevel, SM);
        AddRewardSLToLevel(levelID, diffLevel, SL);
        AddRewardDDToLevel(levelID, diffLevel, DD);
        AddRewardDRToLevel(levelID, diffLevel, DR);
        AddRewardShieldToLevel(levelID, diffLevel, Shield);
        AddRewardMSToLevel(levelID, diffLevel, MS);
    }

    /// <summary>
    /// Maps the fields of a VirtualItemRewardCount onto the positional overload. MS is always
    /// passed as 0, so rows added this way never carry a non-zero MS amount.
    /// </summary>
    private void AddVirtualItemRewards(string levelID, DifficultyLevel.name diffLevel, VirtualItemRewardCount vrCount)
    {
        AddVirtualItemRewards(levelID, diffLevel, vrCount.coins, vrCount.DD, vrCount.DR, vrCount.Shield, vrCount.XP, vrCount.ScannerSmall, vrCount.ScannerMedium, 
                              vrCount.ScannerLarge, 0);
    }

    /// <summary>
    /// Each AddReward*ToLevel helper follows the same two-step pattern. It makes the outer and
    /// inner containers on first use, then appends one entry. The entry ID is the stage ID, then
    /// the difficulty's ToString text, then an item suffix, so entries for different stages and
    /// difficulties get different IDs.
    /// </summary>
    private void AddRewardDDToLevel(string levelID, DifficultyLevel.name diffLevel, int amount)
    {
        // Creates the per-stage map the first time any helper sees this stage ID. Later helpers
        // for the same row find it already there.
        if (!rewardsDictionary.ContainsKey(levelID))
        {
            rewardsDictionary.Add(levelID, new Dictionary<DifficultyLevel.name, List<Soomla.VirtualItemReward>>());
        }
        // Creates the list for this difficulty. Without this, the Add below would throw because
        // the inner key would be missing.
        if (!rewardsDictionary[levelID].ContainsKey(diffLevel))
        {
            rewardsDictionary[levelID].Add(diffLevel, new List<Soomla.VirtualItemReward>());
        }
        // Double-damage entry with display name "Double Damage", tied to DOUBLE_DAMAGE_ID, with
        // suffix "DD".
        rewardsDictionary[levelID][diffLevel].Add(new Soomla.VirtualItemReward(levelID + diffLevel.ToString() + "DD", "Double Damage", Soomla.Store.norlavia.StoreAssets.DOUBLE_DAMAGE_ID, amount));
    }

    /// <summary>
    /// Appends the DR column under DOUBLE_RATE_ID with display name "Double Rate". The containers
    /// are made here too if this helper happens to run first.
    /// </summary>
    private void AddRewardDRToLevel(string levelID, DifficultyLevel.name diffLevel, int amount)
    {
        if (!rewardsDictionary.ContainsKey(levelID))
        {
            rewardsDictionary.Add(levelID, new Dictionary<DifficultyLevel.name, List<Soomla.VirtualItemReward>>());
        }
        if (!rewardsDictionary[levelID].ContainsKey(diffLevel))
        {
            rewardsDictionary[levelID].Add(diffLevel, new List<Soomla.VirtualItemReward>());
        }
        // The suffix "DR" keeps this entry's ID apart from the DD entry of the same stage and
        // difficulty.
        rewardsDictionary[levelID][diffLevel].Add(new Soomla.VirtualItemReward(levelID + diffLevel.ToString() + "DR", "Double Rate", Soomla.Store.norlavia.StoreAssets.DOUBLE_RATE_ID, amount));
    }

    /// <summary>
    /// Appends the Shield column under SHIELD_ID. Here the display name and the ID suffix are the
    /// same word.
    /// </summary>
    private void AddRewardShieldToLevel(string levelID, DifficultyLevel.name diffLevel, int amount)
    {
        if (!rewardsDictionary.ContainsKey(levelID))
        {
            rewardsDictionary.Add(levelID, new Dictionary<DifficultyLevel.name, List<Soomla.VirtualItemReward>>());
        }
        if (!rewardsDictionary[levelID].ContainsKey(diffLevel))
        {
            rewardsDictionary[levelID].Add(diffLevel, new List<Soomla.VirtualItemReward>());
        }
        rewardsDictionary[levelID][diffLevel].Add(new Soomla.VirtualItemReward(levelID + diffLevel.ToString() + "Shield", "Shield", Soomla.Store.norlavia.StoreAssets.SHIELD_ID, amount));
    }

    /// <summary>
    /// Appends the coins column under COINS_ITEM_ID. ReviseRewardsForRepeat and AddRewardBonus both
    /// pick coins out by this item ID.
    /// </summary>
    private void AddRewardCoinsToLevel(string levelID, DifficultyLevel.name diffLevel, int amount)
    {
        if (!rewardsDictionary.ContainsKey(levelID))
        {
            rewardsDictionary.Add(levelID, new Dictionary<DifficultyLevel.name, List<Soomla.VirtualItemReward>>());
        }
        if (!rewardsDictionary[levelID].ContainsKey(diffLevel))
        {
            rewardsDictionary[levelID].Add(diffLevel, new List<Soomla.VirtualItemReward>());
        }
        // A table row with coins 100 stores an entry here with Amount 100.
        // GiveRewardsForCurrentLevel later passes that amount to StoreInventory.GiveItem.
        rewardsDictionary[levelID][diffLevel].Add(new Soomla.VirtualItemReward(levelID + diffLevel.ToString() + "Coins", "Coins", Soomla.Store.norlavia.StoreAssets.COINS_ITEM_ID, amount));
    }

    /// <summary>
    /// Appends the XP column under XP_ID, the other item ID that ReviseRewardsForRepeat treats
    /// specially.
    /// </summary>
    private void AddRewardXPToLevel(string levelID, DifficultyLevel.name diffLevel, int amount)
    {
        if (!rewardsDictionary.ContainsKey(levelID))
        {
            rewardsDictionary.Add(levelID, new Dictionary<DifficultyLevel.name, List<Soomla.VirtualItemReward>>());
        }
        if (!rewardsDictionary[levelID].ContainsKey(diffLevel))
        {
            rewardsDictionary[levelID].Add(diffLevel, new List<Soomla.VirtualItemReward>());
        }
        rewardsDictionary[levelID][diffLevel].Add(new Soomla.VirtualItemReward(levelID + diffLevel.ToString() + "XP", "XP", Soomla.Store.norlavia.StoreAssets.XP_ID, amount));
    }

    /// <summary>
    /// Appends the SS column under SCANNER_SMALL_ID. Unlike the DD, DR and coins entries, the
    /// display name is just the short code.
    /// </summary>
    private void AddRewardSSToLevel(string levelID, DifficultyLevel.name diffLevel, int amount)
    {
        if(!rewardsDictionary.ContainsKey(levelID))
        {
            rewardsDictionary.Add(levelID, new Dictionary<DifficultyLevel.name, List<Soomla.VirtualItemReward>>());
        }
        if(!rewardsDictionary[levelID].ContainsKey(diffLevel))
        {
            rewardsDictionary[levelID].Add(diffLevel, new List<Soomla.VirtualItemReward>());
        }
        rewardsDictionary[levelID][diffLevel].Add(new Soomla.VirtualItemReward(levelID + diffLevel.ToString() + "SS", "SS", Soomla.Store.norlavia.StoreAssets.SCANNER_SMALL_ID, amount));
    }

    /// <summary>
    /// Appends the SM column under SCANNER_MEDIUM_ID, with the same two-step container setup.
    /// </summary>
    private void AddRewardSMToLevel(string levelID, DifficultyLevel.name diffLevel, int amount)
    {
        if (!rewardsDictionary.ContainsKey(levelID))
        {
            rewardsDictionary.Add(levelID, new Dictionary<DifficultyLevel.name, List<Soomla.VirtualItemReward>>());
        }
        if (!rewardsDictionary[levelID].ContainsKey(diffLevel))
        {
            rewardsDictionary[levelID].Add(diffLevel, new List<Soomla.VirtualItemReward>());
        }
        rewardsDictionary[levelID][diffLevel].Add(new Soomla.VirtualItemReward(levelID + diffLevel.ToString() + "SM", "SM", Soomla.Store.norlavia.StoreAssets.SCANNER_MEDIUM_ID, amount));
    }

    /// <summary>
    /// Appends the SL column under SCANNER_LARGE_ID.
    /// </summary>
    private void AddRewardSLToLevel(string levelID, DifficultyLevel.name diffLevel, int amount)
    {
        if (!rewardsDictionary.ContainsKey(levelID))
        {
            rewardsDictionary.Add(levelID, new Dictionary<DifficultyLevel.name, List<Soomla.VirtualItemReward>>());
        }
        if (!rewardsDictionary[levelID].ContainsKey(diffLevel))
        {
            rewardsDictionary[levelID].Add(diffLevel, new List<Soomla.VirtualItemReward>());
        }
        rewardsDictionary[levelID][diffLevel].Add(new Soomla.VirtualItemReward(levelID + diffLevel.ToString() + "SL", "SL", Soomla.Store.norlavia.StoreAssets.SCANNER_LARGE_ID, amount));
    }

    /// <summary>
    /// Appends the MS column under METEOR_STRIKE_ID. It is the last helper AddVirtualItemRewards
    /// calls, so its entry ends each stage/difficulty list.
    /// </summary>
    private void AddRewardMSToLevel(string levelID, DifficultyLevel.name diffLevel, int amount)
    {
        if (!rewardsDictionary.ContainsKey(levelID))
        {
            rewardsDictionary.Add(levelID, new Dictionary<DifficultyLevel.name, List<Soomla.VirtualItemReward>>());
        }
        if (!rewardsDictionary[levelID].ContainsKey(diffLevel))
        {
            rewardsDictionary[levelID].Add(diffLevel, new List<Soomla.VirtualItemReward>());
        }
        rewardsDictionary[levelID][diffLevel].Add(new Soomla.VirtualItemReward(levelID + diffLevel.ToString() + "MS", "MS", Soomla.Store.norlavia.StoreAssets.METEOR_STRIKE_ID, amount));
    }

    /// <summary>
    /// Returns null when the stage ID was never registered. Only the stage key is checked, so the
    /// difficulty must have been registered for that stage, or the inner indexer throws
    /// KeyNotFoundException.
    /// </summary>
    public List<Soomla.VirtualItemReward> GetRewardsForLevel(string levelID, DifficultyLevel.name diffLevel)
    {
        // An unknown stage reaches the null return. A known stage with an unregistered difficulty,
        // for example "tut101" with Hard, does not reach it and throws instead.
        if (rewardsDictionary.ContainsKey(levelID))
        {
            List<Soomla.VirtualItemReward> retList = CloneList(rewardsDictionary[levelID][diffLevel]);     //retList should be a COPY of the original list, changes to this should not effect the original
            return retList;
        }
        return null;
    }

    /// <summary>
    /// Builds the list for the stage and difficulty held in CurrentGame. A null from
    /// GetRewardsForLevel passes straight through, and in that case no bonuses are recorded.
    /// </summary>
    public List<Soomla.VirtualItemReward> GetRewardsForCurrentLevel()
    {
        // Starts from a clone, so the repeat reduction below can overwrite amounts without
        // changing rewardsDictionary. ReviseRewardsForRepeat depends on the table still holding
        // the full values.
        List<Soomla.VirtualItemReward> retList = GetRewardsForLevel(CurrentGame.currentStage.ID, CurrentGame.currentDifficultyChosen);

        if (retList != null)
        {
            //Revise rewards for repeat play
            if (Singleton<GameDataManager>.Instance.GetStageCompletionStatus(CurrentGame.currentStage.ID, CurrentGame.currentDifficultyChosen))
            {
                // Runs only when GameDataManager reports this stage and difficulty already
                // completed. On a first clear the cloned amounts are returned as stored.
                retList = ReviseRewardsForRepeat(retList);
            }

            //Add reward bonuses
            if (Soomla.Store.StoreInventory.GetItemBalance(Soomla.Store.norlavia.StoreAssets.DOUBLE_COINS_ID) > 0)
            {
                // Only records a 100 percent bonus in rewardBonusDict. The amounts in retList are
                // not changed, and GiveRewardsForCurrentLevel gives the unchanged amounts.
                // AddRewardBonus ignores the same "DoubleCoins" ID on repeat calls within a scene.
                AddRewardBonus("DoubleCoins", Soomla.Store.norlavia.StoreAssets.COINS_ITEM_ID, "Double Coins", 100);
            }
            if (Soomla.Store.StoreInventory.GetItemBalance(Soomla.Store.norlavia.StoreAssets.DOUBLE_XP_ID) > 0)
            {
                // Same as the coins bonus but keyed under XP_ID. It is checked on its own, so both
                // bonuses can be recorded in one call.
                AddRewardBonus("DoubleXP", Soomla.Store.norlavia.StoreAssets.XP_ID, "Double XP", 100);
            }
        }

        return retList;
    }


    /// <summary>
    /// Reads the master table, not a clone, so it returns the amount as registered even after a
    /// cloned list has been revised.
    /// </summary>
    public int GetAmountForRewardOfLevel(string levelID, DifficultyLevel.name diffLevel, string virtualItemID)
    {
        if (rewardsDictionary.ContainsKey(levelID))
        {
            // Find returns the first entry whose AssociatedItemId matches. Each pair filled by
            // AddVirtualItemRewards has exactly one entry for each of its nine item IDs, as long
            // as the pair was registered only once. The returned value is used without a check, so
            // the item ID must be one of those nine.
            Soomla.VirtualItemReward result = rewardsDictionary[levelID][diffLevel].Find(vr => vr.AssociatedItemId == virtualItemID);
            return result.Amount;
        }

        return 0;
    }

    /// <summary>
    /// Uses CurrentGame's stage and difficulty. An unknown stage gives 0, while an unregistered
    /// difficulty for a known stage still throws inside GetAmountForRewardOfLevel.
    /// </summary>
    public int GetCurrentSelectedLevelRewardAmount(string virtualItemID)
    {
        if (rewardsDictionary.ContainsKey(CurrentGame.currentStage.ID))
        {
            return GetAmountForRewardOfLevel(CurrentGame.currentStage.ID, CurrentGame.currentDifficultyChosen, virtualItemID);
        }

        return 0;
    }

    /// <summary>
    /// Hands each entry to the store inventory, zero amounts included. It goes through
    /// GetRewardsForCurrentLevel, so the repeat reduction applies and bonuses get recorded as a
    /// side effect. The current stage must be registered, because a null list would make the Count
    /// access throw.
    /// </summary>
    public void GiveRewardsForCurrentLevel()
    {
        List<Soomla.VirtualItemReward> beatenRewards = GetRewardsForCurrentLevel();
        for (int i = 0; i < beatenRewards.Count; i++)
        {
            // Uses each entry's AssociatedItemId, such as COINS_ITEM_ID, not its per-level ID.
            // Amounts from the same store item therefore add to the same balance.
            Soomla.Store.StoreInventory.GiveItem(beatenRewards[i].AssociatedItemId, beatenRewards[i].Amount);
        }
    }

    /// <summary>
    /// Sends whatever bonuses have been recorded since the last scene load. If called before
    /// GetRewardsForCurrentLevel in a scene, handlers get an empty dictionary.
    /// </summary>
    public void RetrieveRewardBonuses()
    {
        if (rewardBonusEvent != null)
        {
            rewardBonusEvent(rewardBonusDict);
        }
    }

    /// <summary>
    /// Revises the amounts of certain rewards according to logic below
    /// </summary>
    /// <param name="virtualRewards"></param>
    /// <returns></returns>
    private List<Soomla.VirtualItemReward> ReviseRewardsForRepeat(List<Soomla.VirtualItemReward> virtualRewards)
    {
        // Changes the passed list in place and returns the same instance. This is only safe
        // because callers pass a clone. The reduced amounts come from the master table through
        // GetCurrentSelectedLevelRewardAmount, so CurrentGame must still point at the stage and
        // difficulty this list was built for.
        for (int i = 0; i < virtualRewards.Count; i++)
        {
            // Gives 1/10 the amount of XP for each currently selected level
            if (virtualRewards[i].AssociatedItemId == Soomla.Store.norlavia.StoreAssets.XP_ID)
            {
                // Integer division truncates. HestiaS1 Hard has XP 30, which gives 3. EudoraS1
                // Normal has 75, which gives 7, not 7.5.
                virtualRewards[i].Amount = GetCurrentSelectedLevelRewardAmount(virtualRewards[i].AssociatedItemId) / 10;
            }
            // Gives 1/2 the amount of Coins for each currently selected level
            else if (virtualRewards[i].AssociatedItemId == Soomla.Store.norlavia.StoreAssets.COINS_ITEM_ID)
            {
                // HestiaS1 Hard has 100 coins, which gives 50 on a repeat. An odd amount such as
                // 75 gives 37.
                virtualRewards[i].Amount = GetCurrentSelectedLevelRewardAmount(virtualRewards[i].AssociatedItemId) / 2;
            }
            // Other rewards are not given on repeated play
            else
            {
                // DD, DR, Shield, the three scanners and MS all drop to 0. The entries stay in the
                // list, so GiveRewardsForCurrentLevel still passes them to GiveItem with amount 0.
                virtualRewards[i].Amount = 0;
            }
        }

        return virtualRewards;
    }

    /// <summary>
    /// Each copy is built from ID, Name, AssociatedItemId and Amount, so setting Amount on a copy
    /// does not touch the table entry it came from.
    /// </summary>
    private List<Soomla.VirtualItemReward> CloneList(List<Soomla.VirtualItemReward> rewards)
    {
        return rewards.ConvertAll(r => new Soomla.VirtualItemReward(r.ID, r.Name, r.AssociatedItemId, r.Amount));
    }

    /// <summary>
    /// Keeps at most one bonus per rewardid under each item ID. "DoubleCoins" added twice under
    /// COINS_ITEM_ID leaves a single entry. The same rewardid under a different item ID is still
    /// added.
    /// </summary>
    public void AddRewardBonus(string rewardid, string assItemId, string bonusMsg, int bonusPercentage)
    {
        // On the first bonus for an item the list is created and the duplicate check is skipped,
        // since an empty list cannot hold a match.
        if (!rewardBonusDict.ContainsKey(assItemId))
        {
            rewardBonusDict.Add(assItemId, new List<RewardBonusContent>());
        }
        else if (rewardBonusDict[assItemId].FirstOrDefault(rb => rb.rewardID.Equals(rewardid)) != null)
        {
            //Reward is already included in bonuses
            return;
        }

        RewardBonusContent content = new RewardBonusContent(rewardid, assItemId, bonusMsg, bonusPercentage);

        // Reached either right after creating the list or after the duplicate search found
        // nothing. The entry stays until OnLevelWasLoaded clears the dictionary.
        rewardBonusDict[assItemId].Add(content);
    }
}
