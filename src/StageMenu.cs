/*
 * Drives one stage button. Initialize looks up the stage and reads its lock and per-difficulty
 * completion from GameDataManager. It then shows, for each listed difficulty, a medal, a lock icon
 * or a dark medal. Hard unlocks once Normal is complete and Extreme once Hard is, tracked by two
 * flags filled while medals are processed. LoadPlanetPlayMenu either starts a tutorial level
 * directly or opens the pooled play menu, and ResetToDefaults restores a locked, blank state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class StageMenu : MonoBehaviour, IReset, IPointerClickHandler
{
    public Text Heading;
    public Image NormalMedal;
    public Image HardMedal;
    public Image InsaneMedal;
    public Sprite LockIcon;

    public GameObject NewLevelIndicator;

    Sprite normalMedalSprite;
    Sprite hardMedalSprite;
    Sprite insaneMedalSprite;

    NORLAVIA_PlanetStage planetStage;

    bool normalComplete;
    bool hardComplete;

    DifficultyLevel.name currentChosenDifficulty;

    bool isLocked;

    /// <summary>
    /// Medal sprites are fetched here, so Initialize and ResetToDefaults rely on Awake having run
    /// first.
    /// </summary>
    void Awake()
    {
        NewLevelIndicator.SetActive(false);

        normalMedalSprite = Singleton<SpritesManager>.Instance.GetUIIconFor("UIMedalSilver");
        hardMedalSprite = Singleton<SpritesManager>.Instance.GetUIIconFor("UIMedalGold");
        insaneMedalSprite = Singleton<SpritesManager>.Instance.GetUIIconFor("UIMedalInsane");
    }

    /// <summary>
    /// The new-level indicator, and for tutorial stages a delayed tutorial hand, appear only when
    /// the stage is unlocked and its Normal difficulty is not yet complete.
    /// </summary>
    public void Initialize(string planetID, int stageNumber)
    {
        planetStage = Singleton<PlanetSystemDetails>.Instance.GetPlanetStage(planetID, stageNumber);

        isLocked = Singleton<GameDataManager>.Instance.GetLockStatusOfStage(planetStage);
        if(!isLocked && !Singleton<GameDataManager>.Instance.GetStageCompletionStatus(planetStage.ID, DifficultyLevel.name.Normal))
        {
            if(planetStage.isTutorial)
            {
                Singleton<UITutorialSystem>.Instance.ShowTutorialHandAfter(Heading.gameObject, UITutorialSystem.HandType.Click, 2.5f, 1f);
            }
            NewLevelIndicator.SetActive(true);
        }

        LoadDifficulties();
        SetHeading(planetStage.stageName);
    }

    void SetHeading(string name)
    {
        if(!isLocked)
        {
            Heading.text = ("<color=lime>" + name + "</color>");
        } else
        {
            Heading.text = ("<color=green>" + name + "</color>");
        }
    }

    /// <summary>
    /// Every medal is hidden first, so only the difficulties listed in stageProperties reappear. A
    /// stage with one entry shows one medal.
    /// </summary>
    void LoadDifficulties()
    {
        DisableAllMedals();

        for (int i = 0; i < planetStage.stageProperties.Count; i++)
        {
            NORLAVIA_PlanetStageProperties stageDetail = planetStage.stageProperties[i];

            bool isComplete = Singleton<GameDataManager>.Instance.GetStageCompletionStatus(planetStage.ID, planetStage.planetID, stageDetail.difficulty);
            // This local is the stage-wide lock and is the same for every difficulty. Only the
            // Normal case uses it.
            bool isLocked = Singleton<GameDataManager>.Instance.GetLockStatusOfStage(planetStage);

            SetMedalStatus(isComplete, isLocked, stageDetail.difficulty);
        }
    }

    void SetMedalStatus(bool isComplete, bool locked, DifficultyLevel.name diffLevel)
    {
        ProcessMedals(diffLevel, isComplete, locked);
    }

    void ProcessMedals(DifficultyLevel.name diffLevel, bool isComplete, bool isLocked)
    {
        switch (diffLevel)
        {
            case DifficultyLevel.name.Normal:
                normalComplete = isComplete;
                NormalMedal.sprite = normalMedalSprite;
                SetMedal(NormalMedal, isComplete, isLocked);
                break;
            case DifficultyLevel.name.Hard:
                hardComplete = isComplete;
                HardMedal.sprite = hardMedalSprite;
                // Hard reads normalComplete, which is set only when a Normal entry has been
                // handled earlier in the loop. Normal must therefore come before Hard in
                // stageProperties, and Hard before Extreme. For example, with Normal incomplete,
                // the Hard medal shows the lock.
                SetMedal(HardMedal, isComplete, !normalComplete);
                break;
            case DifficultyLevel.name.Extreme:
                InsaneMedal.sprite = insaneMedalSprite;
                SetMedal(InsaneMedal, isComplete, !hardComplete);
                break;
        }
    }

    /// <summary>
    /// The lock takes priority over completion. Locked shows the lock icon in white, complete keeps
    /// the medal sprite in white, and incomplete tints the medal black.
    /// </summary>
    void SetMedal(Image medal, bool isComplete, bool isLocked)
    {
        if (isLocked)
        {
            medal.sprite = LockIcon;
            medal.color = Color.white;
        }
        else if(isComplete)
        {
            medal.color = Color.white;
        } 
        else
        {
            medal.color = Color.black;
        }
        medal.gameObject.SetActive(true);
    }

    void DisableAllMedals()
    {
        NormalMedal.gameObject.SetActive(false);
        HardMedal.gameObject.SetActive(false);
        InsaneMedal.gameObject.SetActive(false);
    }

    public void LoadPlanetPlayMenu()
    {
        // An unlocked single-difficulty tutorial stage skips the menu and loads the level at once,
        // using its first stage properties on Normal.
        if(planetStage.isTutorial && !isLocked && planetStage.isSingleDifficulty)
        {
            CurrentGame.currentGameType = GameManager.GameType.Normal;
            CurrentGame.currentStage = planetStage;
            CurrentGame.currentStage.ID = planetStage.ID;
            CurrentGame.currentStageProps = planetStage.stageProperties[0];
            CurrentGame.currentDifficultyChosen = DifficultyLevel.name.Normal;
            Singleton<LevelLoader>.Instance.LoadLevel(Constants.GameLevels.Scene_Main_Level, true);
        }
        else
        {
            // If the pool returns no menu, the click does nothing.
            GameObject planetPlayMenu = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "PlanetPlayMenu");
            if (planetPlayMenu != null)
            {
                CurrentGame.currentGameType = GameManager.GameType.Normal;
                CurrentGame.currentStage = planetStage;
                CurrentGame.currentStage.ID = planetStage.ID;
                planetPlayMenu.GetComponent<PlanetPlayMenu>().Initialize(planetStage);
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Singleton<AudioManager>.Instance.PlayAudioClip("ui_open_menu");
    }

    /// <summary>
    /// Clears the completion flags so the next Initialize's Hard and Extreme locks start from a
    /// not-completed state.
    /// </summary>
    public void ResetToDefaults()
    {
        normalComplete = false;
        hardComplete = false;
        NormalMedal.sprite = normalMedalSprite;
        HardMedal.sprite = hardMedalSprite;
        InsaneMedal.sprite = insaneMedalSprite;
        NormalMedal.color = Color.black;
        HardMedal.color = Color.black;
        InsaneMedal.color = Color.black;
        isLocked = true;
        NewLevelIndicator.SetActive(false);
    }

}
