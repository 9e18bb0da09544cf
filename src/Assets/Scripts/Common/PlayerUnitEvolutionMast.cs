/*
 * Rows linking a player unit to the unit it evolves into.
 */
using System.Collections.Generic;

[System.Serializable]
public class PlayerUnitEvolutionMast
{
	public int currPlayerUnitID;
	public int nextPlayerUnitID;
}

[System.Serializable]
public class PlayerUnitEvolutionMastContainer
{
	public List<PlayerUnitEvolutionMast> item;
}
