/*
 * A ScriptableObject asset holding tunable numbers for the simulation, such as delays, monitor
 * radius, money limits and environment amounts, with inspector defaults set by the field
 * initializers.
 */
using UnityEngine;

public class SimulationSettings : ScriptableObject
{
	public float PreditorsEffectiveness = 0.8f;
	public float InitialEnvironmentPercent = 0.25f;
	public float EnvironmentToAddEachStage = 10;

	public float DelayAfterApplyAdvice = 1;
	public float Monitor_DelayBetweenTiles = 0.02f;
	public int Monitor_DelayEveryXTiles = 4;
	public float Monitor_SpotMonitorRadius = 2.5f;

	public float Growth_DelayBetweenTiles = 0.02f;
	public int BonusStartingInstancesMult = 2;

	public float MinimumMoney = 10;
	public float MaxMoneyBufferPercent = 1.1f;
	public int AmountOfMonitorToTriggerEvent = 25;



}
