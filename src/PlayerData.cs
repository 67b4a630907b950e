/*
 * Stores player experience, which starts at 450 and is exposed read-only; no code here changes it
 * after construction.
 */
using UnityEngine;



public class PlayerData {

	#region Fields

	private int playerXP = 450;



	#endregion

	public PlayerData() {

	}


	#region Properties

	public int PlayerXP { get { return playerXP; } }

	#endregion

	#region Methods

	#endregion

}
