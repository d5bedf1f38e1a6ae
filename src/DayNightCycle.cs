/*
 * Drives a light, the ambient lighting and a background gradient from a clock that runs from 0 to
 * 2400, using keyframes from Data. Each frame Update eases the weather tint, tint amount and sun
 * intensity offset toward the current world's target weather. Then, unless a tween is running, it
 * advances the clock (when FixedTime is off), wraps it and applies it through SetTimeOfDay.
 * TweenToNextDay takes over the clock while its tweening flag is set, so Update's own advance and
 * apply pause until the tween ends.
 */
using UnityEngine;
using System.Collections;

public class DayNightCycle : MonoBehaviour
{
    [SerializeField] private TimeOfDayData Data;

    [Range(0, 2400)]
    public float CurrentTime = 1200;
    /// <summary>
    /// Clock units added per real second when FixedTime is false; Speed 100 runs a full 2400 cycle
    /// in 24 seconds.
    /// </summary>
    public float Speed = 1;
    public float DayCycleRealTime = 3;
    public bool FixedTime = true;
    /// <summary>
    /// These four map the clock to the sun's pitch in SetTimeOfDay; with the defaults the pitch is
    /// 165 at time 600, 90 at 1200 and 15 at 1800.
    /// </summary>
    public float DaySunAngleRange = 150;
    public float DaySunAngleOffset = 15;
    public float DaySunTimeRange = 1200;
    public float DaySunTimeOffset = -600;

    private Light sunLight;

    public Color WeatherAmbientTint = Color.white;
    public float WeatherAmbientTintAmount = 0;
    public float WeatherSunIntensityAdjust = 0;

    public float SunYRotation = 315;

    private float startTweenTime;
    private bool tweening = false;
    private float tweenStart;
    private float tweenTarget;    

    void Awake()
    {
        // SetTimeOfDay writes to this light, so the object must have a Light.
        sunLight = GetComponent<Light>();
    }

    void Update()
    {
        if( WorldsManager.Instance == null || WorldsManager.Instance.CurrentWorld == null )
        {
            return;
        }

        float dt = Time.deltaTime;
        WeatherSystem wsys = WorldsManager.Instance.CurrentWorld.Weather;
        // Each lerp closes dt * TransitionSpeed of the remaining gap; dt 0.02 with speed 5 closes
        // 10% per frame, and a fraction of 1 or more snaps because Mathf.Lerp clamps t.
        WeatherAmbientTint = Color.Lerp( WeatherAmbientTint, wsys.TargetWeather.AmbientTint, dt * wsys.TransitionSpeed );
        WeatherAmbientTintAmount = Mathf.Lerp( WeatherAmbientTintAmount, wsys.TargetWeather.AmbientTintAmount, dt * wsys.TransitionSpeed );
        WeatherSunIntensityAdjust = Mathf.Lerp( WeatherSunIntensityAdjust, wsys.TargetWeather.SunIntensityAdjust, dt * wsys.TransitionSpeed );


        if ( !tweening )
        {
            if( !FixedTime )
            {
                CurrentTime += Speed * Time.deltaTime;
            }
        
            // One subtraction also handles the 3600 a finished tween leaves behind: 3600 becomes
            // 1200.
            if (CurrentTime > 2400)
            {
                CurrentTime -= 2400;
            }

            SetTimeOfDay(CurrentTime);
        }
    }

    public IEnumerator TweenToNextDay()
    {
        // The lerp always runs upward to 3600, so a start of 1200 runs a full 2400 cycle and lands
        // on 1200 after wrapping.
        CurrentTime %= 3600;

        startTweenTime = Time.time;
        tweenStart = CurrentTime;
        tweenTarget = 3600;

        tweening = true;
        while( tweening )
        {

            // Once the elapsed fraction passes 1 it is held at 1 and the flag clears, so the last
            // step lands exactly on 3600.
            float timeDif = ( Time.time - startTweenTime ) / DayCycleRealTime;
            if( timeDif > 1)
            {
                timeDif = 1;
                tweening = false;
            }
            CurrentTime = Mathf.Lerp( tweenStart, tweenTarget, timeDif );
            SetTimeOfDay( CurrentTime );

            yield return null;
        }
    }

    /// <summary>
    /// Finds the surrounding keyframes and lerps between them; a pair wrapping past 2400 is
    /// measured across midnight, e.g. 2200 to 200 spans 400.
    /// </summary>
    private void SetTimeOfDay(float time)
    {
        time %= 2400;

        TimeOfDayData.KeyFrame beginFrame, endFrame;
        Data.GetKeyFrames(time, out beginFrame, out endFrame);

        // Negative only when the keyframe pair spans midnight; begin 2200 at time 100 gives -2100,
        // corrected to 300.
        float timeDif = time - beginFrame.Time;
        if (timeDif < 0)
        {
            timeDif += 2400;
        }
        float totalTime;
        if(endFrame.Time < beginFrame.Time)
        {
            totalTime = 2400 - beginFrame.Time + endFrame.Time;
        }
        else
        {
            totalTime = endFrame.Time - beginFrame.Time;
        }

        // Both frames at the same time would divide by zero below, so the lighting is left
        // unchanged for this call.
        if (totalTime == 0)
        {
            return;
        }

        float t = timeDif / totalTime;

        float intensity = Mathf.Lerp(beginFrame.SunIntensity, endFrame.SunIntensity, t);
        float ambient = Mathf.Lerp(beginFrame.AmbientIntensity, endFrame.AmbientIntensity, t);
        Color sunColor = Color.Lerp(beginFrame.SunColor, endFrame.SunColor, t); 
        Color ambientTint = Color.Lerp(beginFrame.AmbientTint, endFrame.AmbientTint, t);
        float dayBrightness = Mathf.Lerp( beginFrame.Brightness, endFrame.Brightness, t );

        sunLight.color = sunColor;
        sunLight.intensity = intensity + WeatherSunIntensityAdjust;
        RenderSettings.ambientIntensity = ambient;
        RenderSettings.ambientLight = Color.Lerp(ambientTint, WeatherAmbientTint, WeatherAmbientTintAmount);

        BackgroundGradient.Instance.Tint = WeatherAmbientTint;
        BackgroundGradient.Instance.TintAmount = WeatherAmbientTintAmount;
        BackgroundGradient.Instance.Brightness = dayBrightness;


        // Capped at 180, then flipped; at 1200 with defaults (600 / 1200) * 150 + 15 = 90, and 180
        // - 90 = 90.
        float rotationT = Mathf.Min( 180, ( ( time + DaySunTimeOffset ) / DaySunTimeRange ) * DaySunAngleRange + DaySunAngleOffset );
        rotationT = 180-rotationT;
        transform.rotation = Quaternion.Euler( rotationT  , SunYRotation, 0);
    }
}
