/*
 * Binding context for one weather entry. It holds the WeatherData given at construction, exposes
 * its icons read-only, and offers a bindable Alpha value that is set from outside.
 */
using Slash.Unity.DataBind.Core.Data;
using UnityEngine;

public class WeatherItemContext : Context
{

	private WeatherData weather;

	private Property<float> alphaProperty = new Property<float> ();

	public WeatherItemContext (WeatherData info)
	{
		weather = info;
	}

	public float Alpha {
		get {
			return alphaProperty.Value;
		}
		set {
			alphaProperty.Value = value;
		}
	}

	public WeatherData Weather {
		get {
			return weather;
		}
	}

	public Sprite TempIcon {
		get {
			return weather.TempIcon;
		}
	}

	public Sprite WeatherIcon {
		get {
			return weather.WeatherIcon;
		}
	}
}
