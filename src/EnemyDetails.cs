using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Loads enemy attributes from XML and builds lookups by batch and level, by sm_level, and by
/// difficulty and sm_level for motherships.
/// </summary>
public class EnemyDetails : Singleton<EnemyDetails>, IInitCallBack
{
    public TextAsset enemyDetailsXML;

    Dictionary<string, Dictionary<string, string>>                          enemyDetailsDict;
    Dictionary<string, Dictionary<string, List<string>>>                    enemiesForALevelDictWithBatch;

    Dictionary<int, List<string>>                                           SM_EnemiesForLevel              = new Dictionary<int, List<string>>();
    Dictionary<DifficultyLevel.name, Dictionary<int, string>>               SM_MothershipsForLevel          = new Dictionary<DifficultyLevel.name, Dictionary<int, string>>();
    
    /// <summary>
    /// Maps enemy level to value. For example, level 3 is worth 90 and level 99 is worth 600.
    /// </summary>
    Dictionary<int, int> EnemyLevelValues = new Dictionary<int, int>() { { 1, 50 }, { 2, 70 }, { 3, 90 }, { 4, 120 }, { 5, 180 },
                                                                         { 6, 90 }, { 7, 110 }, { 8, 130 }, { 9, 180 }, { 10, 230 },
                                                                         { 99, 600 }, { 100, 700 }, { 101, 800 }, { 102, 850 }, { 103, 900 }, { 104, 950 } };

    public void Init( System.Action callBack )
    {
        enemyDetailsDict                = new Dictionary<string, Dictionary<string, string>>();
        enemiesForALevelDictWithBatch   = new Dictionary<string, Dictionary<string, List<string>>>();

        // Init from XML
        LoadDetails();

        InitComplete();
        callBack();
    }

    private void InitComplete()
    {
        SplashScreen.UnRegisterSingleton(gameObject);        
    }

    private void LoadDetails()
    {
        // Open XML
        XmlDocument doc     = new XmlDocument();
        // With no resolver set, external entities and DTDs in the XML are not fetched.
        doc.XmlResolver     = null;
        doc.LoadXml(enemyDetailsXML.text);

        // Get nodes
        XmlNodeList allNodes= doc.ChildNodes[1].ChildNodes;

        // Go through each node and extract relevant values
        for (int i = 0; i < allNodes.Count; i++)
        {
            // Temporary dictionary
            Dictionary<string, string> currentEnemy     = new Dictionary<string,string>();

            // Store 'current node's name
            string name                                 = allNodes[i].Name;

            // Go over all 'current node's attributes
            foreach (XmlAttribute attrib in allNodes[i].Attributes)
            {
                // Store name of 'current attribute' as Key | Store value of 'current attribute' as Value
                currentEnemy.Add(attrib.Name, attrib.Value);

                // This creates a pool of enemies for a particular level (For (largely) randomized enemy generation)
                // Specifically, 'sm_level' attribute tells us what level the enemy is meant to generate in
                if (attrib.Name.Equals("sm_level"))
                {
                    // A non-numeric sm_level throws here and aborts Init before the callback runs.
                    int sm_level = int.Parse(attrib.Value);
                    if ( !SM_EnemiesForLevel.ContainsKey(sm_level) )
                        SM_EnemiesForLevel.Add(sm_level, new List<string>());
                    
                    SM_EnemiesForLevel[sm_level].Add(allNodes[i].Name);
                }

                // This creates a pool of enemies for a particular level based on a 'special' difficulty level
                // Ideally there should be no 'Easy' difficulty level on this game... hence only checking for 'Normal' & above
                if ( attrib.Name.Equals("sm_level_ms") )
                {
                    int sm_level    = int.Parse(attrib.Value);
                    // Every node with sm_level_ms must also carry sm_diff. Values 1 to 3 map to
                    // Normal, Hard and Extreme; any other value is ignored.
                    int sm_diff     = int.Parse(allNodes[i].Attributes["sm_diff"].Value);

                    switch (sm_diff)
                    {
                        case 1      :   if (!SM_MothershipsForLevel.ContainsKey(DifficultyLevel.name.Normal))
                                            SM_MothershipsForLevel.Add(DifficultyLevel.name.Normal, new Dictionary<int, string>());

                                        // When several motherships share a difficulty and level,
                                        // the first one in the file wins.
                                        if (!SM_MothershipsForLevel[DifficultyLevel.name.Normal].ContainsKey(sm_level))
                                            SM_MothershipsForLevel[DifficultyLevel.name.Normal].Add( sm_level, allNodes[i].Name );
                            break;
                        case 2      :   if (!SM_MothershipsForLevel.ContainsKey(DifficultyLevel.name.Hard))
                                            SM_MothershipsForLevel.Add(DifficultyLevel.name.Hard, new Dictionary<int, string>());

                                        if (!SM_MothershipsForLevel[DifficultyLevel.name.Hard].ContainsKey(sm_level))
                                            SM_MothershipsForLevel[DifficultyLevel.name.Hard].Add(sm_level, allNodes[i].Name);
                            break;
                        case 3      :   if (!SM_MothershipsForLevel.ContainsKey(DifficultyLevel.name.Extreme))
                                            SM_MothershipsForLevel.Add(DifficultyLevel.name.Extreme, new Dictionary<int, string>());

                                        if (!SM_MothershipsForLevel[DifficultyLevel.name.Extreme].ContainsKey(sm_level))
                                            SM_MothershipsForLevel[DifficultyLevel.name.Extreme].Add(sm_level, allNodes[i].Name);
                            break;
                    }
                }
            }

            // Store 'current enemy' dictionary in 'all enemies' dictionary under the key of 'current enemy'
            enemyDetailsDict.Add(allNodes[i].Name, currentEnemy);
            

        } // for

    	// Order by level
        enemyDetailsDict = enemyDetailsDict.OrderBy(p => int.Parse(p.Value["level"])).ToDictionary(p => p.Key, p => p.Value);

        // Creates a parallel dictionary of enemies, ordered by level and segregated by batch (as its meant currently i.e. from the xml file)
        foreach (KeyValuePair<string, Dictionary<string, string>> p in enemyDetailsDict)
        {
            // Levels are kept as string keys, so lookups must pass level.ToString(). A list is
            // created only when an enemy is added, so it is never empty.
            if (!enemiesForALevelDictWithBatch.ContainsKey(p.Value["batch"]))
                enemiesForALevelDictWithBatch.Add(p.Value["batch"], new Dictionary<string, List<string>>());

            if (!enemiesForALevelDictWithBatch[p.Value["batch"]].ContainsKey(p.Value["level"]))
                enemiesForALevelDictWithBatch[p.Value["batch"]].Add(p.Value["level"], new List<string>());

            enemiesForALevelDictWithBatch[p.Value["batch"]][p.Value["level"]].Add(p.Key);
        } // Dictionary Loop

    }

    /// <summary>
    /// Throws KeyNotFoundException when the current batch has no enemies at this level.
    /// </summary>
    public string GetRandomEnemyForLevelOfCurrentBatch(int level)
    {
        // Get current batch
        string batch    = CurrentGame.currentStageProps.EnemyBatchID;

        // Get a list of enemies fitting both the current batch and the level thats being requested
        List<string> enemyList = enemiesForALevelDictWithBatch[batch][level.ToString()];

        // Pick a random enemy within this range and return
        int rand = Random.Range(0, enemyList.Count);
        return enemyList[rand];
    }

    public int GetValueOfEnemy(string enemyName)
    {
        // Throws for levels missing from EnemyLevelValues, while GetValueForEnemyLevel returns 0
        // for them.
        int level   = int.Parse(enemyDetailsDict[enemyName]["level"]);
        return EnemyLevelValues[level];
    }

    public int GetValueForEnemyLevel(int enemyLevel)
    {
        if (EnemyLevelValues.ContainsKey(enemyLevel))
            return EnemyLevelValues[enemyLevel];

        return 0;
    }

    public int GetLevelForEnemy(string enemyName)
    {
        if (enemyDetailsDict.ContainsKey(enemyName))
            return int.Parse(enemyDetailsDict[enemyName]["level"]);

        return 0;
    }

    public string SM_GetEnemyForLevel(int sm_level)
    {
        if (SM_EnemiesForLevel.ContainsKey(sm_level))
        {
            // Random.Range with int arguments excludes the upper bound, so the index stays within
            // the list.
            return SM_EnemiesForLevel[sm_level][Random.Range(0, SM_EnemiesForLevel[sm_level].Count)];
        }
        return null;
    }

    public int SM_GetXpGainForEnemy(string enemyName)
    {
        if(enemyDetailsDict.ContainsKey(enemyName))
            return int.Parse(enemyDetailsDict[enemyName]["sm_xpgain"]);

        return 0;
    }

    public string SM_GetMotherShipIDForCurrentLevel(int level)
    {
        // Throws when no mothership was loaded for the chosen difficulty and level.
        return SM_MothershipsForLevel[CurrentGame.currentDifficultyChosen][level];
    }
}
