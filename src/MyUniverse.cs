/// <summary>
/// Names the planets twice: each name in PlanetTagValues sits at the index equal to its Planets
/// value. Casting an Array.IndexOf result to Planets relies on both lists keeping the same order.
/// </summary>
public class MyUniverse
{
	public static string[] PlanetTagValues = new string[] {
		"Hestia",	//0
		"Eudora",	//1
		"Nereus",	//2
		"Nyx",	//3
		"Cronus",	//4
		"Titan",	//5
		"Neva",	//6
		"Gul",	//7
		"Midori",	//8
		"Theron",	//9
		"Kal",	//10
		"Kleon",	//11
		"Taj",	//12
		"Hypatos",	//13
		"Hades",	//14
		"Xenia",	//15
		"Solon"	//16
	};

	public enum Planets
	{
		Hestia,	//0
		Eudora,	//1
		Nereus,	//2
		Nyx,	//3
		Cronus,	//4
		Titan,	//5
		Neva,	//6
		Gul,	//7
		Midori,	//8
		Theron,	//9
		Kal,	//10
		Kleon,	//11
		Taj,	//12
		Hypatos,	//13
		Hades,	//14
		Xenia,	//15
		Solon	//16
	}
}
