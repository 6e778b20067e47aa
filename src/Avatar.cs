/*
 * A party member that holds life points, caps heals at its maximum and reports each change through
 * OnValueChanged. Once life reaches zero or below, it asks the Horde singleton to remove it.
 */
using UnityEngine;

public class Avatar : MonoBehaviour
{
	[SerializeField]
    protected EAvatarType		_type;
	[SerializeField]
	protected	int				_maxLife;
	[SerializeField]
	protected	int				_damages;
	[SerializeField]
	protected	string			_name;
	[SerializeField]
	protected	string			_description;

	[SerializeField]
	protected	Sprite			_picture;
	[SerializeField]
	protected	Sprite			_icon;

	public		ValueChanged	OnValueChanged;

	public		string			Name { get; private set; }
	public		int				CurrentLife { get; set; }

	public		EAvatarType		Type { get { return _type; } }
	public		Sprite			Picture { get { return _picture; } }
	public		Sprite			Icon { get { return _icon; } }
	public		string			Surname { get { return _name; } }
	public		string			Description { get { return _description; } }

	public void		Start()
	{
		CurrentLife = _maxLife;
	}

	public int		GetPercentLife()
	{
		// InverseLerp clamps to 0..1 and the cast truncates: 30 of 40 gives 75, and any life at or
		// below zero gives 0.
		return (int)(Mathf.InverseLerp(0, _maxLife, CurrentLife) * 100);
	}
	
	public virtual void		ReceiveDamages(int val)
	{
		CurrentLife -= val;

		if (OnValueChanged != null)
			OnValueChanged(val);

		if (CurrentLife <= 0)
		{
			Kill();
		}

	}
	public virtual void		ReceiveHeal(int val)
	{
		// Heals stop at the maximum: 38 + 5 with a maximum of 40 gives 40, yet listeners still
		// receive the requested 5.
		CurrentLife = (CurrentLife + val > _maxLife) ? _maxLife : CurrentLife + val;

		if (OnValueChanged != null)
			OnValueChanged(val);
	}

	public virtual void		Kill()
	{
		Horde.Instance.Lose(this);
	}

	public virtual void		Sacrifice()
    {
	    Kill();
    }
}
