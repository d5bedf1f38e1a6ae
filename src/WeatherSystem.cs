using UnityEngine;

/// <summary>
/// 
/// This weather systems how we handle transitions between each weathers or events.
/// 
/// To keep things simple we can set a weather to a weather "state"
/// Since real weather is always inconsistened and does not actually switch between rain and
/// clear, we can achieve this by "tweening" the pressure value.
/// 
/// How this works:
/// 
/// -We have TargetWeather which represents the weather at the moment. We can lerp between different weather states
/// 	in a more interesting way to tween between them.
/// </summary>
public class WeatherSystem : MonoBehaviour
{

	public RainPlane RainSystem;

	public RainSplashes RainSplashes;

	public WeatherData TargetWeather;

	public bool Simulate;
	//determines whether or not we are simulating weather transitions

	public float TransitionSpeed = 1f;
	//speed of switch

	public float Rain;

	public WeatherData ClearWeather;
	//way to start or default to clear weather

	void Awake ()
	{

	}

	/// <summary>
	/// Rain is an exponential approach toward the target; dt is not clamped, so a long frame at
	/// high speed can overshoot past the target.
	/// </summary>
	void Update ()
	{
		float dt = Time.deltaTime * TransitionSpeed;
		if (Simulate) {
			Rain = Mathf.Lerp (Rain, TargetWeather.Rain, dt);
		}

		RainSystem.SetRain (Rain);
		// Splashes are switched off under light rain so a fading value does not leave them
		// running.
		RainSplashes.enabled = Rain > 0.1f;
	}
		

	public void RandomWeather ()
	{
		//choose a random weather and make it the "TargetWeather"
		WeatherData[] weathers = Resources.LoadAll<WeatherData> ("WeatherData");
		// Random.Range with integers excludes the upper bound, so every loaded entry can be
		// picked.
		int randomIndex = Random.Range (0, weathers.Length);
		TargetWeather = weathers [randomIndex];
	}

	public void PlayWeatherEffect (WeatherData weatherData)
	{
		if (weatherData.SFX != null) {
			weatherData.SFX.Play ();
		}
		TargetWeather = weatherData;
	}

	public void ClearWeatherEffect ()
	{
		TargetWeather = ClearWeather;
	}
}
