/*
 * Computes session difficulty, enemy counts, enemy levels and spawn wait times from trigonometric
 * and logarithmic curves, clamping most results to fixed ranges. Init unregisters the object from
 * SplashScreen before calling back. The last enemy level assigned is kept, exposed read-only, and
 * reset to zero when a level loads.
 */
using UnityEngine;
using System;

public class GameDifficultyManager : Singleton<GameDifficultyManager>, IInitCallBack
{
    private int sm_last_assigned_level;

    #region

    public void Init(Action callBack)
    {
        // Unregistration happens before callBack, so the caller resumes only after it.
        InitComplete();

        callBack();
    }

    private void InitComplete()
    {
        SplashScreen.UnRegisterSingleton(this.gameObject);
    }
    #endregion
    #region Events

    void OnLevelWasLoaded()
    {
        sm_last_assigned_level = 0;
    }
    #endregion

    public static int currentDifficultyParam = 1;

    public int SM_lastassigned_level
    {
        get
        {
            return sm_last_assigned_level;
        }
    }

    public int GetSessionDifficulty(int xAxisParam, float a, float b)
    {
        if (xAxisParam == 0)
        {
            xAxisParam = 1;
        }
        // Abs then the checks below keep the result within 1 to 5.
        currentDifficultyParam = Mathf.Abs(Mathf.CeilToInt(1.2f * Mathf.Pow(Mathf.Sin(xAxisParam / 2f + 20), 3) * a * xAxisParam / (xAxisParam + b)));

        if (currentDifficultyParam > 5)
        {
            currentDifficultyParam = 5;
        }
        else if (currentDifficultyParam == 0)
            currentDifficultyParam = 1;

        return currentDifficultyParam;
    }

    public int GetEnemyCountForSpawnCycle(int spawnCycle, float a, float b)
    {

        int cycle = spawnCycle;
        if(spawnCycle == 0)
        {
            cycle = 1;
        }

        if (a == 0)
            a = 1;

        // Log10(1) is zero, so for cycle 1 only the last two terms count.
        float res = a * Mathf.Log10(cycle) * 3 * cycle / (cycle + 12) * Mathf.Pow(Mathf.Cos(1.84f * cycle), 2f) - 1.4f * Mathf.Pow(Mathf.Cos(1.5f * cycle), 3f) + cycle / b;

		int rounded = Mathf.CeilToInt(res);

		rounded = Mathf.Clamp(rounded, 1, 15);

        return rounded;
    }

    public int GetTotalEnemyCountForSpawnCycle(int spawnCycle, float a, float b)
    {
        int totalEnemyCount = 0;

        // A spawnCycle of zero or less skips the loop and returns 0.
        for (int i = 1; i <= spawnCycle; i++)
        {
            totalEnemyCount += GetEnemyCountForSpawnCycle(i, a, b);
        }

        return totalEnemyCount;
    }

    public float GetSpawnWaitTime(int enemyCount)
    {
        // enemyCount / 3 is integer division, so the wait changes every three enemies and stays
        // within 4 to 12; enemyCount 5 gives 8 + 4·cos(1) ≈ 10.16.
        float waitTime = 8f + 4 * Mathf.Cos(enemyCount / 3);

        return waitTime;
    }

    public int SM_GetEnemyLevelForEnemyCount(int ec, float a)
    {
        if (ec == 0)
            ec = 1;

        int e = ec;
 
        // Clamped to 1 to 39 and saved as the last assigned level.
        int res = Mathf.CeilToInt((3f * e / (e + 5) * 1.5f * Mathf.Pow(Mathf.Sin(e), 3f)) + (e / a));
        int res_c = Mathf.Clamp(res, 1, 39);
        sm_last_assigned_level = res_c;
        return res_c;
    }

    public int SM_GetEnemyCountForSpawnedEnemyCount(int ec, float b)
    {
        if (ec == 0)
            ec = 1;
         
        int e = ec;

        // Same curve as GetEnemyCountForSpawnCycle with a fixed at 1.2, but the result takes its
        // absolute value and is not clamped.
        float res = 1.2f * Mathf.Log10(e) * 3 * e / (e + 12) * Mathf.Pow(Mathf.Cos(1.84f * e), 2f) - 1.4f * Mathf.Pow(Mathf.Cos(1.5f * e), 3f) + e / b;
        int rounded = Mathf.CeilToInt(Mathf.Abs(res));

        return rounded;
    }

}
