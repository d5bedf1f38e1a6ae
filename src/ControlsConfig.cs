/*
 * Four crop-control enums. Only CropActionType sets explicit numbers, starting at 1, so its
 * default value 0 names no member.
 */
using UnityEngine;

public enum ControlStackMode
{
	SingleInstance,
	AllowMultiple,
	Refill
}

public enum CropControlType
{
	Biological,
	Chemical,
	Cultural,
	Physical,
	Technological,
	PlantingMaterial
}

public enum CropControlSelectionMode
{
	None,
	Selection,
	Full,
	Radius,
	Instant
}

public enum CropActionType
{
	CropRotate = 1,
	RemoveSurvivalMethod_Seed = 2
}
