/*
 * Shows a text message that fades out and drifts upward, then hands its object back to a shared
 * pool. Initialize sets the text and starts a fade and a move of equal length, and the fade's
 * completion returns the object. ResetToDefaults restores the color captured in Awake and clears
 * the text.
 */
using UnityEngine;

public class FXTextIndication : MonoBehaviour, IReset
{

	Color col;
	TextMesh text;
	Color tempCol;
	// Use this for initialization
	void Awake()
	{
		text = GetComponent<TextMesh>();
		col = text.color;
	}

	public void Initialize(string message, float lifetTime = 1.5f, int fontSize = 30, Color? color = null)
	{
        if (color == null) color = Color.white;
		text.text = message;
		text.fontSize = fontSize;
		text.color = color.Value;

		LeanTween.value(this.gameObject, SetTextAlpha,
			1, 0, lifetTime).setOnComplete(OnIndicationComplete);
		// The target keeps x, rises 0.5 units in y and sets z to 0.
		LeanTween.move(gameObject, new Vector3(transform.position.x,
			transform.position.y + 0.5f, 0), lifetTime);
	}


	public void Initialize(string message, Vector3 startPosWorldSpace, float lifetTime = 1.5f, int fontSize = 30,
                           Color? color = null)
	{
		gameObject.transform.position = startPosWorldSpace;
		Initialize(message, lifetTime, fontSize, color);
	}

	void SetTextAlpha(float alpha)
	{
		// Color is a struct, so it is copied, edited and assigned back to change only alpha.
		tempCol = text.color;
		tempCol.a = alpha;
		text.color = tempCol;
	}

	//deactivate itself and return to the pool
	void OnIndicationComplete()
	{
		Singleton<GeneralPool>.Instance.returnItemToPool(gameObject);
	}

	public void ResetToDefaults()
	{
		text.color = col;		
		text.text=string.Empty;
	}
}
