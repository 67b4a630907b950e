/*
 * Runs the enemy waves of a level. When the start event fires, a cycle coroutine waits for the
 * shared alive list to shrink, asks a difficulty manager how many enemies to assign, and hands
 * each one to the spawner with the lowest accumulated enemy value. Spawners report each spawn back
 * through an event, which adds the enemy to the alive list, and death events remove it. In normal
 * games the cycles stop at a stage limit, and then the code waits for the spawners to empty, the
 * field to clear and an optional mothership before it checks objectives and raises the win event.
 * In survival games the cycles never stop, and a mothership interlude pauses them at intervals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnManager : MonoBehaviour {
    public List<GameObject> Spawners;
    /// <summary>
    /// Together with WaveMinEnemies this forms a hysteresis band: once the alive count reaches the
    /// max, no new cycle starts until the count falls below the min.
    /// </summary>
    public static int WaveMaxEnemies;
    public static int WaveMinEnemies;

    public delegate void LevelWon();

    public static event LevelWon levelWon;
    public static event System.Action checkObjectivesStatus;
    public static event System.Action allEnemiesHaveBeenSpawned;
    public static event System.Action playDefaultMainLevelAudio;

    /// <summary>
    /// Static, so it outlives a scene change and is emptied in OnLevelWasLoaded; the spawn and
    /// death handlers keep it current.
    /// </summary>
    public static List<GameObject> CurrentAliveEnemies = new List<GameObject>();

    List<EnemySpawner> SpawnerScripts;
    /// <summary>
    /// Holds the running total of enemy values assigned to each spawner, used to balance the load;
    /// Start fills it with one key per spawner.
    /// </summary>
    private Dictionary<EnemySpawner, int> spawnerEnemyValues = new Dictionary<EnemySpawner, int>();
    /// <summary>
    /// A scratch list reused on every pick so that no new list is allocated per enemy.
    /// </summary>
    private List<EnemySpawner> tempSpawnerList = new List<EnemySpawner>();

    int currentEnemies;
    int totalEnemiesSpawned;
    int maxEnemies;
    int maxEnemiesForThisCycle;

    int numberOfSpawnCyclesDone;
    int spawnCycleCount;
    int timeSinceSpawnCycleStart;
    int maxSpawnCycles;

    float avgWaveTime = 20f;
    float waveTime;
    int totalSpawnedEnemyValue;
    int totalEnemiesAssigned;

    bool canSpawn = true;

    float ENEMY_COUNT_PARAM_A;
    float ENEMY_COUNT_PARAM_B;
    int nm_minWaveMaxEnemies = 12;
    int nm_minWaveMinEnemies = 6;

    float SM_ENEMY_COUNT_FACTOR;
    int sm_minWaveMaxEnemies = 10;
    int sm_minWaveMinEnemies = 5;
    int sm_maxWaveMaxEnemies = 40;
    int sm_maxWaveMinEnemies = 15;

    /// <summary>
    /// A mothership triggers after this many spawns since the last one; the level counter chooses
    /// which mothership appears and is clamped to 1..8.
    /// </summary>
    int sm_mothership_enemy_req_count = 35;
    bool sm_mothership_in_progress = false;
    int sm_total_enemy_after_ms = 0;
    int sm_total_enemy_after_adjust = 0;
    int sm_mothership_level = 1;

    /// <summary>
    /// Each subscription is paired with an unsubscribe in OnDisable, so a disabled manager stops
    /// reacting to these events.
    /// </summary>
    void OnEnable() {
        GameManager.startSpawningEnemies += HandlestartSpawningEnemies;
        GameManager.loadStageParameters += HandleloadStageParameters;
        Enemy.enemyDeath += HandleenemyDeath;
        EnemySpawner.enemySpawned += HandleenemySpawned;
        GameManager.loadSurvivalModeParams += GameManager_loadSurvivalModeParams;
    }

    void OnDisable() {
        GameManager.startSpawningEnemies -= HandlestartSpawningEnemies;
        GameManager.loadStageParameters -= HandleloadStageParameters;
        Enemy.enemyDeath -= HandleenemyDeath;
        EnemySpawner.enemySpawned -= HandleenemySpawned;
        GameManager.loadSurvivalModeParams -= GameManager_loadSurvivalModeParams;
    }

    void GameManager_loadSurvivalModeParams() {
        SurvivalModeParams gameParams = Singleton<SurvivalModeManager>.Instance.GetParamsForDifficulty(CurrentGame.currentDifficultyChosen);
        SM_ENEMY_COUNT_FACTOR = gameParams.countFactor;

        // Survival starts at 10/5, and SM_AdjustMaxEnemies later raises the band up to 40/15.
        WaveMaxEnemies = sm_minWaveMaxEnemies;
        WaveMinEnemies = sm_minWaveMinEnemies;

        // The survival branch of SpawnCycles never checks this limit, so it serves only as a large
        // bound.
        maxSpawnCycles = 9999;
    }

    /// <summary>
    /// Each spawn bumps three counters: the total feeds the difficulty curves, after_ms counts
    /// toward a mothership, and after_adjust counts toward growth of the wave band.
    /// </summary>
    void HandleenemySpawned(GameObject enemyInstance, EnemySpawner es) {
        totalEnemiesSpawned++;
        sm_total_enemy_after_ms++;
        sm_total_enemy_after_adjust++;
        RegisterEnemy(enemyInstance, es);
    }

    void HandleenemyDeath(int enemyHashCode, GameObject enemy, GameObject currentLane) {
        // Deaths of objects that were never registered are ignored.
        if (CurrentAliveEnemies.Contains(enemy)) {
            CurrentAliveEnemies.Remove(enemy);
        }
    }

    void HandlestartSpawningEnemies() {
        // Both coroutines share canSpawn, so the timer ends when the cycles end.
        StartCoroutine(SpawnCycles());
        StartCoroutine(SpawnCycleTimer());
    }

    void HandleloadStageParameters(NORLAVIA_PlanetStageProperties stageProps) {
        ENEMY_COUNT_PARAM_A = stageProps.EnemyCountFactorA;
        ENEMY_COUNT_PARAM_B = stageProps.EnemyCountFactorB;

        // Normal mode uses a fixed band of 12/6 that never grows.
        WaveMaxEnemies = nm_minWaveMaxEnemies;
        WaveMinEnemies = nm_minWaveMinEnemies;

        maxSpawnCycles = stageProps.MaxSpawnCycles;
    }
    void OnLevelWasLoaded() {
        CurrentAliveEnemies.Clear();
        spawnerEnemyValues.Clear();
        totalSpawnedEnemyValue = 0;
    }
    void Awake() {
        // Every object in Spawners must carry an EnemySpawner. Awake runs before Start, so the
        // dictionary setup in Start sees the full list.
        SpawnerScripts = new List<EnemySpawner>();
        for(int i = 0; i < Spawners.Count; i++) {
            SpawnerScripts.Add(Spawners[i].GetComponent<EnemySpawner>());
        }
    }
	// Use this for initialization
	void Start () {
        numberOfSpawnCyclesDone = 0;
        InitSpawnerEnemyCountDict();
    }

    private void InitSpawnerEnemyCountDict() {
        for(int i = 0; i < SpawnerScripts.Count; i++) {
            // Dictionary.Add throws if the same spawner appears twice in Spawners.
            spawnerEnemyValues.Add(SpawnerScripts[i], 0);
        }
    }
	
    IEnumerator SpawnCycles() {

        if (CurrentGame.currentGameType == GameManager.GameType.Normal) {
            yield return new WaitForSeconds(CurrentGame.currentStageProps.initialWaitTime);
        }
        else {
            yield return new WaitForSeconds(10f);
        }

        while (canSpawn) {
            // With 12/6, nothing is held back below 12 alive; at 12 or more, the next cycle waits
            // until fewer than 6 remain.
            if (CurrentAliveEnemies.Count >= WaveMaxEnemies) {
                while (CurrentAliveEnemies.Count >= WaveMinEnemies) {
                        yield return null;
                }
            }
            ReadyThemSpawners();

            if (CurrentGame.currentGameType == GameManager.GameType.Normal) {
                // The check runs after ReadyThemSpawners. With a limit of 5, the counter reaches 5
                // on the fifth cycle, so exactly five cycles run, and the loop still waits one
                // waveTime before it exits.
                if (numberOfSpawnCyclesDone >= maxSpawnCycles) {
                    canSpawn = false;
                    numberOfSpawnCyclesDone = maxSpawnCycles;
                }
            }
            else if (CurrentGame.currentGameType == GameManager.GameType.Survival) {
                // After 35 spawns the loop polls every 2 s until the mothership coroutine clears
                // the flag, and then it resets the count.
                if (sm_total_enemy_after_ms >= sm_mothership_enemy_req_count) {
                    sm_mothership_in_progress = true;
                    StartCoroutine(SM_WaitForLastCycleEnemySpawn());
                    while (sm_mothership_in_progress) {
                        yield return new WaitForSeconds(2f);
                    }
                    sm_total_enemy_after_ms = 0;
                }
            }
            // The pause between cycles depends on the total spawned, so the halving after a
            // survival mothership also changes it.
            waveTime = Singleton<GameDifficultyManager>.Instance.GetSpawnWaitTime(totalEnemiesSpawned);
            yield return new WaitForSeconds(waveTime);
        }
        StartCoroutine(WaitForLastEnemySpawn());
    }
    

    IEnumerator SpawnCycleTimer() {
        while (canSpawn) {
            yield return new WaitForSeconds(1);
            // Counts whole seconds while spawning is active and is reset to 0 afterwards.
            timeSinceSpawnCycleStart ++;    
        }
        timeSinceSpawnCycleStart = 0;
    }

    float GetWaveTime() {
        // The integer division makes the sine argument step once every 5 s. For example, t=12
        // gives sin(2)≈0.909, so 20+1.36≈21.36; the result stays between 18.5 and 21.5.
        return avgWaveTime + 1.5f * Mathf.Sin(timeSinceSpawnCycleStart / 5);
    }

    void ReadyThemSpawners() {
        if (CurrentGame.currentGameType == GameManager.GameType.Normal) {
            // Once the accumulated spawned value passes 1400, the cycle index that feeds the count
            // curve is halved (9 becomes 4, so the next cycle is evaluated as 5), and the value
            // restarts from 0.
            if (totalSpawnedEnemyValue > 1400) {
                Debug.Log("Total enemy value > 1400 reducing spawncycle count by half");
                spawnCycleCount = spawnCycleCount / 2;
                if (spawnCycleCount < 0) {
                    spawnCycleCount = 0;
                }
                totalSpawnedEnemyValue = 0;
            }
            if (CurrentGame.currentStageProps.isFixedEnemyCount) {
                maxEnemiesForThisCycle = CurrentGame.currentStageProps.fixedEC;
            }
            else {
                // The +1 makes the curve start at 1 on the first cycle.
                maxEnemiesForThisCycle = Singleton<GameDifficultyManager>.Instance.GetEnemyCountForSpawnCycle(spawnCycleCount + 1, ENEMY_COUNT_PARAM_A, ENEMY_COUNT_PARAM_B);
            }
        }
        else if (CurrentGame.currentGameType == GameManager.GameType.Survival) {
            SM_AdjustMaxEnemies();
            maxEnemiesForThisCycle = Singleton<GameDifficultyManager>.Instance.SM_GetEnemyCountForSpawnedEnemyCount(totalEnemiesSpawned, SM_ENEMY_COUNT_FACTOR);
        }
        // Each pass assigns one enemy to the least-loaded spawner and adds the value it returns,
        // so later picks lean toward the other spawners. A count of 0 or less assigns nothing.
        while (maxEnemiesForThisCycle > 0) {
            int enemyValue;
            EnemySpawner spawner = GetNextHighestPrioritySpawner();
            enemyValue = spawner.RegisterEnemyAndGetItsValue(totalEnemiesAssigned);
            AddSpawnValueFor(spawner, enemyValue);
            totalEnemiesAssigned ++;
            maxEnemiesForThisCycle--;
            if (maxEnemiesForThisCycle == 0) {
                break;
            }
        }
        // Both counters advance even on an empty cycle: the first gates the stage limit, and the
        // second drives the curve and can be halved.
        numberOfSpawnCyclesDone ++;
        spawnCycleCount++;
    }

    /// <summary>
    /// Finds the lowest accumulated value and picks at random among the ties; with values A:30,
    /// B:10, C:10, it returns B or C with equal odds. An empty spawner list makes the final index
    /// throw.
    /// </summary>
    EnemySpawner GetNextHighestPrioritySpawner() {
        tempSpawnerList.Clear();
        int smallestValueIndex = 0;
        for(int i = 0; i < SpawnerScripts.Count; i++) {
            if(spawnerEnemyValues[SpawnerScripts[i]] < spawnerEnemyValues[SpawnerScripts[smallestValueIndex]]) {
                smallestValueIndex = i;
            }
        }
        for(int j = 0; j < SpawnerScripts.Count; j++) {
            if(spawnerEnemyValues[SpawnerScripts[j]] == spawnerEnemyValues[SpawnerScripts[smallestValueIndex]]) {
                tempSpawnerList.Add(SpawnerScripts[j]);
            }
        }
        return tempSpawnerList[UnityEngine.Random.Range(0, tempSpawnerList.Count)];
    }
    void AddSpawnValueFor(EnemySpawner spawnerscript, int value) {
        // Spawners missing from the dictionary are skipped silently.
        if (spawnerEnemyValues.ContainsKey(spawnerscript)) {
            spawnerEnemyValues[spawnerscript] += value;
        }
    }
    IEnumerator CheckObjectivesAndDecide() {
        // The one-second wait gives listeners time to update before the status is read, and
        // levelWon is raised only if the status reports success.
        checkObjectivesStatus();
        yield return new WaitForSeconds(1f);
        if (Singleton<VELTEREL_ObjectivesManager>.Instance.GetObjectivesStatus) {
            levelWon();
        }
    }
    /// <summary>
    /// Polls every 4 s until no spawner has enemies queued, then announces that all have spawned
    /// and moves on to the end-of-level wait.
    /// </summary>
    IEnumerator WaitForLastEnemySpawn() {
        bool waiting = true;
        while (waiting) {
            bool allSpawned = true;
            for (int i = 0; i < SpawnerScripts.Count; i++) {
                if (SpawnerScripts[i].EnemiesAvailableToSpawn > 0) {
                    allSpawned = false;
                    break;
                }
            }
            if (allSpawned)
                waiting = false;
            else
                yield return new WaitForSeconds(4f);
        }
        if (allEnemiesHaveBeenSpawned != null)
            allEnemiesHaveBeenSpawned();
        StartCoroutine(WaitForLevelEnd());
    }

    IEnumerator WaitForLevelEnd() {
        while (CurrentAliveEnemies.Count > 0) {
                yield return new WaitForSeconds(2f);
        }
        // If the stage names a mothership, the spawner whose Lane is "Lane3" receives it. The code
        // first waits until something is alive, so the clear check cannot pass before the
        // mothership appears, and then waits until the field is empty again.
        if (CurrentGame.currentStageProps.motherShipID != null) {
            EnemySpawner middleLaneSpawner = SpawnerScripts.Find((EnemySpawner es) => { return es.Lane.Equals("Lane3"); });
            middleLaneSpawner.RegisterMothership(CurrentGame.currentStageProps.motherShipID);
            while (CurrentAliveEnemies.Count == 0) {
                yield return null;
            }
            while (CurrentAliveEnemies.Count > 0) {
                yield return new WaitForSeconds(2);
            }
            StartCoroutine(CheckObjectivesAndDecide());
        }
        else {
            StartCoroutine(CheckObjectivesAndDecide());
        }
    }

    /// <summary>
    /// Works like WaitForLastEnemySpawn but polls every 3 s, raises no event and leads into the
    /// survival mothership sequence.
    /// </summary>
    IEnumerator SM_WaitForLastCycleEnemySpawn() {
        bool waiting = true;
        while (waiting) {
            bool allSpawned = true;
            for (int i = 0; i < SpawnerScripts.Count; i++) {
                if (SpawnerScripts[i].EnemiesAvailableToSpawn > 0) {
                    allSpawned = false;
                    break;
                }
            }
            if (allSpawned)
                waiting = false;
            else
                yield return new WaitForSeconds(3f);
        }
        StartCoroutine(SM_WaitForLastEnemyKillAndSpawnMothership());
    }
    IEnumerator SM_WaitForLastEnemyKillAndSpawnMothership() {
        while (CurrentAliveEnemies.Count > 0) {
            yield return new WaitForSeconds(2);
        }
        EnemySpawner middleLaneSpawner = SpawnerScripts.Find((EnemySpawner es) => { return es.Lane.Equals("Lane3"); });
        middleLaneSpawner.RegisterMothership(SM_GetMotherShipID());
        // The level advances after registering, so the first mothership uses level 1.
        sm_mothership_level++;
        while (CurrentAliveEnemies.Count == 0) {
            yield return null;
        }
        while (CurrentAliveEnemies.Count > 0) {
             yield return new WaitForSeconds(2);
        }
        // Halving the totals pulls the difficulty curves back, and clearing the flag releases
        // SpawnCycles.
        totalEnemiesSpawned = totalEnemiesSpawned / 2;
        totalEnemiesAssigned = totalEnemiesAssigned / 2;
        sm_mothership_in_progress = false;
        if (playDefaultMainLevelAudio != null)
            playDefaultMainLevelAudio();
    }
    string SM_GetMotherShipID() {
        // After the eighth mothership, the level-8 ID repeats.
        sm_mothership_level = Mathf.Clamp(sm_mothership_level, 1, 8);
        return Singleton<EnemyDetails>.Instance.SM_GetMotherShipIDForCurrentLevel(sm_mothership_level);
    }

    void RegisterEnemy(GameObject enemy, EnemySpawner spawnerScript) {
        CurrentAliveEnemies.Add(enemy);
        // The value is looked up by the spawned object's name and feeds the 1400 threshold in
        // ReadyThemSpawners.
        totalSpawnedEnemyValue += Singleton<EnemyDetails>.Instance.GetValueOfEnemy(enemy.name);
    }

    public static List<GameObject> GetAllAliveEnemies() {
        // Returns the live list itself, so any change a caller makes affects tracking.
        return CurrentAliveEnemies;
    }

    void SM_AdjustMaxEnemies() {
        // Every 25 spawns widens the band by one step, keeping the remainder. For example, 27
        // becomes 2 while max goes 10→11 and min 5→6. Only one step is taken per call, even at 50
        // or more.
        if (sm_total_enemy_after_adjust >= 25) {
            sm_total_enemy_after_adjust = sm_total_enemy_after_adjust - 25;
            if (WaveMaxEnemies < sm_maxWaveMaxEnemies) {
                WaveMaxEnemies++;
            }
            if (WaveMinEnemies < sm_maxWaveMinEnemies) {
                WaveMinEnemies++;
            }
        }
    }
}
