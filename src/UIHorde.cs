/*
 * Singleton panel listing the horde's members. Open builds one UIAvatar row per current member,
 * and Close destroys them all and hides the panel by scaling it to zero. MemberLost, subscribed to
 * Horde.OnMemberLost, drops a dead member's row and its card. SetCard and SetBuble keep at most
 * one card or bubble open, and Start wires the camp and totem buttons to Horde.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

public class UIHorde : Singleton<UIHorde>
{
	[SerializeField]
	private Button		_campButton;
	[SerializeField]
	private Button		_totemButton;

	[SerializeField]
	private Transform	_grid;
	[SerializeField]
	private GameObject	_avatarPrefab;

	private	RectTransform	_rect;

	private List<UIAvatar>	_members;

	private UIAvatarCard	_openedCard;
	private UIBuble			_openedBuble;

	private void	Start()
	{
		_members = new List<UIAvatar>();
		
		_rect = GetComponent<RectTransform>();

		Horde.Instance.OnMemberLost += MemberLost;

		_campButton.onClick.AddListener(Horde.Instance.Camp);
		_totemButton.onClick.AddListener(Horde.Instance.BuildTotem);
	}

	void MemberLost(Avatar item)
	{
		var found = _members.Find(x => x.Target == item);

		// The member may have no row when the panel is closed.
		if (found == null)
			return;

		_members.Remove(found);

		if (found.Card != null)
			Destroy(found.Card.gameObject);
		Destroy(found.gameObject);
	}

	private void	Set()
	{
		foreach (var member in Horde.Instance.Members)
	    {
			var	avatarGO = Instantiate(_avatarPrefab);
	        var avatar = avatarGO.GetComponent<UIAvatar>();

	        avatar.Set(member);

		    avatarGO.transform.SetParent(_grid);
		    // Parenting keeps world scale by default, so the scale is reset to one afterwards.
		    avatarGO.GetComponent<RectTransform>().localScale = Vector3.one;

			_members.Add(avatar);
		}
	}

	public void		SetCard(UIAvatarCard card)
	{
		// Vérifier si des pop up sont ouvertes et les fermer si c'est le cas

		if (_openedCard != null)
		{
			Destroy(_openedCard.gameObject);
		}

		if (_openedBuble != null)
		{
			_openedBuble.Close();
		}

		_openedCard = card;
	}

	public void			SetBuble(UIBuble buble)
	{
		// Vérifier si des pop up sont ouvertes et les fermer si c'est le cas

		if (_openedCard != null)
		{
			Destroy(_openedCard.gameObject);
		}

		if (_openedBuble != null)
		{
			_openedBuble.Close();
		}

		_openedBuble = buble;
	}

	public void RemoveTarget(Avatar target)
	{

	}

	public void	Open()
	{
		Set();

		_rect.localScale = Vector3.one;
	}

	public void	Close()
	{
		while(_members.Count > 0)
		{
			var item = _members[0];
			_members.Remove(item);
			Destroy(item.gameObject);
		}

		// Scaling to zero hides the panel while leaving this component active, and Open restores
		// the scale to one.
		_rect.localScale = Vector3.zero;
	}
}
