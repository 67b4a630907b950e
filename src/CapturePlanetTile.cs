/*
 * Drives one covered icon tile in a reveal-and-match game. Each instance subscribes to the static
 * CapturePlanet events while enabled, and those events cover, reveal, lock, unlock or mark it as
 * matched. Initialize sets the icon id first. After that, ClickTile is the player's path in: when
 * _isMatched, _isUncovered and _canUncover allow it, the tile uncovers and raises TileUncovered
 * with its id.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using DG.Tweening;
using Vectrosity;

public class CapturePlanetTile : MonoBehaviour {

    /// <summary>
    /// Raised only from UncoverTile, carrying the tile's icon id.
    /// </summary>
    public static event Action<string> TileUncovered;
    public Image TileIcon;
    public Image TileCover;
    public Image MatchedIndicator;
    public bool _isUncovered = false;
    public bool _isMatched = false;
    private string _iconID;
    public bool _canUncover;

    void OnEnable(){
        CapturePlanet.resetTiles += HandleresetTiles;
        CapturePlanet.startGame += HandlestartGame;
        CapturePlanet.pauseGame += HandlepauseGame;
        CapturePlanet.resumeGame += HandleresumeGame;
        CapturePlanet.tileMatched += HandletileMatched;
        CapturePlanet.showAll += HandleshowAll;	
        CapturePlanet.canUncover += HandlecanUncover;	
        CapturePlanet.timeOut += HandletimeOut;
    }

    void OnDisable(){
        CapturePlanet.resetTiles -= HandleresetTiles;
        CapturePlanet.startGame -= HandlestartGame;
        CapturePlanet.pauseGame -= HandlepauseGame;
        CapturePlanet.resumeGame -= HandleresumeGame;
        CapturePlanet.tileMatched -= HandletileMatched;
        CapturePlanet.showAll -= HandleshowAll;
        CapturePlanet.canUncover -= HandlecanUncover;
        CapturePlanet.timeOut -= HandletimeOut;
    }

    private void HandletimeOut(){
        _canUncover = false;
    }

    private void HandlecanUncover(bool val){
        // Matched or already uncovered tiles stay locked even when val is true.
        if(val && !_isMatched && !_isUncovered){
            _canUncover = true;
        }else{
            _canUncover = false;
        }
    }

    private void HandleshowAll(){
    	TileCover.enabled = false;
    }

    /// <summary>
    /// Every tile that is uncovered at this moment marks itself matched.
    /// </summary>
    private void HandletileMatched(){
    	if(_isUncovered){
    		_isMatched = true;
    		MatchedIndicator.enabled = true;
    	}
    }

    private void HandlestartGame(){
    	CoverTile();
    }

    private void HandleresumeGame(){
    	// Unlocks without checking state, but ClickTile still refuses matched or uncovered tiles.
    	_canUncover = true;
    }

    private void HandlepauseGame(){
    	_canUncover = false;
    }

    /// <summary>
    /// A soft reset leaves matched tiles revealed, while a hard reset covers and unmatches every
    /// tile.
    /// </summary>
    private void HandleresetTiles(bool isHardReset){
    	if(!isHardReset){
    		if(!_isMatched){
    			ResetTile();
    		}
    	}else{
    		ResetTile();
    	}
    	
    }

    public void Initialize(string iconID){
    	ResetTile();
    	_iconID = iconID;
    	TileIcon.sprite = Singleton<SpritesManager>.Instance.GetUIIconFor(iconID);
    	// ResetTile unlocks the tile through CoverTile, so this keeps a fresh tile locked until
    	// startGame or another unlock event arrives.
    	_canUncover = false;
    }

    public void ClickTile(){
    		// For example, if _canUncover is true, the first click uncovers the tile. A second
    		// click finds _isUncovered true and plays the deny sound.
    		if(!_isMatched && _canUncover && !_isUncovered){
        		UncoverTile();
        		Singleton<AudioManager>.Instance.PlayAudioClip("ui_select",0.75f,false,false,LeanTweenType.linear);
        	}else{
        		Singleton<AudioManager>.Instance.PlayAudioClip("ui_deny",0.75f,false,false,LeanTweenType.linear);
        	}
    }

    

    private void UncoverTile(){
    	TileCover.enabled = false;
    	_isUncovered = true;
    	// Cleared so that TileUncovered fires at most once per uncovering.
    	_canUncover = false;
    	if(TileUncovered != null){
    		TileUncovered.Invoke(_iconID);
        }
    }

    private void CoverTile(){
    	TileCover.enabled = true;
    	_isUncovered = false;
    	_canUncover = true;
    }

    private void ResetTile(){
    	CoverTile();
    	_isMatched = false;
    	MatchedIndicator.enabled = false;
    }
}
