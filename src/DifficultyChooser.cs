/*
 * Drives a three-level difficulty picker for one planet stage. Initialize looks up the stage's
 * properties for each difficulty and reads the lock and completion status from GameDataManager. It
 * then sets the dropdown icons and selects Normal. SelectedDifficulty takes a GameObject whose
 * name matches a difficulty and raises the static difficultyChanged event with that difficulty's
 * properties, whether it is playable and a message, then updates the label and status icon and
 * closes the dropdown. Hard and Extreme each unlock when the previous difficulty is complete,
 * while Normal depends only on the stage lock. ResetToDefaults clears the flags and icons and
 * destroys the helper object made by Initialize.
 */
using UnityEngine;
using UnityEngine.UI;

public class DifficultyChooser : MonoBehaviour, IReset 
{
    /// <summary>
    /// Subscribers receive the chosen difficulty's properties, which are null when the stage lists
    /// none for it because List.Find returns the default. They also get the level, whether it can
    /// be played, and a message that is empty whenever it is playable.
    /// </summary>
    public delegate void DifficultyChanged(NORLAVIA_PlanetStageProperties stageProps, DifficultyLevel.name selectedDifficulty, bool playable, string messageToBeNotified);
    /// <summary>
    /// The event is static, so every chooser instance raises the same event to the same
    /// subscribers.
    /// </summary>
    public static event DifficultyChanged difficultyChanged;

    public Text DifficultyText;
    public GameObject DropDownList;
    public GameObject NormalDifficulty;
    public GameObject HardDifficulty;
    public GameObject InsaneDifficulty;
    public Image NormalDifficultyStatusIcon;
    public Image HardDifficultyStatusIcon;
    public Image InsaneDifficultyStatusIcon;
    public Button NormalDifficultyButton;
    public Button HardDifficultyButton;
    public Button InsaneDifficultyButton;
    public Image CurrentSelectedStatus;

    Sprite TickMark;
    Sprite LockIcon;

    /// <summary>
    /// Completion flags are filled by ParseAllDifficulties and forced false by LockAllDifficulties
    /// and ResetToDefaults; they decide whether Hard and Extreme are reported playable.
    /// </summary>
    bool normalComplete;
    bool hardComplete;
    bool insaneComplete;
    bool isDropDownOpen = false;

    NORLAVIA_PlanetStage _planetStage;

    NORLAVIA_PlanetStageProperties normalProps;
    NORLAVIA_PlanetStageProperties hardProps;
    NORLAVIA_PlanetStageProperties insaneProps;

    /// <summary>
    /// Lock status of the whole stage; while true, even Normal is reported unplayable.
    /// </summary>
    bool isLocked = true;

    GameObject normalInit; // used in doing initial initialization of starting with Normal

    public void Initialize(NORLAVIA_PlanetStage planetStage)
    {
        _planetStage = planetStage;

        LockIcon = SpritesManager.Instance.GetUIIconFor("LockIcon");
        TickMark = SpritesManager.Instance.GetUIIconFor("UITickMark");

        // Each Find returns the first entry with the matching difficulty; the Extreme entry is
        // kept in insaneProps.
        normalProps = _planetStage.stageProperties.Find(delegate(NORLAVIA_PlanetStageProperties sp) {
            return sp.difficulty == DifficultyLevel.name.Normal;
        });
        hardProps = _planetStage.stageProperties.Find(delegate(NORLAVIA_PlanetStageProperties sp) {
            return sp.difficulty == DifficultyLevel.name.Hard;
        });
        insaneProps = _planetStage.stageProperties.Find(delegate(NORLAVIA_PlanetStageProperties sp) {
            return sp.difficulty == DifficultyLevel.name.Extreme;
        });

        // A locked stage skips the completion lookup entirely, so every completion flag stays
        // false and every icon shows the lock.
        isLocked = GameDataManager.Instance.GetLockStatusOfStage(_planetStage);

        if (isLocked)
        {
            LockAllDifficulties();
        } 
        else
        {
            ParseAllDifficulties();
        }

        // The object's name is all SelectedDifficulty matches on, so a bare GameObject named
        // "Normal" lets Initialize reuse it; ResetToDefaults destroys the object.
        normalInit = new GameObject();
        normalInit.name = DifficultyLevel.name.Normal.ToString();
        SelectedDifficulty(normalInit);
        isDropDownOpen = false;
    }

    /// <summary>
    /// A name matching none of the three difficulties raises no event and leaves the label alone,
    /// but still closes the dropdown.
    /// </summary>
    public void SelectedDifficulty(GameObject difficulty)
    {
        if (difficulty.name.Equals(DifficultyLevel.name.Normal.ToString()))
        {
            if (isLocked)
            {
                difficultyChanged(normalProps, DifficultyLevel.name.Normal, false, "Complete the previous level to unlock this level");
            } 
            else
            {
                difficultyChanged(normalProps, DifficultyLevel.name.Normal, true, string.Empty);
            }
            DifficultyText.text = DifficultyLevel.name.Normal.ToString();

            SetCurrentSelectedStatus(normalComplete, isLocked);
        } 
        else if (difficulty.name.Equals(DifficultyLevel.name.Hard.ToString()))
        {
            // Hard is playable only after Normal is complete; for example, with normalComplete
            // true and hardComplete false, the event reports playable and the status icon is the
            // empty sprite.
            if (normalComplete)
            {
                difficultyChanged(hardProps, DifficultyLevel.name.Hard, true, string.Empty);
            } 
            else
            {
                difficultyChanged(hardProps, DifficultyLevel.name.Hard, false, "Complete this level in Normal to unlock this difficulty");
            }
            DifficultyText.text = DifficultyLevel.name.Hard.ToString();

            // The lock argument is !normalComplete, so the lock icon shows until Normal is
            // finished, whatever hardComplete holds.
            SetCurrentSelectedStatus(hardComplete, !normalComplete);
        } 
        else if (difficulty.name.Equals(DifficultyLevel.name.Extreme.ToString()))
        {
            if (hardComplete)
            {
                difficultyChanged(insaneProps, DifficultyLevel.name.Extreme, true, string.Empty);
            } 
            else
            {
                difficultyChanged(insaneProps, DifficultyLevel.name.Extreme, false, "Complete this level in Hard to unlock this difficulty");
            }
            DifficultyText.text = DifficultyLevel.name.Extreme.ToString();

            SetCurrentSelectedStatus(insaneComplete, !hardComplete);
        }

        CloseDropDown();
    }

    /// <summary>
    /// Lock takes precedence over completion: a locked difficulty shows LockIcon, otherwise a
    /// complete one shows the tick and an incomplete one shows SpritesManager's empty sprite.
    /// </summary>
    void SetCurrentSelectedStatus(bool status, bool locked)
    {
        if (locked)
        {
            CurrentSelectedStatus.sprite = LockIcon;
        } 
        else if (status)
        {
            CurrentSelectedStatus.sprite = TickMark;
        }
        else if (!status)
        {
            CurrentSelectedStatus.sprite = SpritesManager.Instance.GetEmptySprite();
        }
        
    }

    /// <summary>
    /// A tick marks a finished difficulty, a lock marks one whose predecessor is unfinished, and a
    /// hidden icon marks one that is open but unfinished; for example, with Normal done and Hard
    /// not, Normal shows a tick, Hard is hidden and Extreme is locked.
    /// </summary>
    void ParseAllDifficulties()
    {
        // status of each level
        normalComplete = GameDataManager.Instance.GetStageCompletionStatus(_planetStage.ID, DifficultyLevel.name.Normal);
        hardComplete = GameDataManager.Instance.GetStageCompletionStatus(_planetStage.ID, DifficultyLevel.name.Hard);
        insaneComplete = GameDataManager.Instance.GetStageCompletionStatus(_planetStage.ID, DifficultyLevel.name.Extreme);

        if (normalComplete)
        {
            NormalDifficultyStatusIcon.sprite = TickMark;
            NormalDifficultyStatusIcon.enabled = true;
            // next difficulty icons -depending on completed or not
            if (!hardComplete)
            {
                HardDifficultyStatusIcon.enabled = false;

                InsaneDifficultyStatusIcon.sprite = LockIcon;
                InsaneDifficultyStatusIcon.enabled = true;
            }
            else
            {
                HardDifficultyStatusIcon.sprite = TickMark;
                HardDifficultyStatusIcon.enabled = true;
                InsaneDifficultyStatusIcon.enabled = false;
            }

            // Runs after the Hard branch, so a completed Extreme replaces whatever icon that
            // branch set with a tick.
            if (insaneComplete)
            {
                InsaneDifficultyStatusIcon.sprite = TickMark;
                InsaneDifficultyStatusIcon.enabled = true;
            }
        } 
        else
        {
            NormalDifficultyStatusIcon.enabled = false;

            HardDifficultyStatusIcon.sprite = LockIcon;
            HardDifficultyStatusIcon.enabled = true;

            InsaneDifficultyStatusIcon.sprite = LockIcon;
            InsaneDifficultyStatusIcon.enabled = true;
        }
    }

    /// <summary>
    /// With all flags false, SelectedDifficulty reports every level unplayable: Normal through
    /// isLocked, Hard through normalComplete and Extreme through hardComplete.
    /// </summary>
    void LockAllDifficulties()
    {
        NormalDifficultyStatusIcon.sprite = LockIcon;
        NormalDifficultyStatusIcon.enabled = true;

        HardDifficultyStatusIcon.sprite = LockIcon;
        HardDifficultyStatusIcon.enabled = true;

        InsaneDifficultyStatusIcon.sprite = LockIcon;
        InsaneDifficultyStatusIcon.enabled = true;

        normalComplete = false;
        hardComplete = false;
        insaneComplete = false;
    }

    /// <summary>
    /// The toggle relies on isDropDownOpen matching the active state of DropDownList, which
    /// OpenDropDown and CloseDropDown keep in step.
    /// </summary>
    public void OpenCloseDropDown()
    {
        if (isDropDownOpen)
        {
            CloseDropDown();
        } 
        else
        {
            OpenDropDown();
        }
    }

    public void OpenDropDown()
    {
        DropDownList.SetActive(true);
        isDropDownOpen = true;
    }

    public void CloseDropDown()
    {
        DropDownList.SetActive(false);
        isDropDownOpen = false;
    }

    /// <summary>
    /// Returns isLocked to true and drops the stage reference, so Initialize must run again before
    /// a selection has properties to report.
    /// </summary>
    public void ResetToDefaults()
    {
        NormalDifficultyStatusIcon.enabled = false;
        HardDifficultyStatusIcon.enabled = false;
        InsaneDifficultyStatusIcon.enabled = false;
        normalComplete = false;
        hardComplete = false;
        insaneComplete = false;
        isDropDownOpen = false;
        _planetStage = null;
        isLocked = true;
        Destroy(normalInit);
    }
}
