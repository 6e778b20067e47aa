/*
 * Trigger zone that grants favor on entry and each _ticDelay afterwards, multiplied while camping,
 * until its running total reaches _favorMax.
 */
using UnityEngine;

public class RuinsEvent : GameEvent
{
	// Controls
	[SerializeField]
	
	protected	int			_favorValue;
	[SerializeField]
	protected	int			_favorMax;
	[SerializeField]
	protected	int			_campModifier;

	// Privates
	private		int			_addedFavor = 0;

	protected override void OnTriggerEnter(Collider other)
	{
        _startTime = Time.time;
		if (_addedFavor < _favorMax)
			Tic();
	}

	protected override void OnTriggerStay(Collider other)
	{
		// The cap is checked before the tic, so the total can overshoot: value 5, modifier 3 and
		// max 20 while camping give 15, then 30.
		if (Time.time - _lastTic > _ticDelay && _addedFavor < _favorMax )
		{
			Tic();
		}
	}

	void	Tic()
	{
		_lastTic = Time.time;
		int toSend = (Horde.Instance.IsCamping) ? _favorValue * _campModifier : _favorValue;
		Horde.Instance.ChangeFavor(toSend);
		_addedFavor += toSend;
	}
}
