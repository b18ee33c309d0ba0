/*
 * Base class for timed effects. While playing, Update advances currentTime by speed times game or
 * unscaled delta time, applies the wrap rule when the end is reached, and then calls OnPlaying.
 * Subclasses override OnPlay, OnPause and OnPlaying and read GetTime or GetDeltaTime. In Manual
 * mode time moves only through SetTime.
 */
using UnityEngine;

public class Effect : MonoBehaviour
{
	[HideInInspector]
	public float Duration;
	[HideInInspector]
	public bool PlayAtAwake;
	[HideInInspector]
	public WrapMode Wrap;
	[SerializeField, HideInInspector]
	private TimeUpdateMode timeUpdate;
	[HideInInspector]
	public TimeSamplingMethod TimeSampling;
	[SerializeField, HideInInspector]
	private AnimationCurve customSampleCurve;

	State currentState = State.Paused;
	float currentTime
	{
		get;
		set;
	}
	float speed = 1;

	public State CurrentState
	{
		get
		{
			return currentState;
		}
		protected set
		{
			currentState = value;
		}
	}
	public TimeUpdateMode TimeUpdate
	{
		get
		{
			return timeUpdate;
		}
		set
		{
			timeUpdate = value;
		}
	}
	public AnimationCurve CustomSampleCurve
	{
		get
		{
			// Created on demand as a linear 0-to-1 curve, so CustomCurve sampling with no curve
			// assigned gives the same times as Default.
			if (customSampleCurve == null)
			{
				customSampleCurve = AnimationCurve.Linear(0, 0, 1, 1);
			}
			return customSampleCurve;
		}
		set
		{
			// Assigning a curve also switches sampling to CustomCurve.
			if (TimeSampling != TimeSamplingMethod.CustomCurve)
			{
				TimeSampling = TimeSamplingMethod.CustomCurve;
			}
			customSampleCurve = value;
		}
	}

	void Awake()
	{
		if (PlayAtAwake)
		{
			Play();
		}
	}
	void Update()
	{
		switch (CurrentState)
		{
			case State.Playing:
				if (TimeUpdate != TimeUpdateMode.Manual)
				{
					switch (TimeUpdate)
					{
						case TimeUpdateMode.GameTime:
							currentTime += speed * Time.deltaTime;
							break;
						case TimeUpdateMode.UnscaledGameTime:
							currentTime += speed * Time.unscaledDeltaTime;
							break;
					}
					switch (Wrap)
					{
						case WrapMode.Hold:
							// Hold clamps to [0, Duration] and pauses at whichever end it reaches,
							// the start only when running backwards.
							currentTime = Mathf.Clamp(currentTime, 0, Duration);
							if (currentTime >= Duration)
							{
								Pause();
							}
							else if ((speed < 0) && (currentTime <= 0))
							{
								Pause();
							}
							break;
						case WrapMode.Loop:
							// Loop drops any overshoot: with Duration 2, a time of 2.03 becomes 0,
							// and a negative time when running backwards becomes Duration.
							if (currentTime > Duration)
							{
								currentTime = 0;
							}
							else if ((speed < 0) && (currentTime < 0))
							{
								currentTime = Duration;
							}
							break;
						case WrapMode.PingPong:
							// PingPong only reverses speed and does not clamp, so time can pass an
							// end by one frame before heading back; each end turns only the speed
							// that runs into it.
							if ((speed > 0) && (currentTime >= Duration))
							{
								speed = -speed;
							}
							else if ((speed < 0) && (currentTime <= 0))
							{
								speed = -speed;
							}
							break;
						case WrapMode.Reset:
							// Reset pauses and rewinds to 0; None has no case here, so time keeps
							// growing past Duration.
							if (currentTime >= Duration)
							{
								Pause();
								currentTime = 0;
							}
							break;
					}
				}
				OnPlaying();
				break;
		}
	}
	public void Play()
	{
		// Play restarts from 0 if the effect is already playing or stands at its end; otherwise it
		// resumes from the current time.
		if ((CurrentState == State.Playing) || (GetTime() == Duration))
		{
			SetTime(0);
		}
		CurrentState = State.Playing;
		OnPlay();
	}
	public void Play(float duration)
	{
		Duration = duration;
		Play();
	}

	public void Pause()
	{
		CurrentState = State.Paused;
		OnPause();
	}

	public void SetSpeed(float speed)
	{
		this.speed = speed;
	}

	public float GetSpeed()
	{
		return speed;
	}

	public float GetTime()
	{
		if (TimeSampling == TimeSamplingMethod.CustomCurve)
		{
			// Maps normalised progress through the curve and scales it back by Duration.
			return Duration * CustomSampleCurve.Evaluate(currentTime / Duration);
		}
		return currentTime;
	}

	public float GetDeltaTime()
	{
		float deltaTime;
		switch (timeUpdate)
		{
			case TimeUpdateMode.GameTime:
				deltaTime = Time.deltaTime;
				break;
			case TimeUpdateMode.UnscaledGameTime:
				deltaTime = Time.unscaledDeltaTime;
				break;
			case TimeUpdateMode.Manual:
				// Manual mode has no frame delta, so -1 is returned under Default sampling.
				deltaTime = -1;
				break;
			default:
				deltaTime = 0;
				break;
		}
		switch (TimeSampling)
		{
			case TimeSamplingMethod.Default:
				return deltaTime;
			case TimeSamplingMethod.CustomCurve:
				// The curve-sampled delta is the sampled time at the current time plus the raw delta,
				// less the sampled time now, both scaled back by Duration as GetTime does.
				return Duration * (CustomSampleCurve.Evaluate((currentTime + deltaTime) / Duration) - CustomSampleCurve.Evaluate(currentTime / Duration));
			default:
				return -1;
		}
	}
	public void SetTime(float time)
	{
		currentTime = time;
	}

	public virtual void OnPause()
	{
	}
	public virtual void OnPlay()
	{
	}
	public virtual void OnPlaying()
	{
	}

	public enum State
	{
		Playing,
		Paused
	}

	public enum TimeSamplingMethod
	{
		Default,
		CustomCurve
	}

	public enum TimeUpdateMode
	{
		GameTime,
		UnscaledGameTime,
		Manual
	}

	public enum WrapMode
	{
		Hold,
		Loop,
		PingPong,
		Reset,
		None
	}
}
