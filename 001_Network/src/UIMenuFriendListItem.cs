using System;
using System.Collections;

using UnityEngine;

/// <summary>
/// Элемент(список призот или кнопка добавления) в списке друзей(для быстрой подгазрузки)
/// </summary>
public abstract class UIMenuFriendListItem : UINode {
	/// <summary>
	/// Время одного отрезка анимации 
	/// </summary>
	private const float ANIMATION_TIME = 0.5f;

	/// <summary>
	/// Позиция внутри страницы
	/// </summary>
	private int m_Place;

	/// <summary>
	/// Страница этого друга
	/// </summary>
	private UINode m_Group;

	/// <summary>
	/// Ссылка на функцию определения места для друга
	/// </summary>
	private Func<int, Rect> m_PlaceToRect;

	/// <summary>
	/// Действие после окончания анимации перемещения
	/// </summary>
	private Action m_OnEndAnimation;

	/// <summary>
	/// Двигается ли в данный момент
	/// </summary>
	private bool m_Moving;
	
	/// <summary>
	/// Позиция к которой двигаемся
	/// </summary>
	private Vector3 m_Destination;

	/// <summary>
	/// Стиль кнопки на человеечке, которую надо расстягивать до веси размера человечка
	/// </summary>
	protected abstract UIStyle ButtonStyle { get; }

	/// <summary>
	/// Данные о игроке(примет nulll у кнопки добавления)
	/// </summary>
	public abstract PlayerInfo Player { get; }
	
	/// <summary>
	/// Инициализация
	/// </summary>
	public void Create(Func<int, Rect> _PlaceToRect, int _Place, UINode _Group, Action _Action) {
		// Place is set before the first Create call because Create reads the rect through
		// m_PlaceToRect(Place); MoveToPlace starts equal to the current place.
		m_PlaceToRect = _PlaceToRect;
		m_Place = _Place;
		MoveToPlace = _Place;
		m_Group = _Group;

		// The button is created after CreateContent so it sits over the content; it covers the
		// whole item rect, RectInLCS.
		Create(m_PlaceToRect(Place));
		
		CreateContent();
		
		UIButton.Create(this, string.Format("user_profile_button_{0}", _Place), RectInLCS, string.Empty, ButtonStyle, _Action, UIButtonHoverModificator.AppearingEffect);
	}

	/// <summary>
	/// Индекс в списке
	/// </summary>
	public int Place {
		get { return m_Place; }
		set {
			// Rect is set before m_Place changes, so the item jumps straight to the slot for the
			// new index. Setting a place also ends any blocking of input left over from a move.
			Rect = m_PlaceToRect(value);
			m_Place = value;
			MoveToPlace = m_Place;
			IgnoreEvents = false;
		}
	}

	/// <summary>
	/// Страница на которой отображается
	/// </summary>
	public UINode Group {
		get { return m_Group; }
		set {
			// The item is unlinked from its current parent first so it is never a child of two
			// pages. A null group leaves the item detached.
			if (Parent.IsNotNULL()) {
				Parent.UnlinkChild(this);
			}
			m_Group = value;
			if (m_Group.IsNotNULL()) {
				m_Group.LinkChild(this);
			}
		}
	}
	
	/// <summary>
	/// Индекс в списке для движения
	/// </summary>
	public int MoveToPlace {
		get;
		set;
	}
	
	/// <summary>
	/// Создание содержания элемента (для динамичного определения наличия друзей)
	/// </summary>
	protected virtual void CreateContent() {

	}
	
	/// <summary>
	/// Двигаться к позиция во времени
	/// </summary>
	private IEnumerator MoveToCoroutine(UINode _ToNode, Vector2 _Position) {
		float time = 0f;

		for (; time < ANIMATION_TIME; time += Time.deltaTime) {
			float t = Mathf.Clamp01(time / ANIMATION_TIME);
			Vector3 pos = transform.localPosition;

			// The destination is recomputed every frame because the target node may move while the
			// animation runs.
			SetDestination(_ToNode, _Position);

			Vector3 to = m_Destination;
			// Ease-out curve p = t(2 - t): t = 0.5 gives p = 0.75, and t = 1 gives p = 1.
			float p = -t * (t - 2f);

			if (Mathf.Approximately(p, 1f)) {
				transform.localPosition = to;
			}
			else {
				// This works out the starting point that would put the current position on the
				// eased path toward the moving target. The branch above handles p near 1, where
				// the division by 1 - p would blow up.
				Vector3 from = new Vector3((pos.x - p * to.x) / (1f - p), (pos.y - p * to.y) / (1f - p), pos.z);
				float dt = Mathf.Clamp01((time + Time.deltaTime) / ANIMATION_TIME);
				p = -dt * (dt - 2f);

				if (Mathf.Approximately(p, 1f)) {
					transform.localPosition = to;
				}
				else {
					transform.localPosition = from + p * (to - from);
				}
			}

			yield return new WaitForEndOfFrame();

			// The item can be destroyed while the coroutine waits, so it stops instead of touching
			// a dead object.
			if (this.IsNULL()) {
				yield break;
			}
		}

		// The end callback runs before the flags are cleared, so the callback still sees the item
		// as moving.
		if (m_OnEndAnimation != null) {
			m_OnEndAnimation();
		}

		m_Moving = false;
		IgnoreEvents = false;
	}
	
	/// <summary>
	/// Задержка в соответствии со временем анимации
	/// </summary>
	private IEnumerator DelayCoroutine(float _Delay, Action _OnDelayEnd) {
		// _Delay counts animation segments, not seconds: a delay of 2 waits 1 second.
		yield return new WaitForSeconds(_Delay * ANIMATION_TIME);
		if (this.IsNULL()) {
			yield break;
		}
		if (_OnDelayEnd != null) {
			_OnDelayEnd();
		}
	}

	/// <summary>
	/// Если активируется во время движения - сразу встаем в конечную позицию
	/// </summary>
	protected override void DoEnable() {
		base.DoEnable();

		// A move interrupted by disabling never finishes its coroutine, so the item snaps to the
		// target and fires the callback here.
		if (m_Moving) {
			IgnoreEvents = false;
			m_Moving = false;
			transform.localPosition = m_Destination;
			if (m_OnEndAnimation != null) {
				m_OnEndAnimation();
			}
		}
	}	
	
	/// <summary>
	/// Установка позиции к которой надо двигаться
	/// </summary>
	private void SetDestination(UINode _ToNode, Vector2 _Position) {
		// The target is converted into this item's parent space, because localPosition is set
		// relative to that parent. The z of the current position is kept.
		m_Destination = Parent.transform.InverseTransformPoint(_ToNode.transform.position);
		m_Destination.x += _Position.x;
		m_Destination.y += _Position.y;
		m_Destination.z = transform.localPosition.z;
	}
	
	/// <summary>
	/// Начать движение к позиции
	/// </summary>
	public void MoveTo(UINode _ToNode, Vector2 _Position, float _Delay = 0, Action _OnEndAnimation = null) {
		// Input is blocked from the moment the move is requested until the animation ends or the
		// item is re-enabled.
		IgnoreEvents = true;
		m_OnEndAnimation = _OnEndAnimation;
		m_Moving = true;
		SetDestination(_ToNode, _Position);

		StartCoroutine(DelayCoroutine(_Delay, () => {
			// StopAllCoroutines also stops any earlier move still in progress. Because of this,
			// only the latest MoveTo animates.
			StopAllCoroutines();
			StartCoroutine(MoveToCoroutine(_ToNode, _Position));
		}));
	}
}
