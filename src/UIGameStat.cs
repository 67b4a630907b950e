/*
 * Row that shows a stat's description and count. ResetToDefaults blanks both texts, so a reused
 * row shows nothing stale.
 */
using UnityEngine;
using UnityEngine.UI;
public class UIGameStat : MonoBehaviour,IReset {

    public Text DescriptionText;
    public Text ValueText;

    /// <summary>
    /// Empty text used to clear both labels.
    /// </summary>
    string def = string.Empty;

    public void Initialize(GameStat stat)
    {
        DescriptionText.text = stat.Description;
        ValueText.text = stat.Count.ToString();
    }

    public void Initialize(string descr, string val)
    {
        DescriptionText.text = descr;
        ValueText.text = val;
    }

    public void ResetToDefaults()
    {
        DescriptionText.text = def;
        ValueText.text = def;
    }
}
