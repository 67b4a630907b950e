/*
 * TagValues holds one string per enum member, matched by position: (int)name.Hard is 1, which
 * selects "Hard".
 */
using UnityEngine;

public class DifficultyLevel
{
	public static string[] TagValues =  new string[] {
	 		
	 											"Normal",	//0
												"Hard",	//1
												"Extreme"	//2
												};

	public enum name
	{
		Normal, //0
		Hard, //1
		Extreme, //2
	}
}
