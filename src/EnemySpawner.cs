using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemySpawner : MonoBehaviour {

	public int EnemiesAvailableToSpawn;
	public bool canSpawn = false;
	private int currEnemyValue;

    public GameObject warpJumpTunnel;
	private int maxLaneCapacity;
	
	
	#if UNITY_EDITOR
	public bool ShowSpawnCondition = false;
	#endif
	
	private int minWaitSpawn = 4;
		
	private int maxWaitTimeAtSpawnCycleStart = 8;
	
	private string laneName;

    private string currEnemyName;

	private GameObject enemyInstance;
	private int tempWait;
	private WarpJump warpJumpScript;
    private bool isMotherShip = false;

    private string mothership_ID;
	
	private string[] nameSeparator = {"Spawner"};	 		

    public static event Action<GameObject, EnemySpawner> enemySpawned;
    public static event Action<GameObject, EnemySpawner> motherShipSpawned;

    private int currEnemyLevel = 1;

    Queue<int> enemyLevelsQueue = new Queue<int>();

    #region SM Mode
    private float ENEMY_LEVEL_PARAM_A;
    private float ENEMY_LEVEL_PARAM_B;
    private float SM_ENEMY_LEVEL_FACTOR;
    #endregion

	public string Lane
	{
		get
	    { 
	    		return laneName;
                
	    }
	}

	void Awake()
	{
        if (warpJumpTunnel != null)
        {
            warpJumpScript = warpJumpTunnel.GetComponent<WarpJump>();
        }
		
	}   
	 
	void OnEnable ()
	{
		GameManager.startSpawningEnemies += HandlestartsSpawningEnemies;
		GameManager.loadStageParameters += HandleloadStageParameters;

        GameManager.loadSurvivalModeParams += GameManager_loadSurvivalModeParams; 
	}



	void OnDisable()
	{
        GameManager.startSpawningEnemies -= HandlestartsSpawningEnemies;
		GameManager.loadStageParameters -= HandleloadStageParameters;

        GameManager.loadSurvivalModeParams -= GameManager_loadSurvivalModeParams;
	}

    void GameManager_loadSurvivalModeParams()
    {
        SurvivalModeParams p = Singleton<SurvivalModeManager>.Instance.GetParamsForDifficulty(CurrentGame.currentDifficultyChosen);
        SM_ENEMY_LEVEL_FACTOR = p.levelFactor;
    }

	void HandleloadStageParameters (NORLAVIA_PlanetStageProperties stageProps)
	{

        ENEMY_LEVEL_PARAM_A = stageProps.EnemyLevelFactorA;
        ENEMY_LEVEL_PARAM_B = stageProps.EnemyLevelFactorB;
	}

    void HandlestartsSpawningEnemies()
	{
		StartCoroutine(SpawnerLooper());
	}
	
	
	void Start () {	
		GetLaneName();
	}
	
	private void GetLaneName()
	{
		string[] arrayOfWords = gameObject.name.Split(nameSeparator, StringSplitOptions.None);
		
		laneName = arrayOfWords[0];
	}
	
	
    /* Steps of Object Pooling
	 * 	1) Get the enemy instance
      * 
     * 2) Pass the names of the lane to the enemy instance, so that it can work without knowing from where it was spawned.
	 * 
	 * 3) Activate it
	 */
	
	//this function simply spawns the enemy and initializes it.
	
	IEnumerator SpawnerLooper()
	{	
		while (true)
		{
			while (canSpawn)
			{

				System.Random rnd = new System.Random(UnityEngine.Random.Range(100, 1000));
				tempWait = rnd.Next(minWaitSpawn, maxWaitTimeAtSpawnCycleStart);							
				
				#if UNITY_EDITOR	
				if(ShowSpawnCondition)
				{
					Debug.Log(laneName + " waiting for "+ tempWait + " seconds before the next spawn");
				}
				#endif
				
				yield return new WaitForSeconds(tempWait);
				
                if (SpawnManager.CurrentAliveEnemies.Count >= SpawnManager.WaveMaxEnemies)
				{
                    while (SpawnManager.CurrentAliveEnemies.Count >= SpawnManager.WaveMinEnemies)
					{
						yield return null;
					}
				}

			
				if(!Singleton<GameManager>.Instance.isLevelEnded)
				{
						
                    if(enemyLevelsQueue.Count > 0)
                    {
                        currEnemyLevel = enemyLevelsQueue.Dequeue();
                    }

                        if(isMotherShip)
                        {
                            currEnemyName = mothership_ID;

                        }
                        else
                        {
                            if(CurrentGame.currentGameType == GameManager.GameType.Normal)
                            {
                                currEnemyName = Singleton<EnemyDetails>.Instance.GetRandomEnemyForLevelOfCurrentBatch(currEnemyLevel);

                            }
                            else if(CurrentGame.currentGameType == GameManager.GameType.Survival)
                            {
                                currEnemyName = Singleton<EnemyDetails>.Instance.SM_GetEnemyForLevel(currEnemyLevel);
                            }
						
                        }
					        
						enemyInstance = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.Enemy, currEnemyName);
						if(enemyInstance == null)
						{
							break;
						}

						if(enemySpawned!=null)
						{
							enemySpawned(enemyInstance, this);
						}



                        if (isMotherShip)
                        {
                            if (motherShipSpawned != null)
                            {
                                motherShipSpawned(enemyInstance, this);
                            }
                            isMotherShip = false;
                            mothership_ID = string.Empty;
                        }

                        enemyInstance.transform.SetParent(this.transform.parent);
                        enemyInstance.transform.position = this.transform.position;
                        enemyInstance.transform.localRotation = Quaternion.Euler(Vector3.zero);

                        enemyInstance.GetComponent<Enemy>().Initialize(laneName, this);

                        Singleton<GameManager>.Instance.constants.IncreaseEnemyCount();
						EnemiesAvailableToSpawn--;
						
						if(warpJumpScript != null)
						{
							warpJumpScript.EnterWarp(enemyInstance);
						}

                        if (enemyLevelsQueue.Count <= 0)
                        {
                            canSpawn = false;
                        }
				}
			}
			
			yield return new WaitForSeconds(1);
		}		
	}



    public int RegisterEnemyAndGetItsValue(int totalEnemiesAssigned)
    {

        int sessionEnemyLevel = 0;
        int value = 0;

        if(CurrentGame.currentGameType == GameManager.GameType.Normal)
        {
            sessionEnemyLevel = Singleton<GameDifficultyManager>.Instance.GetSessionDifficulty(totalEnemiesAssigned, ENEMY_LEVEL_PARAM_A, ENEMY_LEVEL_PARAM_B);

            value = Singleton<EnemyDetails>.Instance.GetValueForEnemyLevel(sessionEnemyLevel);
        }
        else if(CurrentGame.currentGameType == GameManager.GameType.Survival)
        {
            sessionEnemyLevel = Singleton<GameDifficultyManager>.Instance.SM_GetEnemyLevelForEnemyCount(totalEnemiesAssigned, SM_ENEMY_LEVEL_FACTOR);

            int lvl = sessionEnemyLevel % 5;
            if (lvl == 0)
            {
                lvl = 5;
            }
            value = Singleton<EnemyDetails>.Instance.GetValueForEnemyLevel(lvl);
        }


        enemyLevelsQueue.Enqueue(sessionEnemyLevel);
        EnemiesAvailableToSpawn++;
        canSpawn = true;

        return value;
    }

    public void RegisterMothership(string motherShipID)
    {
        mothership_ID = motherShipID;
        EnemiesAvailableToSpawn++;
        canSpawn = true;
        isMotherShip = true;
    }

    public Vector3 GetSpawnPoint()
    {
        if (warpJumpScript != null)
        {
            return warpJumpScript.gameObject.transform.position;
        }

        return Vector3.zero;
    }

}
