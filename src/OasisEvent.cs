/*
 * Trigger zone that adds supply to the horde on entry and then once per _ticDelay while the horde
 * stays inside, up to a lifetime cap per oasis.
 */
using UnityEngine;

public class OasisEvent : GameEvent
{
	// Controls
	[SerializeField]
	protected	int			_supplyValue;
	[SerializeField]
	protected	int			_supplyMax;
	[SerializeField]
	protected	int			_cookModifier;

	// Infos
	protected	
				EDecorType	type;

	// Privates
	private		int			_addedSupply = 0;

	private Avatar  cook;

	protected override void OnTriggerEnter(Collider other)
	{
        _startTime = Time.time;
		cook = Horde.Instance.Members.Find(x => x.Type == EAvatarType.Cook);
		
		if (GameManager.Instance.FirstOasis)
		{
		 	GameManager.Instance.FirstOasis = false;
			Avatar speaker = Horde.Instance.Members[Random.Range(0, Horde.Instance.Members.Count)];
			GameManager.Instance.PopUp(speaker, "This oasis is a horn of plenty, you find more supplies than you expected.");
		}
		// With a cook, both each tic and the cap are multiplied: value 10, max 50 and modifier 2
		// give 20 per tic up to 100.
		if (_addedSupply < (cook != null ? _supplyMax * _cookModifier : _supplyMax))
			Tic();
	}

	protected override void OnTriggerStay(Collider other)
	{
		// Uses the cook found on entry.
		int		supMax = cook != null ? _supplyMax * _cookModifier : _supplyMax;

		if (Time.time - _lastTic > _ticDelay && _addedSupply < supMax)
		{
			Tic();
		}
	}

	void	Tic()
	{
		_lastTic = Time.time;

		int currentSupply = cook != null ? _supplyValue * _cookModifier : _supplyValue;

		Horde.Instance.ChangeSupply(currentSupply);
		// Counts the amount requested, not what ChangeSupply kept after clamping.
		_addedSupply += currentSupply;
	}
}
