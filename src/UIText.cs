/*
 * Sets up a pooled text label, optionally drifting it up while it fades out. Awake records the
 * starting colour and a transparent copy of it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIText : MonoBehaviour,IReset {

	public Text TextObj;
	Color defCol;
	Color transparent;

	void Awake()
	{
		defCol = TextObj.color;
		transparent = TextObj.color;
		transparent.a = 0f;
	}
    /// <summary>
    /// Initializes the view.
    /// </summary>
    /// <param name="message">Message.</param>
    /// <param name="fontSize">Font size.</param>
    public void Initialize(string message, int fontSize=16, Color? c=null,bool isFadeToInvisible=false)
    {
		TextObj.text = message;
		TextObj.fontSize = fontSize;
		// A null colour falls back to the colour recorded in Awake.
		TextObj.color = c ?? defCol;
		gameObject.transform.localPosition = Vector3.zero;
		// The label rises 25 units over 1.5 s and fades over 2.5 s, then returns itself to the
		// pool.
		if (isFadeToInvisible) {
            
			LeanTween.moveLocalY (gameObject,25f, 1.5f);
			LeanTween.textColor(TextObj.rectTransform, transparent, 2.5f).setOnComplete(()=>{
				Singleton<GeneralPool>.Instance.returnItemToPool(gameObject);
			});
		}
  }
	public void ResetToDefaults()
	{
		TextObj.color = defCol;
	}
}
