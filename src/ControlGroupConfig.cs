/*
 * Declares two enums: CropControlGroupType, whose default zero value is None, followed by four
 * group kinds; and ControlFilterGroups, twenty-eight filter categories numbered from zero in
 * declaration order.
 */
using UnityEngine;

public enum CropControlGroupType
{
	None,
	TolerantSeed,
	SeedDressingsFungicide,
	SeedDressingsInsecticide,
	CropRotate
}

public enum ControlFilterGroups
{
	BeneficialFungi,
	BeneficialNematode,
	BeneficialParasitoid,
	BeneficialVirus,
	Botanicals,
	Biopesticides,
	Multisite,
	Carbamates,
	Organophosphates,
	Heteroaromatics,
	Phosphonates,
	Pyrethroids,
	Neonicotinoids,
	Phthalimides,
	Dicarboximides,
	CyanoacetamideOximes,
	DMIs,
	PAs,
	PPs,
	SDHIs,
	QoIs,
	MBCs,
	CAAs,
	Amines,
	Quinones,
	Inorganics,
	NonSystemic,
	Systemic
}
