// Stand-in for Stan's Assets' GooglePlayQuests: with no server there are no quests, so loading gives an empty list on a later frame; only the members Norlavia uses.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GooglePlayQuests : SA.Common.Pattern.Singleton<GooglePlayQuests>
{
	public event Action<GooglePlayResult> OnQuestsLoaded;

	readonly List<GP_Quest> quests = new List<GP_Quest>();

	public void LoadQuests(GP_QuestSortOrder sortOrder)
	{
		StartCoroutine(QuestsLoaded());
	}

	IEnumerator QuestsLoaded()
	{
		yield return null;
		OnQuestsLoaded?.Invoke(new GooglePlayResult(GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED));
	}

	public List<GP_Quest> GetQuests()
	{
		return quests;
	}

	public void ShowQuests()
	{
		Debug.Log("Google Play: quests UI");
	}
}

public class GP_Quest
{
	public string Name;
	public string Description;
	public GP_QuestState state;
}

public enum GP_QuestState
{
	STATE_UPCOMING,
	STATE_OPEN,
	STATE_ACCEPTED
}

public enum GP_QuestSortOrder
{
	SORT_BY_EXPIRING_SOON_FIRST
}
