/*
 * Keeps one menu object alive across scene loads and shows eight buttons, one per roulette, ball
 * size and wheel speed combination. A click stores the ball and speed choice in static fields,
 * which PhysicsRoulette and PhysicsWheel read. It then hides the menu and loads a scene chosen by
 * the roulette label. While the menu is shown, Update keeps PhysicsRoulette disabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrackRecordMenu : MonoBehaviour
{
	public static TrackRecordMenu Instance;

	public static RouletteType RouletteType = RouletteType.European;
	public static BallType BallType = BallType.B21;
	public static WheelSpeed WheelSpeed;

	private GUIStyle m_Style;
	private bool m_ShowMenu = true;
	private string m_LastType = string.Empty;

	void Awake()
	{
		// A later copy, created when a scene loads again, destroys itself, so the first instance
		// and its state persist.
		if (Instance != null)
		{
			DestroyImmediate(this.gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(this.gameObject);
		m_Style = new GUIStyle();
		m_Style.fontSize = 30;
		m_Style.alignment = TextAnchor.MiddleCenter;
	}

	void OnGUI()
	{
		// Last choice, shown as a translucent white caption across the bottom 5% of the screen.
		GUI.Label(new Rect(0f, Screen.height - 0.05f * Screen.height, Screen.width, 0.05f * Screen.height), "<color=\"#FFFFFF88\">" + m_LastType + "</color>", m_Style);
		if (m_ShowMenu)
		{
			List<string> _RouletteNames = new List<string>(){"European", "Amercian"};
			List<string> _WheelNames = new List<string>(){"18mm", "21mm"};
			List<string> _SpeedNames = new List<string>(){"slow", "fast"};
			string _EurLevel = "Physics";
			string _EurLevelNew = "PhysicsEur";
			int _Index = 0;
			// Buttons are 63% of the screen width wide and 10% of its height tall. The three loops
			// give 2 × 2 × 2 = 8 of them, stacked as a vertically centred column of 8·_Y.
			float _X = 0.63f * Screen.width;
			float _Y = 0.1f * Screen.height;
 			foreach (var _Roulette in _RouletteNames)
			{
				foreach (var _WheelSize in _WheelNames)
				{
					foreach (var _SpeedName in _SpeedNames)
					{
						string _Message = string.Format("{0} {1} {2}", _Roulette, _WheelSize, _SpeedName);
						if (GUI.Button(new Rect(0.5f * (Screen.width - _X), _Index * _Y + 0.5f * (Screen.height - 8 * _Y), _X, _Y), _Message))
						{
							m_ShowMenu = false;
							m_LastType = _Message;
							if (_WheelSize == "18mm")
							{
								BallType = BallType.B18;
							}
							else
							{
								BallType = BallType.B21;
							}
							if (_SpeedName == "slow")
							{
								WheelSpeed = WheelSpeed.SLOW;
							}
							else
							{
								WheelSpeed = WheelSpeed.FAST;
							}
							// Only the exact label "European" loads PhysicsEur; every other
							// roulette label loads Physics.
							if (_Roulette == "European")
							{
								Application.LoadLevel(_EurLevelNew);
							}
							else
							{
								Application.LoadLevel(_EurLevel);
							}
						}
						_Index++;
					}
				}
			}
		}
	}

	void Update()
	{
		// Runs every frame and throws if PhysicsRoulette.Instance has not been set.
		PhysicsRoulette.Instance.enabled = !m_ShowMenu;
	}

	/// <summary>
	/// Called by PhysicsRoulette's Switch button.
	/// </summary>
	public void EnableMenu()
	{
		m_ShowMenu = true;
	}
}
