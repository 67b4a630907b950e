// Stand-in for Stan's Assets' GooglePlayQuests: with no server the quests are those a caller holds; loading answers them on a later frame while connected, and fails with none while not; only the members Norlavia uses.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GooglePlayQuests : SA.Common.Pattern.Singleton<GooglePlayQuests>
{
	public event Action<GooglePlayResult> OnQuestsLoaded;

	readonly List<GP_Quest> held = new List<GP_Quest>();
	readonly List<GP_Quest> quests = new List<GP_Quest>();

	// Stand-in only: the quests the player's account holds.
	public void Hold(params GP_Quest[] given)
	{
		held.AddRange(given);
	}

	public void LoadQuests(GP_QuestSortOrder sortOrder)
	{
		StartCoroutine(QuestsLoaded());
	}

	IEnumerator QuestsLoaded()
	{
		yield return null;
		bool connected = GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED;
		quests.Clear();
		if (connected) quests.AddRange(held);
		OnQuestsLoaded?.Invoke(new GooglePlayResult(connected));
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
	STATE_COMPLETED,
	STATE_ACCEPTED
}

public enum GP_QuestSortOrder
{
	SORT_BY_EXPIRING_SOON_FIRST
}
