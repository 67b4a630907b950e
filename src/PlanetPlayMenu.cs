/*
 * Runs the launch panel for one planet stage. Initialize passes the stage to the DifficultyChooser
 * on ChooseDifficultyGO and shows the planet and stage names. Each difficultyChanged event then
 * refreshes the panel: it stores the choice in CurrentGame, sets the crystal and power labels,
 * replaces the reward cards, shows the chooser's message and sets whether Play is enabled. Reward
 * cards are borrowed from GeneralPool and tracked in rewardsList, so UnloadRewards and
 * ResetToDefaults can hand them back.
 */
using UnityEngine;
using UnityEngine.UI;
using Soomla.Store.norlavia;
using Soomla;
using System.Collections.Generic;

public class PlanetPlayMenu : MonoBehaviour, IReset {
	
	public Text PlanetName;
	public Text StageName;
	public Text Crystals;
	public Text Power;

    public Button PlayButton;
    public GameObject ChooseDifficultyGO;

    DifficultyChooser dc;

    public Text MessageText;

	string crystalLevel;
	string powerLevel;
    string planetarySystem;
    string planet;
    string stage;
	string verylow = "Very Low";
	string low = "Low";
	string medium = "Medium";
	string high = "High";
	string veryhigh = "Very High";
	string abundant = "Abundant";
	
	public GameObject RewardsContainer;
	public ScrollRect RewardScroller;

    /// <summary>
    /// Holds every reward card currently taken from the pool; it is the only record used to return
    /// them.
    /// </summary>
    List<GameObject> rewardsList = new List<GameObject>();


    /// <summary>
    /// The handler is attached only while the panel is enabled; the matching removal in OnDisable
    /// stops the static event from keeping a reference to this instance.
    /// </summary>
    void OnEnable()
    {
        DifficultyChooser.difficultyChanged += HandledifficultyChanged;
    }

    void OnDisable()
    {
        DifficultyChooser.difficultyChanged -= HandledifficultyChanged;
    }

    /// <summary>
    /// Old cards are returned before the new set is built, so switching difficulty never stacks
    /// cards. If the reward system returns null, the scroller stays empty, but the message and Play
    /// button are still updated.
    /// </summary>
    void HandledifficultyChanged(NORLAVIA_PlanetStageProperties stageProps, DifficultyLevel.name selectedDifficulty, bool playable, string messageToBeNotified)
    {
        //Clear all previous rewards.
        UnloadRewards();

        //Cache the parameters
        CurrentGame.currentDifficultyChosen = selectedDifficulty;
        CurrentGame.currentStageProps = stageProps;

        ProcessResourceText(CurrentGame.currentStageProps.Crystals, CurrentGame.currentStageProps.Power, out crystalLevel, out powerLevel);

        //Update the level complications text
        Crystals.text = crystalLevel;
        Power.text = powerLevel;
        
        //Get the amount of rewards awarded for completing this level from game manager, and display them in the rewards scroller.
        List<VirtualItemReward> RewardsForCompletion = Singleton<RewardSystem>.Instance.GetRewardsForCurrentLevel();
        if (RewardsForCompletion != null)
        {
            LoadRewards(RewardsForCompletion);
        }

        //Update the message display, warning user of problems.
        MessageText.text = messageToBeNotified;

        //Enable the play button only if the stage is playable.
        PlayButton.interactable = playable;
    }

	#region REWARDS METHODS

	void LoadRewards(List<VirtualItemReward> rewards)
    {
        for (int n = 0; n < rewards.Count; n++)
        {
            // Rewards with an amount of zero or less get no card.
            if (rewards[n].Amount > 0)
            {
                GameObject rewardCardGO = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "RewardCard");
                
                //Set the correct parents.
                rewardCardGO.transform.SetParent(RewardsContainer.transform);
                // SetParent keeps world scale by default, so the local scale is reset to one to
                // stop the container's scale from resizing the card.
                rewardCardGO.transform.localScale = Vector3.one;
                
                //If item is doubler, hack it to display just the coins won as reward item.
                if (rewards[n].ID == StoreAssets.DOUBLE_COINS_ID)
                {
                    // Doubler rewards are shown through the ID-and-text overload, with the amount
                    // as the text, instead of passing the reward object.
                    rewardCardGO.GetComponent<RewardCard>().Initialize(rewards[n].ID, rewards[n].Amount.ToString());
                }

                else
                {
                    rewardCardGO.GetComponent<RewardCard>().Initialize(rewards[n]);
                }
                //Store a reference in a list so we can clear it later.
                rewardsList.Add(rewardCardGO);
            }
        }

        //Set the rewards scroller to start.
        RewardScroller.horizontalNormalizedPosition = 0f;
	}

    void UnloadRewards()
    {
        if (rewardsList.Count > 0)
        {
            for (int n = 0; n < rewardsList.Count; n++)
            {
                Singleton<GeneralPool>.Instance.returnItemToPool(rewardsList[n]);
            }
        }

        // The list is cleared after the cards go back, so it never keeps objects that the pool may
        // hand out again.
        rewardsList.Clear();
    }
	#endregion
	
	#region RESOURCE TEXT
	void ProcessResourceText(int crystals, int power, out string crystalText, out string powerText)
	{
		string crystalDescription;
		// Counts fall into bands of 20 by truncating the quotient, for example 45 / 20 = 2.25,
		// giving case 2 and "Medium(45)". Values 0–19 are Very Low, 80–99 are Very High, and 100
		// or more fall to the default, Abundant.
		float crystalFactor = (float)crystals/20f;
	
		switch ((int)crystalFactor)
		{
		case 0:
			crystalDescription = verylow + "(" + crystals + ")";
			break;
		case 1:
			crystalDescription = low + "(" + crystals + ")";
			break;
		case 2:
			crystalDescription = medium + "(" + crystals + ")";
			break;
		case 3:
			crystalDescription = high + "(" + crystals + ")";
			break;
		case 4:
			crystalDescription = veryhigh + "(" + crystals + ")";
			break;
		default:
			crystalDescription = abundant + "(" + crystals + ")";
			break;
		}
		
		string powerDescription;
		// Power uses the same bands of 20 as crystals.
		float powerFactor = (float)power/20f;
		
		switch ((int)powerFactor)
		{
		case 0:
			powerDescription = verylow + "(" + power + ")";
			break;
		case 1:
			powerDescription = low + "(" + power + ")";
			break;
		case 2:
			powerDescription = medium + "(" + power + ")";
			break;
		case 3:
			powerDescription = high + "(" + power + ")";
			break;
		case 4:
			powerDescription = veryhigh + "(" + power + ")";
			break;
		default:
			powerDescription = abundant + "(" + power + ")";
			break;
		}
		
		//Return all the combined strings.
		crystalText = crystalDescription;
		powerText = powerDescription;
	}
	#endregion

    /// <summary>
    /// Must be called before any difficulty event is useful, because the chooser it sets up is what
    /// raises difficultyChanged.
    /// </summary>
    public void Initialize(NORLAVIA_PlanetStage planetStage)
    {
        //Cache the Difficulty Chooser.
        dc = ChooseDifficultyGO.GetComponent<DifficultyChooser>();

        //Intialize it with the selected planetstage properties.
        dc.Initialize(planetStage);

        //Set planet and stage name
        PlanetName.text = planetStage.planetID;
        StageName.text = planetStage.stageName;
    }

    /// <summary>
    /// Disables Play, drops the chooser reference and returns all reward cards; the text labels
    /// keep their last values.
    /// </summary>
    public void ResetToDefaults()
    {
        PlayButton.interactable = false;

        dc = null;

        UnloadRewards();
    }

    #region BUTTONS

    public void BackButton()
    {
        // The panel goes back to the pool instead of being destroyed, so OnDisable or
        // ResetToDefaults decide what state it is reused in.
        Singleton<GeneralPool>.Instance.returnItemToPool(gameObject);
    }

    public void PlayButtonClick()
    {
        Singleton<LevelLoader>.Instance.LoadLevel(Constants.GameLevels.Scene_Main_Level,true);
    }

    public void OpenUpgradeMenu()
    {
        // Sends the player to the store's Weapons tab.
        Singleton<GameManager>.Instance.OpenStoreWithTab(StoreUI.StoreTabs.Weapons);
    }

    #endregion
}
