using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

/// <summary>
/// Страницу с списком дружей.
/// </summary>
public class UIMenuFriendListPage {
	/// <summary>
	/// Rects позиций всех друзей(одна и та же страница должна совпадать во всех местах использования)
	/// Опреленный индекс в списке(пусто - кнопка добавления друга, размер списка друзей устанавливается в констуркоре), имеет определенные прямоугольники совпадений
	/// </summary>
	private readonly Rect[] m_FriendRects;

	/// <summary>
	/// Действие по нажатию на друга(или кнопка добавления друга)
	/// </summary>
	private readonly Action<UIMenuFriendListItem> m_Action;
	
	/// <summary>
	/// Ссылки на пустоты(нужны для управления передвижением)
	/// </summary>
	private UIImage[] m_Blanks;
	
	/// <summary>
	/// Драгер страниц
	/// </summary>
	private UIDraggable m_Draggable;

	/// <summary>
	/// Ссылка на страницу
	/// </summary>
	private UINode m_Page;
	
	/// <summary>
	/// Данные по всем друзьям(нужны для загрузки страницы по запросу, сохраняется даже во время отсутствия страницы
	/// </summary>
	private List<PlayerInfo> m_Friends;
	
	/// <summary>
	/// Элементы на экране(ссылки на ноды)
	/// </summary>
	private List<UIMenuFriendListItem> m_Items;

	
	/// <summary>
	/// Инициализация
	/// </summary>
	public UIMenuFriendListPage(Rect[] _FriendRects, Action<UIMenuFriendListItem> _Action) {
		m_FriendRects = _FriendRects;
		m_Action = _Action;

		m_Friends = new List<PlayerInfo>();
	}

	/// <summary>
	/// Допступ к странице(для перемещения)
	/// </summary>
	public UINode Page { get { return m_Page; } }
	
	/// <summary>
	/// Количество Друзей на странице
	/// </summary>
	public int Count { get { return m_Friends.Count; } }

	/// <summary>
	/// Загружена ли страница
	/// </summary>
	public bool IsLoaded { get { return m_Page.IsNotNULL(); } }
	
	/// <summary>
	/// Находится ли на экране
	/// </summary>
	public bool IsVisible { get { return m_Page.IsNotNULL() && m_Draggable.IsVisible(m_Page); } }

	/// <summary>
	/// Создает объекты
	/// </summary>
	public void Create(UIDraggable _Draggable, int _Page, float _FriendsPageWidth, float _FriendsPageHeight, float _FriendSize) {
		m_Draggable = _Draggable;
		// If the items already exist, only the draggable is updated and the page is not created
		// again.
		if (m_Items != null) {
			return; //Такая же структура уже создана
		}

		//Создание страницы
		m_Page = UINode.Create(m_Draggable.Movable, string.Format("page_{0}", _Page), 
			new Rect(_Page * _FriendsPageWidth * _FriendSize, 0, _FriendsPageWidth * _FriendSize, _FriendsPageHeight * _FriendSize), false);
		m_Page.OptimizeStrategy = UIOptimizeStrategy.Parallel;


		//Создание друзей
		m_Items = new List<UIMenuFriendListItem>();
		// Friends added while the page was unloaded get their nodes here; a null entry becomes an
		// invite button.
		for (int a = 0; a < m_Friends.Count; ++a) {
			AddFriend(m_Friends[a], a);
		}
	}

	/// <summary>
	/// Перебирает друзей на странице
	/// </summary>
	public IEnumerable<PlayerInfo> GetFriends() {
		foreach (var pi in m_Friends) {
			yield return pi;
		}
	}

	/// <summary>
	/// Есть ли указанный друг на странице
	/// </summary>
	public bool HasPlayer(PlayerInfo _Player) {
		return m_Friends.Any(x => x == _Player);
	}

	/// <summary>
	/// Убрать страницу
	/// </summary>
	public void Remove() {
		if (m_Page.IsNotNULL()) {
			m_Page.Remove(-1);
		}
	}

	/// <summary>
	/// Есть ли на странице хоть один элемент
	/// </summary>
	public bool Any() {
		return m_Friends.Any();
	}

	/// <summary>
	/// Удалить друга
	/// </summary>
	public void Remove(PlayerInfo _Player) {
		// m_Items follows the same indices as m_Friends whenever the page is loaded. The item is
		// only removed if it exists.
		int index = m_Friends.IndexOf(_Player);
		if (index >= 0) {
			m_Friends.RemoveAt(index);
			if (m_Items != null && index < m_Items.Count) {
				m_Items[index].Remove(-1);
				m_Items.RemoveAt(index);
			}
		}
	}
	
	/// <summary>
	/// Убрать элемент. Извлекается доступ
	/// </summary>
	public UIMenuFriendListItem GetAndRemove(int _Place) {
		var player = m_Friends[_Place];
		m_Friends.RemoveAt(_Place);

		// When the page is unloaded, a new detached item (group null) is made, so the caller
		// always gets a node to move.
		if (m_Page.IsNULL()) {
			if (player != null) {
				return CreateFriend(_Place, player, null);
			}
			return CreateInviteFriendButton(_Place, null);
		}

		var listItem = m_Items[_Place];
		m_Items.RemoveAt(_Place);

		return listItem;
	}
	
	/// <summary>
	/// Установка итема из перемещения
	/// </summary>
	public void SetMovedItem(UIMenuFriendListItem _Item) {
		_Item.Group = m_Page;
		// MoveToPlace must already be a valid index on this page, because the slot is overwritten
		// rather than inserted.
		m_Friends[_Item.MoveToPlace] = _Item.Player;
		m_Items[_Item.MoveToPlace] = _Item;
		_Item.Place = _Item.MoveToPlace;
	}
	
	/// <summary>
	/// Расставить предметы(пересоздать месторасоложение)
	/// </summary>
	public void Arrange() {
		if (m_Page.IsNotNULL()) {
			for (int a = 0; a < m_Friends.Count; ++a) {
				// Requires m_Items to have one entry per friend; each item is snapped to its own
				// index.
				m_Items[a].Place = a;
			}
		}
	}
	
	/// <summary>
	/// Поместить в конец
	/// </summary>
	public void Add(PlayerInfo _Player) {
		//Дабавляем игрока вне(он реально добавляется только после того как будет создана настоящая страница)
		m_Friends.Add(_Player);

		if (m_Page.IsNotNULL()) {
			AddFriend(_Player, m_Friends.Count - 1);
		}
	}
	
	/// <summary>
	/// Добавление нового в случае удаления элемента с середины
	/// </summary>
	public void Add(UIMenuFriendListPage _Page, int i) {
		// The friend is taken from the same index of the other page. When this page is unloaded,
		// the entry is only dropped from the source page's data.
		m_Friends.Add(_Page.m_Friends[i]);
		if (m_Page.IsNotNULL()) {
			var item = _Page.GetAndRemove(i);
			item.Group = m_Page;
			m_Items.Add(item);
		}
		else {
			_Page.m_Friends.RemoveAt(i);
			if (_Page.m_Items != null && i < _Page.m_Items.Count) {
				_Page.m_Items[i].Remove(-1);
				_Page.m_Items.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Установка пустых мест
	/// </summary>
	public void SetBlanks(UINode _BlankNode, UIImage[] _Blanks) {
		//Пустые точки отображающие селектение. При создании нет смысла создавать так как они отображаются иначе. 
		if(m_Page.IsNotNULL()) {
			//Убирает из старого парента
			if (_BlankNode.Parent.IsNotNULL()) {
				_BlankNode.Parent.UnlinkChild(_BlankNode);
			}
			//Перемещение в правильный парент
			m_Page.LinkChild(_BlankNode);

			for (int a = 0; a < _Blanks.Length; ++a) {
				// Blanks are shown only for slots past the last friend. For example, with 3
				// friends and 6 blanks, blanks 3 to 5 are shown.
				_Blanks[a].gameObject.SetActive(a >= m_Friends.Count);
			}
		}
	}



	/// <summary>
	/// Создание друга для определенного места в списке
	/// </summary>
	private void AddFriend(PlayerInfo _Player, int _Place) {
		//Создаем кнопку либо участника
		if (m_Friends[_Place] != null) {
			m_Items.Add(CreateFriend(_Place, m_Friends[_Place], m_Page));
		}
		else {
			m_Items.Add(CreateInviteFriendButton(_Place, m_Page));
		}
	}
	
	/// <summary>
	/// Создание друга
	/// </summary>
	public UIMenuFriendListFriend CreateFriend(int _Place, PlayerInfo _Friend, UINode _PageGroup) {
		UIMenuFriendListFriend friend = null;
		// friend is declared before the call so the lambda captures the created item; at click
		// time it is non-null.
		friend = UIMenuFriendListFriend.Create(_PageGroup, "user_profile_" + _Friend.ID, (i => m_FriendRects[i]), _Place, 
			() => m_Action(friend), _Friend);
		return friend;
	}

	/// <summary>
	/// Создание кнопки добавления друга
	/// </summary>
	public UIMenuFriendListInvite CreateInviteFriendButton(int _Place, UINode _PageGroup) {
		UIMenuFriendListInvite inviteNode = null;
		inviteNode = UIMenuFriendListInvite.Create(_PageGroup, "invite_friends_plus", (i => m_FriendRects[i]), _Place, 
			() => m_Action(inviteNode));
		return inviteNode;
	}
}
