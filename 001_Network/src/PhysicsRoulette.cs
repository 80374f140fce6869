/*
 * Drives a tool for recording roulette spins. Launch starts a physics run of the ball and wheel,
 * Update samples their poses into a new Track at a capped rate, and ComputeResult reads the cell
 * the ball lands in and stops both bodies. Recorded tracks are held in a TrackList loaded for the
 * roulette, ball and wheel-speed choice made in TrackRecordMenu. The immediate-mode GUI lets the
 * user replay, delete and trim tracks by start and end key. Trimming works against a snapshot of
 * the edited track's key range: Save, Record and Crop commit the current range into it, and
 * choosing another track restores it first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

[AddComponentMenu("Scripts/Physics/Roulette")]
public class PhysicsRoulette : MonoBehaviour
{
	/// <summary>
	/// Set in Awake so that TrackRecordMenu can enable or disable this component.
	/// </summary>
	public static PhysicsRoulette Instance;
	public PhysicsBall m_Ball;
	public PhysicsWheel m_Wheel;
	/// <summary>
	/// Tracks for the current spin type; loaded in Start and written out by Record and Save.
	/// </summary>
	private TrackList m_Tracks;
	/// <summary>
	/// Track being recorded since the last Launch; null before any launch and after Record hands it
	/// to m_Tracks.
	/// </summary>
	private Track m_RecTrack;
	/// <summary>
	/// Time.time at Launch; every sample is stamped with the seconds elapsed since this.
	/// </summary>
	private float m_StartTime;
	private Vector2 m_Scroll;
	/// <summary>
	/// Track whose key range the sliders edit; null hides the edit panel.
	/// </summary>
	private Track m_EditTrack;
	/// <summary>
	/// Last committed StartKey/EndKey of m_EditTrack, written back to it when another track is
	/// chosen.
	/// </summary>
	private TrackEdit m_TrackEditPrevData;
	/// <summary>
	/// True after any change since the last Save; it only drives the red warning label.
	/// </summary>
	private bool m_Modified;
	/// <summary>
	/// Time of the last rate-capped sample taken in Update.
	/// </summary>
	private float m_PrevRecordTime;
	/// <summary>
	/// Cleared while a stored track is played so that Update adds no samples during replay.
	/// </summary>
	private bool m_Sample = true;
	/// <summary>
	/// Row whose delete button was pressed; the removal runs at the start of the next OnGUI pass,
	/// not inside the row loop, so the list is not changed while it is iterated. -1 means none.
	/// </summary>
	private int m_RemoveTrackIndex = -1;
	/// <summary>
	/// Row last played or edited, which PaintString draws in yellow.
	/// </summary>
	private int m_ActiveIndex = -1;
	/// <summary>
	/// At 30, Update takes a timed sample only after more than 1/30 ≈ 0.033 s has passed.
	/// </summary>
	private float m_RectordTargetFps = 30f;
	/// <summary>
	/// Copied into Time.fixedDeltaTime in Start, so 0.001 gives 1000 physics steps per simulated
	/// second.
	/// </summary>
	public float m_FixedTimeStep = 0.001f;

	/// <summary>
	/// One combination of roulette type, ball type and wheel speed that GetTrackInfo loads tracks
	/// for.
	/// </summary>
	class SpinType
	{
		public RouletteType RouletteType;
		public BallType BallType;
		public WheelSpeed WheelSpeed;
	}

	/// <summary>
	/// One duration bucket of width _kMinMaxStep: its [Min, Max] bounds and the track durations
	/// that fell into it.
	/// </summary>
	private class TrackMinMaxRanges
	{
		public RouletteType RouletteType;
		public BallType BallType;
		public float Min;
		public float Max;
		public List<float> Timings = new List<float>();
	}

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		// Keeps only the ball chosen in the menu active and uses it for the rest of the run.
		if (TrackRecordMenu.BallType == BallType.B18)
		{
			m_Ball = PhysicsBall.B18;
			PhysicsBall.B21.gameObject.SetActive(false);
		}
		else
		{
			m_Ball = PhysicsBall.B21;
			PhysicsBall.B18.gameObject.SetActive(false);
		}

		Time.fixedDeltaTime = m_FixedTimeStep;
		// The flag handed to TrackList is true only on the macOS standalone player.
		var webPlayer = false;
		if (Application.platform == RuntimePlatform.OSXPlayer)
		{
			webPlayer = true;
		}
		m_Tracks = new TrackList(webPlayer, TrackRecordMenu.RouletteType, m_Ball.m_BallType, m_Wheel.WheelSpeed);
		// With no stored tracks, the current start pose becomes the reference. Otherwise the scene
		// is only checked against the stored reference, and a mismatch is logged, not corrected.
		if (m_Tracks.Tracks.Count == 0)
		{
			m_Tracks.StartBallPoint = m_Ball.transform.position;
			m_Tracks.StartWheelSpeed = m_Wheel.StartWhellSpeed;
		}
		else
		{
			if (m_Tracks.StartBallPoint != m_Ball.transform.position)
			{
				Print.LogWarning("Invalid start ball position");
			}

			if (m_Tracks.StartWheelSpeed != m_Wheel.StartWhellSpeed)
			{
				Print.LogWarning("Invalid start wheel speed");
			}
		}
	}

	void OnGUI()
	{
		// Square button whose side is 10% of the screen width, at the top right. It reopens the
		// menu, whose Update then disables this component.
		if (GUI.Button(new Rect(Screen.width - 0.1f * Screen.width, 0f, 0.1f * Screen.width, 0.1f * Screen.width), "Switch"))
		{
			TrackRecordMenu.Instance.EnableMenu();
		}

		if (GUI.Button(new Rect(5f, 5f, 100f, 40f), "Launch"))
		{
			// Creates a fresh Track, resets ball and wheel to their start state and turns sampling
			// back on; the wheel records its key at time 0 right away.
			m_Sample = true;
			m_RecTrack = new Track();
			m_StartTime = Time.time;
			m_Ball.Restart(this, m_RecTrack);
			m_Wheel.Restart(this, m_RecTrack);
		}
		// Offered only once a launched ball has stopped. The new track's edit range spans all of
		// its keys, and the track is snapshotted as the edit track, added and written out at once.
		if (m_RecTrack != null && !m_Ball.IsMoving() && GUI.Button(new Rect(110f, 5f, 100f, 40f), "Record"))
		{
			m_RecTrack.TrackEdit.StartKey = 0;
			m_RecTrack.TrackEdit.EndKey = m_RecTrack.LastKeyIndex;
			ChooseEditTrack(m_RecTrack);
			m_Tracks.Add(m_RecTrack);
			m_RecTrack = null;
			var webPlayer = false;
			if (Application.platform == RuntimePlatform.OSXPlayer)
			{
				webPlayer = true;
			}
			m_Tracks.SaveTracks(webPlayer);
			UpdateTrackEditData();
			m_Modified = true;
		}

		if (GUI.Button(new Rect(215f, 5f, 100f, 40f), "Save"))
		{
			SaveTracks();
		}
		if (m_Modified)
		{
			GUI.Label(new Rect(315f, 5f, 200f, 40f), "<color=\"red\">Thre're unsaved changes!</color>");
		}

		if (GUI.Button(new Rect(495f, 5f, 200f, 40f), "Store tracks data"))
		{
			GetTrackInfo();
		}

		Rect scrollTrackViewRect = new Rect(5f, 50f, 300f, 0f);
		scrollTrackViewRect.yMax = (float)Screen.height - 20f;
		float scrollTrackHeight = 30f;
		GUI.Box(scrollTrackViewRect, string.Empty);
		// Content height grows by 30 px per track so the scroll view can reach every row.
		Rect scrollTrackContentRect = new Rect(0f, 0f, 280f, (float)m_Tracks.Tracks.Count * scrollTrackHeight);
		if (m_RemoveTrackIndex != -1)
		{
			if (m_Tracks.Tracks[m_RemoveTrackIndex] == m_EditTrack)
			{
				ResetEditTrack();
			}
			m_Tracks.Tracks.RemoveAt(m_RemoveTrackIndex);
			m_RemoveTrackIndex = -1;
		}
		m_Scroll = GUI.BeginScrollView(scrollTrackViewRect, m_Scroll, scrollTrackContentRect);
		for (int index = 0; index < m_Tracks.Tracks.Count; index++)
		{
			Rect buttonRect = new Rect(0f, (float)index * scrollTrackHeight, 90f, scrollTrackHeight);
			// Play replays the row's track and selects it for editing with sampling off, x queues
			// the row for deletion, and Edit only selects it. The "#.00" format shows a duration
			// of 12.5 as 12.50.
			if (GUI.Button(buttonRect, PaintString(index, (index + 1) + " Play")))
			{
				m_Sample = false;
				ChooseEditTrack(m_Tracks.Tracks[index]);
				Replay(m_Tracks.Tracks[index]);
				m_ActiveIndex = index;
			}
			buttonRect.x += buttonRect.width;
			buttonRect.width = 50f;
			if (GUI.Button(buttonRect, PaintString(index, "x")))
			{
				m_RemoveTrackIndex = index;
				m_Modified = true;
			}
			buttonRect.x += buttonRect.width;
			buttonRect.width = 140f;
			if (GUI.Button(buttonRect, PaintString(index, "Edit (time: " + m_Tracks.Tracks[index].AnimationDuration.ToString("#.00") + ")")))
			{
				ChooseEditTrack(m_Tracks.Tracks[index]);
				m_ActiveIndex = index;
			}
		}
		GUI.EndScrollView();

		if (m_EditTrack != null)
		{
			// Edit panel along the bottom of the screen, right of the track list, 180 px tall.
			Rect editTrackViewRect = new Rect(scrollTrackViewRect.width + 20f, Screen.height - 200f, Screen.width - scrollTrackViewRect.width - 40f, 180f);
			GUI.Box(editTrackViewRect, string.Empty);
			GUI.BeginGroup(editTrackViewRect);
			float editSliderWidth = editTrackViewRect.width - 100f;
			Rect infoLabelRect = new Rect(50f, 20f, editTrackViewRect.width - 100f, 50f);
			GUI.Label(infoLabelRect, string.Format("Track animation duration: {0}, origin duration: {4} KeyNum: {1}, Current range: [{2}, {3}]",
			m_EditTrack.AnimationDuration, m_EditTrack.LastKeyIndex + 1, m_EditTrack.TrackEdit.StartKey, m_EditTrack.TrackEdit.EndKey, m_EditTrack.OriginDuration));
			Rect trimButRect = new Rect(editTrackViewRect.width - 250f, 40f, 200f, 50f);
			if (GUI.Button(trimButRect, "Crop"))
			{
				Crop(m_EditTrack);
				m_Modified = true;
			}

			Rect leftSliderRect = new Rect(50f, editTrackViewRect.height - 60f, editTrackViewRect.width - 100f, 50f);
			Rect rightSliderRect = new Rect(leftSliderRect);
			float prevStart = m_EditTrack.TrackEdit.StartKey;
			float prevEnd = m_EditTrack.TrackEdit.EndKey;
			// Slider widths are scaled so that pixels match keys. With a slider width of 600,
			// LastKeyIndex 100, StartKey 10 and EndKey 50, the left slider spans 600·49/100 − 8 =
			// 286 px. The right slider spans 600·89/100 = 534 px and is shifted right by 66 px so
			// it ends at the panel's right edge.
			float leftSliderCount = editSliderWidth * (Mathf.Clamp(prevEnd - 1f, 0f, prevEnd) / (float)m_EditTrack.LastKeyIndex);
			leftSliderRect.width = leftSliderCount - 8f;
			float rightSliderCount = editSliderWidth * (((float)(m_EditTrack.LastKeyIndex) - Mathf.Clamp(prevStart + 1f, prevStart, m_EditTrack.LastKeyIndex)) / (float)m_EditTrack.LastKeyIndex);
			float rightSliderOffset = rightSliderRect.width - rightSliderCount;
			rightSliderRect.width = rightSliderCount;
			rightSliderRect.x += rightSliderOffset;
			int prevKeyStart = m_EditTrack.TrackEdit.StartKey;
			int prevKeyEnd = m_EditTrack.TrackEdit.EndKey;
			// The left slider's maximum is EndKey − 1 and the right slider's minimum is StartKey +
			// 1, clamped to 0 and LastKeyIndex, which keeps StartKey below EndKey. Rounding snaps
			// each float slider to whole keys.
			m_EditTrack.TrackEdit.StartKey = Mathf.RoundToInt(GUI.HorizontalSlider(leftSliderRect, prevStart, 0f, Mathf.Clamp(prevEnd - 1f, 0f, prevEnd)));
			m_EditTrack.TrackEdit.EndKey = Mathf.RoundToInt(GUI.HorizontalSlider(rightSliderRect, prevEnd, Mathf.Clamp(prevStart + 1f, prevStart, m_EditTrack.LastKeyIndex), m_EditTrack.LastKeyIndex));
			// A moved bound poses the wheel and ball at that key, so the user sees the frame under
			// the slider.
			if (prevKeyStart != m_EditTrack.TrackEdit.StartKey)
			{
				SampleKey(m_EditTrack, m_EditTrack.TrackEdit.StartKey);
			}
			if (prevKeyEnd != m_EditTrack.TrackEdit.EndKey)
			{
				SampleKey(m_EditTrack, m_EditTrack.TrackEdit.EndKey);
			}
			GUI.EndGroup();
		}

		GUIStyle labelStyle = new GUIStyle();
		labelStyle.normal.textColor = Color.white;
		labelStyle.alignment = TextAnchor.LowerLeft;
		// Lower-left label over the whole screen, so the count sits in the bottom-left corner.
		GUI.Label(new Rect(0f, 0f, Screen.width, Screen.height), "Used tracks: " + m_Tracks.Tracks.Count, labelStyle);
	}

	void Update()
	{
		// Timed samples go to both bodies at most once per 1/m_RectordTargetFps. Between them,
		// once the ball has stopped, the ball is still sampled every frame. Both use seconds since
		// Launch.
		float _DeltaTime = Time.time - m_PrevRecordTime;
		if (_DeltaTime > 1f / m_RectordTargetFps)
		{
			m_PrevRecordTime = Time.time;
			if (m_Sample)
			{
				m_Wheel.Sample(Time.time - m_StartTime);
				m_Ball.Sample(Time.time - m_StartTime);
			}
		}
		else if (!m_Ball.IsMoving() && m_Sample)
		{
			m_Ball.Sample(Time.time - m_StartTime);
		}
	}

	public void ComputeResult()
	{
		// Removes the vertical part of the ball's offset from the wheel centre, leaving its
		// direction in the horizontal plane.
		Vector3 _Radius = m_Ball.transform.position - m_Wheel.transform.position;
		Vector3 _Up = Vector3.up * _Radius.y;
		Vector3 _Right = _Radius - _Up;

		// Vector3.Angle gives 0–180°. The sign of the projection on the wheel's local up axis
		// picks the other half, giving 0–360° measured from the wheel's right axis.
		float _Angle = Vector3.Angle(m_Wheel.transform.right, _Right);
		if (Vector3.Dot(m_Wheel.transform.up, _Right) > 0.0f)
		{
			_Angle = 360.0f - _Angle;
		}

		CellType[] _Cells = Wheel.GetCells(TrackRecordMenu.RouletteType);
		// Cells cover equal arcs. With 37 cells a step is about 9.73°, so an angle of 100° gives
		// floor(10.28) = 10. The modulo wraps an angle of exactly 360° back to cell 0.
		float _Step = 360.0f / _Cells.Length;
		int _Index = Mathf.FloorToInt(_Angle / _Step);
		_Index %= _Cells.Length;
		if (_Index < 0)
		{
			_Index = _Cells.Length - 1;
		}

		// The landing cell is stored only while a recording is active. The wheel's Stop then keeps
		// its last spin rate on the track and ends its recording.
		if (m_RecTrack != null)
		{
			m_RecTrack.WinZone = _Index;
		}

		CellType _Cell = _Cells[_Index];
		Print.Log("Result: " + _Cell);
		m_Wheel.Stop();
		m_Ball.Stop();
	}

	private void Replay(Track _Track)
	{
		m_Wheel.Replay(_Track);
		m_Ball.Replay(_Track);
	}

	private void GetTrackInfo()
	{
		// Eight spin types: both roulette types × both ball sizes × both wheel speeds.
		SpinType[] _SpinTypes = new SpinType[]
		{
			new SpinType(){RouletteType = RouletteType.European, BallType = BallType.B18, WheelSpeed = WheelSpeed.FAST},
			new SpinType(){RouletteType = RouletteType.American, BallType = BallType.B18, WheelSpeed = WheelSpeed.FAST},
			new SpinType(){RouletteType = RouletteType.European, BallType = BallType.B21, WheelSpeed = WheelSpeed.FAST},
			new SpinType(){RouletteType = RouletteType.American, BallType = BallType.B21, WheelSpeed = WheelSpeed.FAST},
			new SpinType(){RouletteType = RouletteType.European, BallType = BallType.B18, WheelSpeed = WheelSpeed.SLOW},
			new SpinType(){RouletteType = RouletteType.American, BallType = BallType.B18, WheelSpeed = WheelSpeed.SLOW},
			new SpinType(){RouletteType = RouletteType.European, BallType = BallType.B21, WheelSpeed = WheelSpeed.SLOW},
			new SpinType(){RouletteType = RouletteType.American, BallType = BallType.B21, WheelSpeed = WheelSpeed.SLOW},
		};
		StringBuilder _timing = new StringBuilder();
		StringBuilder _tracksInRange = new StringBuilder();
		StringBuilder _trackRanges = new StringBuilder();

		// Bucket width, in seconds of track duration.
		float _kMinMaxStep = 2f;

		List<float> _allTracksDuration = new List<float>();

		int _numRanges = 3;

		var _rangeTypes = new List<List<List<float>>>();
		var _trackRangesByType = new List<List<TrackMinMaxRanges>>();
		foreach (var _SpinType in _SpinTypes)
		{
			// Every TrackList here is loaded with the flag false, whatever the platform.
			TrackList _tempTracks = new TrackList(false, _SpinType.RouletteType, _SpinType.BallType, _SpinType.WheelSpeed);
			var _title = string.Format("\n={0}={1}={2}=\n", _SpinType.RouletteType, _SpinType.BallType, _SpinType.WheelSpeed);
			_tracksInRange.Append(_title);

			var _durationInType = new List<float>();
			for (int i = 0; i < _tempTracks.Tracks.Count; i++)
			{
				_allTracksDuration.Add(_tempTracks.Tracks[i].AnimationDuration);
				_durationInType.Add(_tempTracks.Tracks[i].AnimationDuration);
			}

			_durationInType.Sort();

			var _minMaxRanges = new List<TrackMinMaxRanges>();
			TrackMinMaxRanges _currentMinMax = new TrackMinMaxRanges();
			_currentMinMax.RouletteType = _SpinType.RouletteType;
			_currentMinMax.BallType = _SpinType.BallType;
			_currentMinMax.Min = 0;
			_currentMinMax.Max = _currentMinMax.Min + _kMinMaxStep;
			// Sorted durations are grouped into 2 s buckets whose bounds are multiples of the
			// step, and empty buckets are dropped. For 1.5, 3.2, 3.9 and 7.1: [0,2] gets 1.5. Then
			// 3.2 closes it and Max steps from 2 to 4, giving [2,4] with 3.2 and 3.9. Finally 7.1
			// raises Max from 4 to 8, giving [6,8].
			foreach (var _Duration in _durationInType)
			{
				if (_Duration <= _currentMinMax.Max)
				{
					_currentMinMax.Timings.Add(_Duration);
				}
				else
				{
					if (_currentMinMax.Timings.Count > 0)
						_minMaxRanges.Add(_currentMinMax);
					_currentMinMax = new TrackMinMaxRanges();
					_currentMinMax.RouletteType = _SpinType.RouletteType;
					_currentMinMax.BallType = _SpinType.BallType;
					// A new bucket starts from the Max of the previous kept bucket, or from 2 if
					// none was kept, and steps up until it covers the duration.
					_currentMinMax.Max = _minMaxRanges.Count > 0 ? _minMaxRanges[_minMaxRanges.Count - 1].Max : _kMinMaxStep;
					while (_Duration > _currentMinMax.Max)
					{
						_currentMinMax.Max += _kMinMaxStep;
					}
					_currentMinMax.Min = _currentMinMax.Max - _kMinMaxStep;
					_currentMinMax.Timings.Add(_Duration);
				}
			}
			if (_currentMinMax.Timings.Count > 0)
				_minMaxRanges.Add(_currentMinMax);

			_trackRanges.Append(_title);
			foreach (var _MinMax in _minMaxRanges)
			{
				_trackRanges.Append(string.Format("[{0},{1}], num: {2}\n", _MinMax.Min.ToString("#.00"), _MinMax.Max.ToString("#.00"), _MinMax.Timings.Count));
			}
			_trackRanges.Append("\n");

			_trackRangesByType.Add(_minMaxRanges);

			var _rangeBaseOnTimings = new List<List<float>>();
			var _sortedDurations = new List<float>(_durationInType);
			// Splits the sorted durations into _numRanges groups by value thresholds. Count /
			// _numRanges is integer division before CeilToInt, so with 10 durations the thresholds
			// are the values at indexes 3, 6 and 9; the last group always ends at the largest
			// value.
			for (int i = 0; i < _numRanges; i++)
			{
				int _index = (i + 1) * Mathf.CeilToInt(_sortedDurations.Count / _numRanges);
				if (i == (_numRanges - 1))
				{
					_index = _sortedDurations.Count - 1;
				}
				// With no tracks the threshold is 0 and every group stays empty.
				var _threshold = _sortedDurations.Count > 0 ? _sortedDurations[_index] : 0;

				var _durationInTypeCopy = new List<float>(_durationInType);

				var _rangeTrackTimes = new List<float>();
				_rangeBaseOnTimings.Add(_rangeTrackTimes);
				foreach (var _Duration in _durationInTypeCopy)
				{
					if (_Duration <= _threshold)
					{
						_rangeTrackTimes.Add(_Duration);
						// Each taken duration is removed from the front of _durationInType. The
						// next pass's copy therefore starts after the values already grouped, so
						// the groups do not overlap.
						_durationInType.RemoveRange(0, 1);
					}
					else
						break;
				}
			}
			foreach (var _RangeTrackTimes in _rangeBaseOnTimings)
			{
				var _tempString = "no tracks";
				if (_RangeTrackTimes.Count > 0)
				{
					_tempString = "border: " + _RangeTrackTimes[_RangeTrackTimes.Count - 1] + ", num: " + _RangeTrackTimes.Count + "\n";
				}
				_tracksInRange.Append(_tempString);
			}
			_tracksInRange.Append("\n");
			_rangeTypes.Add(_rangeBaseOnTimings);
		}

		// Not reset between ranges, so each limit is the largest last duration of that range or
		// any earlier one, across all spin types.
		float _maxTrackTimeInRange = 0;
		for (int i = 0; i < _numRanges; i++)
		{
			foreach (var _RangeTypes in _rangeTypes)
			{
				var _TrackRange = _RangeTypes[i];
				var _Time = _TrackRange.Count > 0 ? _TrackRange[_TrackRange.Count - 1] : 0;
				if (_maxTrackTimeInRange < _Time)
					_maxTrackTimeInRange = _Time;
			}
			_tracksInRange.Append(string.Format("range: {0}, limit: {1}\n", i, _maxTrackTimeInRange));
		}

		// Durations of every spin type, sorted ascending, one per line.
		_allTracksDuration.Sort();
		foreach (var _Duration in _allTracksDuration)
		{
			_timing.Append(_Duration + "\n");
		}

		// Spin types that differ only by wheel speed share roulette and ball type, so their bucket
		// lists are merged here. Buckets with matching Min and Max pool their timings; the others
		// are appended. Lists without buckets are skipped, so _List[0] exists below.
		List<List<TrackMinMaxRanges>> _sortedTypes = new List<List<TrackMinMaxRanges>>();
		foreach (var _List in _trackRangesByType)
		{
			if (_List.Count == 0) continue;

			var _roulette = _List[0].RouletteType;
			var _ball = _List[0].BallType;

			List<TrackMinMaxRanges> _sortedTypeList = null;
			foreach (var _SortedTypes in _sortedTypes)
			{
				if (_SortedTypes[0].BallType == _ball && _SortedTypes[0].RouletteType == _roulette)
				{
					_sortedTypeList = _SortedTypes;
					break;
				}
			}
			if (_sortedTypeList == null)
			{
				_sortedTypeList = new List<TrackMinMaxRanges>();
				_sortedTypes.Add(_sortedTypeList);
			}

			foreach (var _MinMax in _List)
			{
				bool _exist = false;
				foreach (var _TempMinMax in _sortedTypeList)
				{
					if (Mathf.Approximately(_TempMinMax.Min, _MinMax.Min) && Mathf.Approximately(_TempMinMax.Max, _MinMax.Max))
					{
						_TempMinMax.Timings.AddRange(_MinMax.Timings);
						_exist = true;
						break;
					}
				}
				if (!_exist)
				{
					_sortedTypeList.Add(_MinMax);
				}
			}
		}

		// JSON object keyed by the roulette and ball part names from TrackList; each key holds an
		// array of {min, max, count} entries stored as strings.
		var _dict = new Hashtable();
		foreach (var _List in _sortedTypes)
		{
			var _roulette = _List[0].RouletteType;
			var _ball = _List[0].BallType;

			var _type = TrackList.GetPartNameByRoulette(_roulette) + TrackList.GetPartNameByBall(_ball);
			var _arr = new System.Collections.ArrayList();
			foreach (var _MinMax in _List)
			{
				var _obj = new Dictionary<string, string>();
				_obj.Add("min", _MinMax.Min.ToString());
				_obj.Add("max", _MinMax.Max.ToString());
				_obj.Add("count", _MinMax.Timings.Count.ToString());
				_arr.Add(_obj);
			}
			_dict.Add(_type, _arr);
		}

		System.IO.FileStream _FileStream = null;
		System.IO.StreamWriter _StreamWriter = null;
		// FileMode.Create replaces any earlier file of that name under Application.dataPath.
		_FileStream = new System.IO.FileStream(Application.dataPath + "/TrackRangesByType.txt", System.IO.FileMode.Create);
		_StreamWriter = new System.IO.StreamWriter(_FileStream);
		_StreamWriter.Write(MiniJSON.Serialize(_dict));
		_StreamWriter.Dispose();
		_FileStream.Dispose();
	}

	private void SaveTracks()
	{
		// Writes all tracks, then commits the edit range into the snapshot, so choosing another
		// track no longer reverts it.
		var _webPlayer = false;
		if (Application.platform == RuntimePlatform.OSXPlayer)
		{
			_webPlayer = true;
		}
		m_Tracks.SaveTracks(_webPlayer);
		UpdateTrackEditData();
		m_Modified = false;
	}

	/// <summary>
	/// Copies the edit track's current range into the snapshot; does nothing when no track is being
	/// edited.
	/// </summary>
	private void UpdateTrackEditData()
	{
		if (m_EditTrack != null && m_TrackEditPrevData != null)
		{
			m_TrackEditPrevData.StartKey = m_EditTrack.TrackEdit.StartKey;
			m_TrackEditPrevData.EndKey = m_EditTrack.TrackEdit.EndKey;
		}
	}

	/// <summary>
	/// Commits the edited key range so that it survives switching tracks.
	/// </summary>
	private void Crop(Track _Track)
	{
		UpdateTrackEditData();
	}

	/// <summary>
	/// Restores the previous edit track's range to its last committed values, dropping uncommitted
	/// slider changes, then snapshots the new track's range. Choosing the same track again reverts
	/// its uncommitted changes too.
	/// </summary>
	private void ChooseEditTrack(Track _Track)
	{
		if (m_EditTrack != null && m_TrackEditPrevData != null)
		{
			m_EditTrack.TrackEdit.StartKey = m_TrackEditPrevData.StartKey;
			m_EditTrack.TrackEdit.EndKey = m_TrackEditPrevData.EndKey;
		}
		m_EditTrack = _Track;
		m_TrackEditPrevData = new TrackEdit(m_EditTrack.TrackEdit.StartKey, m_EditTrack.TrackEdit.EndKey);
	}

	/// <summary>
	/// Clears the edit selection, which hides the edit panel; it runs before the edited track is
	/// removed.
	/// </summary>
	private void ResetEditTrack()
	{
		if (m_EditTrack != null)
		{
			m_EditTrack = null;
		}
		if (m_TrackEditPrevData != null)
		{
			m_TrackEditPrevData = null;
		}
	}

	/// <summary>
	/// Poses both bodies at one stored key; the wheel also ends any replay and zeroes its
	/// velocities.
	/// </summary>
	private void SampleKey(Track _Track, int _Key)
	{
		m_Wheel.SampleKey(_Track, _Key);
		m_Ball.SampleKey(_Track, _Key);
	}

	/// <summary>
	/// The active row's text is wrapped in a rich-text colour tag.
	/// </summary>
	private string PaintString(int _TrackIndex, string _Text)
	{
		if (_TrackIndex == m_ActiveIndex)
		{
			return string.Format("<color=\"yellow\">{0}</color>", _Text);
		}
		return _Text;
	}
}
