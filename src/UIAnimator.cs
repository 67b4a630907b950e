/*
 * Plays entry and exit transitions for a UI panel that carries a CanvasGroup. In Animate mode,
 * MainUIContainer either slides in from a screen edge or scales up from zero while focusBG fades
 * in; in Fade mode only the group's alpha is tweened. Start snaps the panel to its exit state with
 * a zero-length exit and then plays the entry, and later OnEnable calls replay the entry. Input is
 * disabled when an exit starts and restored, along with the static animComplete event, when an
 * entry finishes. Every tween ignores time scale, so the transitions still run while the game is
 * paused.
 */
using UnityEngine;
using System;

[System.Serializable]
public class UIAnimator : MonoBehaviour {
    public enum OpenType
    {
        Animate , 
        Fade
    }
    public enum AnimationType
    {
        FromTop,
        FromLeft,
        FromRight,
        FromBottom,
        ScaleSmalToBig
    }
    public OpenType openType;
   
    public LeanTweenType smoothingCurveType;
    public LeanTweenType exitSmoothingCurve = LeanTweenType.easeInBack;

    public delegate void UIAnimatorEvent(GameObject obj);
    public static event UIAnimatorEvent animComplete;
    public static event Action<GameObject> uiElementReturnedBack;

    /// <summary>
    /// Duration in seconds of each Animate-mode entry tween.
    /// </summary>
    float animSpeed=0.4f;
    CanvasGroup cg;
    [SerializeField]
    [HideInInspector]
    AnimationType animType;
	[SerializeField]
	[HideInInspector]
	RectTransform MainUIContainer;
    [SerializeField]
    [HideInInspector]
    UnityEngine.UI.Image focusBG;
    [SerializeField]
    [HideInInspector]
    float fadeInSpeed;
    [SerializeField]
    [HideInInspector]
    float fadeOutSpeed;
    Vector3 defContainerPos;
    Color zeroAlpha;
    Color normalColor;
    Vector3 offScreenPos;
    /// <summary>
    /// OnEnable runs before Start on the first enable; this flag keeps OnEnable from starting an
    /// entry before Start has captured the positions and colours.
    /// </summary>
    bool firstTime=true;
	// Use this for initialization
	void Awake ()
    {
        cg = GetComponent<CanvasGroup>();
        // Animate mode needs focusBG assigned: its colour at Awake becomes the faded-in target,
        // and a transparent copy of it becomes the faded-out target.
        if (openType == OpenType.Animate)
        {
            normalColor = focusBG.color;
            zeroAlpha = new Color(focusBG.color.r, focusBG.color.g, focusBG.color.b, 0);
        }
        else
        {
            // A fade-out time of zero falls back to 0.1 seconds.
            if (fadeOutSpeed == 0)
                fadeOutSpeed = 0.1f;
        }
        // Stays hidden until Start's first transition makes it visible.
        cg.alpha = 0;
    }

    void Start()
    {
        if(openType == OpenType.Animate)
        {
            
            // The position set in the editor becomes the on-screen target for every entry, so it
            // must be read before the exit moves the container away.
            defContainerPos = MainUIContainer.anchoredPosition;

            DecideOffScreenPos();
			
			// A zero duration puts the panel in its off-screen state at once; the callback then
			// shows the group and plays the entry.
			ExecuteExitAnim ( ()=> {
				cg.alpha = 1;
				focusBG.color = zeroAlpha;
				firstTime = false;
				ExecuteEnterAnim();
			},0,0);
        }
        else
        {
			ExecuteExitAnim ( ()=> {
				firstTime = false;
				ExecuteEnterAnim();
			},0,0);
        }
    }
    void OnEnable()
    {
        if(!firstTime)
            ExecuteEnterAnim();
    }

    /// <summary>
    /// ScaleSmalToBig matches no case and leaves offScreenPos at zero, because that mode scales
    /// instead of moving.
    /// </summary>
    void DecideOffScreenPos()
    {
		switch (animType) {
		case AnimationType.FromTop:
			// Screen.height/2 is integer division, so on a 1080-pixel screen y becomes 540 + 200 =
			// 740.
			offScreenPos = new Vector3(defContainerPos.x,Screen.height/2+200,defContainerPos.z);
			break;
		case AnimationType.FromBottom:
			offScreenPos = new Vector3(defContainerPos.x,-200,defContainerPos.z);
			break;
		case AnimationType.FromLeft:
			offScreenPos = new Vector3(defContainerPos.x-600,defContainerPos.y,defContainerPos.z);
			break;
		case AnimationType.FromRight:
			offScreenPos = new Vector3(defContainerPos.x+600,defContainerPos.y,defContainerPos.z);
			break;
		}
    }



	/// <summary>
	/// callBack fires when the move, scale or fade tween ends; the colour and alpha tweens run
	/// alongside it without a callback.
	/// </summary>
	public void ExecuteExitAnim (Action callBack,float speed=0.35f, float delay=0) {
        cg.interactable = false;
        if (openType == OpenType.Animate)
        {
			if (animType == AnimationType.FromBottom || animType == AnimationType.FromLeft || animType == AnimationType.FromRight || animType == AnimationType.FromTop)
            {
				// Alpha is left unchanged here, so a sliding panel stays visible while it leaves.
				LeanTween.move (MainUIContainer, offScreenPos, speed).setOnComplete (callBack).setEase(exitSmoothingCurve).setIgnoreTimeScale(true);
				LeanTween.color (focusBG.rectTransform, zeroAlpha, speed).setEase(exitSmoothingCurve).setIgnoreTimeScale(true);
            }
            else
            {
                switch (animType)
                {
                    case AnimationType.ScaleSmalToBig:
					LeanTween.scale (MainUIContainer, Vector3.zero, speed).setOnComplete (callBack).setEase(exitSmoothingCurve).setIgnoreTimeScale(true);
					LeanTween.color (focusBG.rectTransform, zeroAlpha, speed).setEase(exitSmoothingCurve).setIgnoreTimeScale(true);
					LeanTween.value(gameObject, ((float val)=>{
						cg.alpha = val;
					}), cg.alpha, 0, speed).setEase(exitSmoothingCurve).setIgnoreTimeScale(true);
                        break;
                }
            }
        }
        else
        {
			LeanTween.value(gameObject, ((float val)=>{
					cg.alpha = val;
				}),cg.alpha,0,fadeOutSpeed).setOnComplete(callBack).setEase(exitSmoothingCurve).setIgnoreTimeScale(true);
        }
    }

    void ExecuteEnterAnim()
    {
        if (openType == OpenType.Animate)
        {
            // Slide types only move back and recolour; alpha stays at the 1 that Start set.
            if (animType != AnimationType.ScaleSmalToBig)
            {
				LeanTween.color (focusBG.rectTransform, normalColor, animSpeed).setEase (smoothingCurveType).setIgnoreTimeScale(true);
				LeanTween.move (MainUIContainer, defContainerPos, animSpeed).setEase (smoothingCurveType).setIgnoreTimeScale(true).setOnComplete (AnimComplete);
            }
            if(animType == AnimationType.ScaleSmalToBig)
            {
				// For the scale entry, the alpha tween carries the completion callback.
				LeanTween.value(gameObject, ((float val)=>{
					cg.alpha = val;
				}),cg.alpha,1,animSpeed).setEase (smoothingCurveType).setIgnoreTimeScale(true).setOnComplete (AnimComplete);
				LeanTween.color (focusBG.rectTransform, normalColor, animSpeed).setEase (smoothingCurveType).setIgnoreTimeScale(true);
				LeanTween.scale (MainUIContainer, Vector3.one, animSpeed).setEase (smoothingCurveType).setIgnoreTimeScale(true);
            }
        }
        else
        {
			LeanTween.value(gameObject,((float val)=>{
						cg.alpha = val;
					}),cg.alpha,1,fadeInSpeed).setEase(smoothingCurveType).setIgnoreTimeScale(true).setOnComplete (AnimComplete);
        }
    }

    public void UIElementReturnedBack()
    {
        if(uiElementReturnedBack != null)
            uiElementReturnedBack(gameObject);
    }

    void AnimComplete()
    {
        // Undoes the interactable = false that each exit sets.
        cg.interactable = true;
        if (animComplete != null)
            animComplete(gameObject);
    }
}
