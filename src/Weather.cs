/*
 * Defines the weather categories and a WeatherData asset that pairs them with chance, rain,
 * lighting adjustments, icons and a sound. It also adds extensions that turn each category enum
 * into localized text.
 */
using UnityEngine;
using System;
using DalnoNor.Framework.Localization;

public enum WeatherType { None, Layered, Cloudy, Partial, Overcast, Any, Wind, };
public enum WeatherMoisture { None, Dry, Wet, Anywhere };
public enum WeatherTemp { None, Hot, Cold, Any };

public class WeatherData : ScriptableObject {
	public WeatherType WeatherType = WeatherType.None;
	public WeatherMoisture Moisture = WeatherMoisture.None;
	public WeatherTemp Temp = WeatherTemp.None;
	public float Chance;
	public float Rain;
	public float AmbientTintAmount;
	public float SunIntensityAdjust;
	public Color AmbientTint = Color.white;
	public Sprite WeatherIcon;
	public Sprite TempIcon;
	public SoundResource SFX;
}

/// <summary>
/// Each extension builds its key the same way: a prefix per enum, a dot, then the invariant
/// upper-cased member name, so WeatherTemp.Hot gives WEATHER_TEMP.HOT; ToUpperInvariant keeps the
/// keys the same under any current culture.
/// </summary>
public static class WeatherTypeExtensions {
    public static string ToLocString (this WeatherType e) {
        return LocalizationManager.Get ().GetString ("WEATHER_TYPE." + e.ToString().ToUpperInvariant(), null);
    }
}

public static class WeatherTempExtensions {
    public static string ToLocString (this WeatherTemp e) {
        return LocalizationManager.Get ().GetString ("WEATHER_TEMP." + e.ToString().ToUpperInvariant(), null);
    }
}

public static class WeatherMoistureExtensions {
    public static string ToLocString (this WeatherMoisture e) {
        return LocalizationManager.Get ().GetString ("WEATHER_MOISTURE." + e.ToString().ToUpperInvariant(), null);
    }
}
