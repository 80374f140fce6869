/*
 * Chooses and persists graphics quality (shadow type and shader level) for the blackjack scene,
 * measuring frame times on the device when no usable choice is stored. Init reads both settings
 * through the cached, PlayerPrefs-backed properties and, if either is UNKNOWN, runs
 * BeginBenchmarkRoutine. That routine drives one or more BenchmarkProcess runs, each of which
 * plays a short dealer animation and times frames. It writes its pick into the shared static
 * m_BenchmarkResult. Init then pushes the pick back through the property setters, which store it
 * and apply it to the shadow system and GameSettings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlackjackGameSettings
{
	/// <summary>
	/// One candidate or measured configuration; Value and Raw are frame times in seconds, filled in
	/// by BenchmarkProcess.
	/// </summary>
	public class BenchmarkResult
	{
		public float Proportion;
		public ShadowLevelType ShadowType;
		public ShaderLevelType ShaderLevel;
		public float Value;
		public float Raw;

		/// <summary>
		/// A result counts as usable only when both halves are known; Init uses this to decide
		/// whether a benchmark is needed.
		/// </summary>
		public bool IsValid
		{
			get { return ShadowType != ShadowLevelType.UNKNOWN && ShaderLevel != ShaderLevelType.UNKNOWN; }
		}

		public BenchmarkResult(ShadowLevelType _ShadowType, ShaderLevelType _ShaderLevel)
		{
			ShadowType = _ShadowType;
			ShaderLevel = _ShaderLevel;
		}

		public BenchmarkResult()
		{
			ShadowType = ShadowLevelType.UNKNOWN;
			ShaderLevel = ShaderLevelType.UNKNOWN;
		}
	}

	/// <summary>
	/// Null means not yet read; the getters fill these lazily so PlayerPrefs is read at most once
	/// per run.
	/// </summary>
	private static ShadowLevelType? m_ShadowType = null;
	private static ShaderLevelType? m_ShaderLevel = null;
	private static BenchmarkResult m_BenchmarkResult;

	/// <summary>
	/// The device identifier is appended, so a stored choice only applies to the device that
	/// produced it.
	/// </summary>
	private static string SHADOW_TYPE_KEY
	{
		get { return "BLACJKACK_SHADOW_TYPE" + SystemInfo.deviceUniqueIdentifier; }
	}

	private static string SHADER_LEVEL_KEY
	{
		get { return "BLACKJACK_SHADER_LEVEL" + SystemInfo.deviceUniqueIdentifier; }
	}

	/// <summary>
	/// We take this variable from static memory or Player Prefs.
	/// </summary>
	private static ShadowLevelType ShadowType
	{
		get
		{
			// The try covers the prefs read and the case-insensitive Enum.Parse; an unparseable
			// stored string yields UNKNOWN and so triggers a benchmark.
			if (m_ShadowType == null)
			{
				try
				{
					// On devices without shadow support the prefs are not read and NO_SHADOW is
					// used directly.
					if (ShadowSystem.IsSupport)
					{
						m_ShadowType =
							(ShadowLevelType)
							Enum.Parse(typeof (ShadowLevelType),
								PlayerPrefsController.GetString(SHADOW_TYPE_KEY, ShadowLevelType.UNKNOWN.ToString()), true);
					}
					else
					{
						m_ShadowType = ShadowLevelType.NO_SHADOW;
					}
				}
				catch (Exception)
				{
					m_ShadowType = ShadowLevelType.UNKNOWN;
				}
			}

			return (ShadowLevelType) m_ShadowType;
		}
		/// <summary>
		/// We set this variable to static memory, Player Prefs and Shadow System. We need this setter because we 
		/// have two subsystems: Shadow System(short/soft/etc shadows) and Quality Settings(shadow type).
		/// </summary>
		set
		{
			m_ShadowType = value;
			PlayerPrefsController.SetString(SHADOW_TYPE_KEY, m_ShadowType.ToString());

			// The shadow system may not exist yet; the value is still cached and stored so it can
			// be picked up later.
			if (ShadowSystem.instance != null)
			{
				ShadowSystem.instance.Shadows = (ShadowLevelType) m_ShadowType;
			}

			Print.Log("ShadowType: " + m_ShadowType);
		}
	}

    private static ShaderLevelType ShaderLevel
    {
		get
		{
			if (m_ShaderLevel == null)
			{
				// With no stored value the fallback int.MaxValue is cast straight to the enum.
				m_ShaderLevel = (ShaderLevelType) PlayerPrefsController.GetInt(SHADER_LEVEL_KEY, int.MaxValue);
			}

			return (ShaderLevelType) m_ShaderLevel;
		}
		set
		{
			m_ShaderLevel = value;
			PlayerPrefsController.SetInt(SHADER_LEVEL_KEY, (int) m_ShaderLevel);
			GameSettings.ShaderLevel = (ShaderLevelType) m_ShaderLevel;

            Print.Log("ShaderLevel: " + m_ShaderLevel);
		}
    }

    /// <summary>
    /// If we didn't perform benchmark, we start him. 
    /// </summary>
    public static IEnumerator Init(Blackjack _Blackjack)
	{
		// Reading the two properties here loads any stored choice; the setters below then persist
		// whatever was chosen, so a later launch with valid stored values skips the benchmark.
		m_BenchmarkResult = new BenchmarkResult(ShadowType, ShaderLevel);

		if (!m_BenchmarkResult.IsValid)
		{
			// BeginBenchmarkRoutine replaces m_BenchmarkResult, so the assignments below must run
			// after it finishes.
			yield return _Blackjack.StartCoroutine(BeginBenchmarkRoutine(_Blackjack));
		}

		//после выполнения бенчмарка или загрузки настоек, которые были загружены из PlayerPrefs  или дефалтные, 
		//мы выставляем соответветствующие значения из переменных m_ShaderLevel и m_ShadowType.
		ShadowType = m_BenchmarkResult.ShadowType;
		ShaderLevel = m_BenchmarkResult.ShaderLevel;
	}

	/// <summary>
	/// Benchmark system. It's a coroutine that make analyzing the playing cards. 
	/// </summary>
	private static IEnumerator BenchmarkProcess(Blackjack _Blackjack, BenchmarkResult _Result)
	{
        // Measurement window in seconds; also sizes the sample list at about 60 frames per second.
        float benchmarkLength = 5;

        // Settings are applied directly, not through the setters, so a candidate is never saved
        // unless Init later picks it.
        ShadowSystem.instance.Shadows = _Result.ShadowType;
        GameSettings.ShaderLevel = _Result.ShaderLevel;

        _Blackjack.GUICamera.ShowPlace(0, true);

		// Four cards are prefetched and all four are handed back at the end, though only three are
		// dealt.
		List<Card> cards = new List<Card>
		{
			(_Blackjack.DealerAnimator as BlackjackRealDealerAnimator).PrefetchCard(CardValue.Ace, CardSuite.Clubs),
			(_Blackjack.DealerAnimator as BlackjackRealDealerAnimator).PrefetchCard(CardValue.Ace, CardSuite.Clubs),
			(_Blackjack.DealerAnimator as BlackjackRealDealerAnimator).PrefetchCard(CardValue.Ace, CardSuite.Clubs),
			(_Blackjack.DealerAnimator as BlackjackRealDealerAnimator).PrefetchCard(CardValue.Ace, CardSuite.Clubs),
		};

        // Each dealer step starts the next from its completion callback, giving a chained
        // point-and-hit animation as the load to measure.
        _Blackjack.Dealer.PointHand(new BlackjackBaseDealerAnimator.HandDescriptor(0, 0, new int[1]), false, false, () =>
        {
            _Blackjack.Dealer.Hit(new BlackjackBaseDealerAnimator.HandDescriptor(0, 0, new int[1]), 2, cards[0], false, false, () =>
            {
                _Blackjack.Dealer.PointHand(new BlackjackBaseDealerAnimator.HandDescriptor(0, 0, new int[1]), false, false, () =>
                {
                    _Blackjack.Dealer.Hit(new BlackjackBaseDealerAnimator.HandDescriptor(0, 0, new int[1]), 3, cards[1], false, false, () =>
                    {
                        _Blackjack.Dealer.PointHand(new BlackjackBaseDealerAnimator.HandDescriptor(0, 0, new int[1]), false, false, () =>
                        {
                            _Blackjack.Dealer.Hit(new BlackjackBaseDealerAnimator.HandDescriptor(0, 0, new int[1]), 4, cards[2], false, false, () =>
                            {
                            });
                        });
                    });
                });
            });
        });

        float startTime = Time.realtimeSinceStartup;
        float prevTime = Time.realtimeSinceStartup;
        float totalFrameTime = 0f;
        List<float> values = new List<float>((int) (benchmarkLength * 60f));
        while (true)
        {
            yield return null;
            float elapsedTime = Time.realtimeSinceStartup - startTime;
            float frameTime = Time.realtimeSinceStartup - prevTime;

            // Samples are kept sorted ascending by insertion: faster than the first goes to the
            // front, at least the last goes to the end, otherwise before the first larger value.
            if (values.Count == 0 || frameTime < values[0]) values.Insert(0, frameTime);
            else if (frameTime >= values[values.Count - 1]) values.Add(frameTime);
            else
            {
                for(int i = 0; i < values.Count; i++)
                    if (frameTime < values[i])
                    {
                        values.Insert(i, frameTime);
                        break;
                    }
            }

            totalFrameTime += frameTime;

            // From halfway on the camera switches to spectating, so the second half measures a
            // different view.
            if (elapsedTime > 0.5f * benchmarkLength)
            {
                _Blackjack.GUICamera.Spectate();
            }

            prevTime = Time.realtimeSinceStartup;

            if (elapsedTime > benchmarkLength)
            {
                // Raw is the plain mean frame time; Value is the trimmed mean from GetMiddle.
                _Result.Raw = totalFrameTime/values.Count;
                _Result.Value = GetMiddle(values);

                foreach(Card c in cards)
                    (_Blackjack.DealerAnimator as BlackjackRealDealerAnimator).UtilizeCard(c);
                // Cards are returned and the dealer animator reset so the next run or real game
                // starts clean.
                _Blackjack.DealerAnimator.HardReset();
                yield break;
            }
        }
    }

	/// <summary>
	/// Averages the sorted samples after dropping the slowest 5%; e.g. 300 samples give k = 15, so
	/// the 285 fastest are averaged. Empty input returns 0.
	/// </summary>
	private static float GetMiddle(List<float> _Values)
	{
		if (_Values.Count == 0)
			return 0f;

		float value = 0f;
		foreach (float v in _Values)
		{
			value += v;
		}

		int k = Mathf.RoundToInt(_Values.Count * 0.05f);
		for (int i = _Values.Count - k; i < _Values.Count; i++)
		{
			value -= _Values[i];
		}

		return value/(_Values.Count - k);
	}

	private static IEnumerator BeginBenchmarkRoutine(Blackjack _Blackjack)
    {
        UIBlurredLoader.Text = Language.Get("TEST_GRAPHICS");

		// Frame-time threshold in seconds (50 fps); a configuration is acceptable when its
		// measured Value is below it.
		float edge = 0.02f;

		// Unknown shadow type: measure the richest and the plainest settings, then estimate the
		// ones in between.
		if (m_BenchmarkResult.ShadowType == ShadowLevelType.UNKNOWN)
		{
			BenchmarkResult best = new BenchmarkResult(ShadowLevelType.SOFT_SHADOWS_8, ShaderLevelType.HIGH);
			yield return _Blackjack.StartCoroutine(BenchmarkProcess(_Blackjack, best));

			if (best.Value < edge)
			{
				m_BenchmarkResult = best;
				yield break;
			}

			BenchmarkResult worst = new BenchmarkResult(ShadowLevelType.NO_SHADOW, ShaderLevelType.HIGH);
			yield return _Blackjack.StartCoroutine(BenchmarkProcess(_Blackjack, worst));

			// If even no shadows at high shaders is too slow, the shader level drops to LOW
			// without a further measurement.
			if (worst.Value > edge)
			{
				m_BenchmarkResult = new BenchmarkResult(ShadowLevelType.NO_SHADOW, ShaderLevelType.LOW);
				yield break;
			}
			
			// Keys are fractions of the best-minus-worst gap used to estimate untested settings,
			// trying the richer setting first.
			Dictionary<float, BenchmarkResult> distribution = new Dictionary<float, BenchmarkResult>();

			if (AppConfig.IS_HD)
			{
				distribution.Add(0.75f, new BenchmarkResult(ShadowLevelType.SOFT_SHADOWS_4, ShaderLevelType.HIGH));
				distribution.Add(0.65f, new BenchmarkResult(ShadowLevelType.HARD_SHADOWS, ShaderLevelType.HIGH));
			}
			else
			{
				distribution.Add(0.60f, new BenchmarkResult(ShadowLevelType.SOFT_SHADOWS_4, ShaderLevelType.HIGH));
				distribution.Add(0.35f, new BenchmarkResult(ShadowLevelType.HARD_SHADOWS, ShaderLevelType.HIGH));
			}

			float delta = best.Value - worst.Value;

			foreach (KeyValuePair<float, BenchmarkResult> kvp in distribution)
			{
				// Example: best 0.03, worst 0.01 gives delta 0.02; non-HD tries 0.01+0.02*0.60 =
				// 0.022 (rejected), then 0.01+0.02*0.35 = 0.017 (accepted, hard shadows). With HD
				// keys 0.025 and 0.023 both fail and the code falls through to worst.
				float interpolation = worst.Value + delta*kvp.Key;
				if (interpolation < edge)
				{
					m_BenchmarkResult = kvp.Value;
					yield break;
				}
			}

			m_BenchmarkResult = worst;
		}
		else if (m_BenchmarkResult.ShadowType == ShadowLevelType.NO_SHADOW)
		{
			// Shadows are known to be off, so only the shader level is decided by one measurement.
			BenchmarkResult worst = new BenchmarkResult(ShadowLevelType.NO_SHADOW, ShaderLevelType.HIGH);
			yield return _Blackjack.StartCoroutine(BenchmarkProcess(_Blackjack, worst));

			if (worst.Value > edge)
			{
				m_BenchmarkResult = new BenchmarkResult(ShadowLevelType.NO_SHADOW, ShaderLevelType.LOW);
				yield break;
			}

			m_BenchmarkResult = worst;
		}
		else
		{
			// Shadows are known and not NO_SHADOW, so the shader level is set to HIGH without
			// measuring.
			m_BenchmarkResult.ShaderLevel = ShaderLevelType.HIGH;
		}
    }
}
