/*
 * On enable, shows or hides the hat depending on whether the local date lies in a holiday window
 * that crosses the new year.
 */
using UnityEngine;

public class UIChristmasOfferChecker : MonoBehaviour {

	public GameObject ChristmasHat;
	void OnEnable()
	{
		CheckForRange ();
	}


	/// for Christmas offer.. checks for range Dec 24 - 7 Jan
	void CheckForRange()
	{
		System.DateTime currTime = System.DateTime.Now;
		int year = 0;
		if (currTime.Month == 12)
			year = currTime.Year;
		else if (currTime.Month == 1)
			year = currTime.Year-1;

		// Outside December and January the year stays 0, so the hat is left unchanged.
		if (year != 0) {
			System.DateTime min = new System.DateTime(year,12,24);
			System.DateTime max = new System.DateTime(year+1,1, 7);
			if(currTime >= min && currTime.Date <= max)
			{
				ChristmasHat.SetActive(true);
			}
			else
			{
				ChristmasHat.SetActive(false);
			}
		}
	}
}
