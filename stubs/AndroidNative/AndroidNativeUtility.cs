// Stand-in for Stan's Assets' AndroidNativeUtility: the rating page is opened as a URL.
using UnityEngine;

public static class AndroidNativeUtility
{
	public static void OpenAppRatingPage(string url)
	{
		Application.OpenURL(url);
	}
}
