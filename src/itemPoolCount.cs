/*
 * Pairs a minimum and maximum count; the empty constructor leaves both zero.
 */
using UnityEngine;

public class itemPoolCount
{
	public int minCount;
	public int maxCount;

	public itemPoolCount(){}
	public itemPoolCount(int c,int cmax){
		minCount = c;
		maxCount = cmax;
	}
}
