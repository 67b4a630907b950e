/*
 * Reveals a list of styled sentences one at a time, each on a text object taken from a shared
 * pool, parented under a container and faded in. Initialize starts a coroutine that shows a
 * sentence and then waits its fadeTime. ResetToDefaults stops that coroutine and returns every
 * recorded object to the pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public interface IReset
{
	void ResetToDefaults();
}


[System.Serializable]
public class UIAutoTextStyle
{
	public string text;
	public TextAnchor alignment;
	public Color textColor = Color.white;
	public int fadeTime = 2;
    public int fontSize = 26;
        
}

public class UIAutoType : MonoBehaviour, IReset {


	public enum TypeStyle
	{
		FadeSentences,
		TypeEveryLetter
	}

	public string infoID;
	public TypeStyle style;
	public GameObject SentencesContainer;
	public List<UIAutoTextStyle> sentences;
    public int fontSize = 24;
    /// pool vars
    List<GameObject> textList = new List<GameObject>();
	public void Initialize()
	{
		if (style == TypeStyle.FadeSentences) {
			StartCoroutine(StartFadingParas());
		}
	}
	
	
	IEnumerator StartFadingParas()
	{
		foreach (UIAutoTextStyle p in sentences) {
			FadeInSentence(p);
			// The gap is the sentence's fadeTime, not the 2-second fade, so a fadeTime of 1 starts
			// the next sentence mid-fade.
			yield return new WaitForSeconds(p.fadeTime);
		}
	}
	
	void FadeInSentence(UIAutoTextStyle ts)
	{
		GameObject g = Singleton<GeneralPool>.Instance.getItemFromPool (Tags.GameTags.UI, "UIText");
        textList.Add(g);
        Text t = g.GetComponent<Text>();
        t.horizontalOverflow = HorizontalWrapMode.Wrap;
        t.fontSize = ts.fontSize;
        t.color = ts.textColor;
        // Keeps the style's RGB but zeroes alpha, so the tween below only raises opacity from 0 to
        // 1 over a fixed 2 seconds.
        t.color = new Color(t.color.r, t.color.g, t.color.b, 0f);
        t.text = ts.text;
        t.alignment = ts.alignment;
        g.transform.SetParent(SentencesContainer.transform);
        g.transform.localScale = Vector3.one;
		LeanTween.value (gameObject,((float val)=>{
			Color c=t.color;
			c.a=val;
			t.color=c;
		}),0f,1f,2f);
	}

    public void ResetToDefaults()
    {
        StopAllCoroutines();
        for (int i = 0; i < textList.Count; i++)
        {
            Singleton<GeneralPool>.Instance.returnItemToPool(textList[i]);
        }
        textList.Clear();
    }
}
