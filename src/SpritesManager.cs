/*
 * Picks a tk2d sprite resolution from screen width during Init and looks up sprites by exact name
 * in allSprites, falling back to the GameManager's empty icon when no name matches.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SpritesManager : Singleton<SpritesManager>,IInitCallBack {

	public string SpriteSheetsPath;
    public List<Sprite> allSprites = new List<Sprite>();

    public void Init(System.Action callBack)
    {
        DetermineTK2DPlatform();
        InitComplete();
        callBack();
    }

    private void DetermineTK2DPlatform()
    {
        // Width below 960 gives "1x", below 1920 "2x", otherwise "4x"; e.g. 1280 px selects "2x"
        // and exactly 1920 selects "4x".
        if (Screen.width < 960)
        {
            tk2dSystem.CurrentPlatform = "1x";
        }
        else 
            if (Screen.width < 1920)
            {
                tk2dSystem.CurrentPlatform = "2x";
            }
            else
            { 
                tk2dSystem.CurrentPlatform = "4x";
            }
    }
  
	private void InitComplete()
	{
		SplashScreen.UnRegisterSingleton(gameObject);
	}
		
    /// <summary>
    /// Same lookup as GetUIIconFor: the first sprite whose name equals the argument exactly, case
    /// included; no match returns the shared empty icon instead of null.
    /// </summary>
    public Sprite GetIconForUnit(string unitName)
    {
        var unitIcon = allSprites.FirstOrDefault(p => p.name.Equals(unitName));
        if (unitIcon != null)
        {
            return unitIcon;
        }
        return Singleton<GameManager>.Instance.GetEmtptyIcon();
    }

    public Sprite GetUIIconFor(string name)
    {
        var icon = allSprites.FirstOrDefault(p => p.name.Equals(name));
        if (icon != null)
        {
            return icon;
        }
        return Singleton<GameManager>.Instance.GetEmtptyIcon();
    }

    public Sprite GetEmptySprite()
    {
        return Singleton<GameManager>.Instance.GetEmtptyIcon();
    }

    public Sprite GetMedalSpriteForDifficulty(DifficultyLevel.name diffLevel)
    {
        Sprite displayed;
        // Normal and any unlisted difficulty both show the silver medal.
        switch (diffLevel)
        {
            case DifficultyLevel.name.Normal:
                displayed = GetUIIconFor("UIMedalSilver");
                break;
            case DifficultyLevel.name.Hard:
                displayed = GetUIIconFor("UIMedalGold");
                break;
            case DifficultyLevel.name.Extreme:
                displayed = GetUIIconFor("UIMedalInsane");
                break;
            default:
                displayed = GetUIIconFor("UIMedalSilver");
                break;
        }
        return displayed;
    }
}
