/*
 * Wraps a RegionInfo asset as a binding context that exposes the region's name, icon and targets,
 * along with selection, lock and completion flags. It also keeps a rolling weather forecast of
 * random WeatherData assets. PopulateWeather fills the forecast with three entries, and
 * NextWeather drops the head and appends a fresh one, so the length stays at three. Each change
 * reassigns alpha values so the first entry is opaque and later ones fade. CurrentWeather reads
 * the head of the list, or null when it is empty.
 */
using UnityEngine;
using SimpleJSON;
using DalnoNor.Framework.Localization;
using Slash.Unity.DataBind.Core.Data;

public class RegionInfoContext:Context, ISelectableContext
{
	const int MAX_WEATHER_FORCAST = 3;

	RegionInfo regionInfo;
	public LevelInfoContext Level;
	/// <summary>
	/// Only stored here; this file never reads it.
	/// </summary>
	public int PreviousRegionId; // The previous region that indicated if it was passed or not

	// Status
	Collection<WeatherItemContext> weatherForecast = new Collection<WeatherItemContext>();

	private readonly Property<bool> selectedProperty = new Property<bool>();
	private readonly Property<bool> isLockedProperty = new Property<bool>();
	private readonly Property<bool> isCompleteProperty = new Property<bool>();

	public RegionInfoContext(RegionInfo info)
	{
		this.regionInfo = info;
	}
	
	#region Databound properties

	public bool CanToggleHints => this.regionInfo.CanToggleHints;

	public bool Selected
	{
		get { return this.selectedProperty.Value; }
		set { this.selectedProperty.Value = value; }
	}

	public bool IsLocked 
	{ 
		get 
		{
			// ForceUnlockAll overrides the stored value so the region reads as unlocked, but the
			// setter still records the real flag for when the override is off.
			if (GameManager.Instance.ForceUnlockAll)
				return false;
	
			return this.isLockedProperty.Value; 
		}

		set { 
			this.isLockedProperty.Value = value; 
		}
	}

	public bool IsComplete 
	{ 
		get 
		{
			// Under ForceUnlockAll every region also reports complete, whatever was stored.
			if (GameManager.Instance.ForceUnlockAll)
				return true;
				
			return this.isCompleteProperty.Value; 
		}

		set { 
			this.isCompleteProperty.Value = value; 
		}
	}


	public RegionInfo RegionInfo { get { return this.regionInfo; } }
	public string Name { get { return this.regionInfo.Name; } }
	public UnityEngine.Sprite Icon { get { return this.regionInfo.Icon; } }
	public float TargetMoney { get { return this.regionInfo.TargetMoney; } }
	public float TargetYield { get { return this.regionInfo.TargetYield; } }
	public float TargetEnvironment { get { return this.regionInfo.TargetEnvironment; } }
	public Collection<WeatherItemContext> WeatherForecast
	{
		get { return this.weatherForecast; }	
		set { this.weatherForecast = value; }
	}

	public WeatherData CurrentWeather {
		get {
			if (this.weatherForecast.Count == 0)
				return null;

			return this.weatherForecast[0].Weather;
		}
	}
	#endregion

	#region Methods

	/// <summary>
	/// The head entry gets alpha 1 and the rest step down from 0.6 by 0.6 divided by the count.
	/// </summary>
	public void UpdateWeatherAlpha()
	{
		float maxAlpha = 0.6f;
		// With three entries the decrement is 0.2, giving alphas 1, 0.6 and 0.4. With an empty
		// list the float division yields infinity, but the loop body never runs.
		float alphaDecrement = maxAlpha / (weatherForecast.Count);

		for (int i = 0; i < weatherForecast.Count; i++)
		{
			if (i == 0)
				weatherForecast[i].Alpha = 1f;
			else
			{
				weatherForecast[i].Alpha = maxAlpha;
				maxAlpha -= alphaDecrement;
			}
		}
	}

	public void PopulateWeather()
	{
		// Clearing first means repeated calls replace the forecast instead of growing it.
		this.WeatherForecast.Clear();

		for (int i=0; i<MAX_WEATHER_FORCAST; i++)
		{
			AddRandomWeather();
		}

		UpdateWeatherAlpha();
	}

	private void AddRandomWeather()
	{
		// Assets are reloaded from the Resources "WeatherData" folder on every call, so the folder
		// must hold at least one WeatherData. The integer Random.Range excludes its upper bound,
		// which keeps index within 0 to Length minus 1.
		var weatherDataItems = Resources.LoadAll<WeatherData>("WeatherData");
		int index = Random.Range(0, weatherDataItems.Length);
		WeatherData weather = weatherDataItems[index];
		this.WeatherForecast.Add(new WeatherItemContext(weather));

		UpdateWeatherAlpha();
	}

	public void NextWeather()
	{
		// Needs a non-empty forecast, so PopulateWeather must have run first. Removing one and
		// adding one keeps the count unchanged.
		this.weatherForecast.RemoveAt(0);

		AddRandomWeather();
	}

	#endregion

}
