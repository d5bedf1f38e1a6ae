/// <summary>
/// How an issue travels between plants.
/// </summary>
public enum TransmissionMethods
{
	None,
	Wind,
	Water,
	Soil,
	Insects,
	Seed,
	Contact
}
