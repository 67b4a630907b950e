/*
 * Pooled scrolling info popup. Initialize fills in the heading and body, joining list entries with
 * blank lines, and scrolls to the top. CloseInfo runs the optional close callback and returns the
 * object to GeneralPool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIGenericInfo : MonoBehaviour {

	public Text InfoText;
	public Text HeadingText;
	public ScrollRect scroll;

	System.Action callback;

	public void Initialize(string headingText, string RichText)
	{
		HeadingText.text = headingText;
		InfoText.text = RichText;
		StartCoroutine (ScrollBackUp ());
	}

	public void Initialize(string headingText, List<string> strings, System.Action closeCallback = null)
	{
		string RichText = string.Join ("\n\n", strings.ToArray ());
		HeadingText.text = headingText;
		InfoText.text = RichText;
		callback = closeCallback;

		StartCoroutine (ScrollBackUp ());
	}

	/// <summary>
	/// Waits one frame so the new text is laid out before the view jumps to the top (1 is the top
	/// of a vertical ScrollRect).
	/// </summary>
	IEnumerator ScrollBackUp()
	{
		yield return null;
		scroll.verticalNormalizedPosition = 1f;
	}

	public void CloseInfo()
	{
		if (callback != null)
			callback ();
		// Cleared so that a later reuse through the two-string Initialize, which leaves callback
		// untouched, cannot run it again.
		callback = null;
		Singleton<GeneralPool>.Instance.returnItemToPool (gameObject);
	}

}
