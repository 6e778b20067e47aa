/*
 * Trigger zone that gives the horde tools on entry and each _ticDelay after, shows a one-time hint
 * at the first wreck, and raises both the per-tic amount and the cap when an engineer is present.
 */
using UnityEngine;

public class WreckEvent : GameEvent
{
	// Controls
	[SerializeField]
	protected	int			_toolsValue;
	[SerializeField]
	protected	int			_toolsMax;
	[SerializeField]
	protected	int			_engineerModifier;

	protected EDecorType type = EDecorType.Wreck;
	// Privates
	private int			_addedTools = 0;

	private Avatar engineer;

	protected override void OnTriggerEnter(Collider other)
	{
        _startTime = Time.time;
		if (GameManager.Instance.FirstWreck)
		{
		 	GameManager.Instance.FirstWreck = false;
			// The int overload's upper bound is exclusive, so any member index can be picked.
			Avatar speaker = Horde.Instance.Members[Random.Range(0, Horde.Instance.Members.Count)];
			GameManager.Instance.PopUp(speaker, "This spaceship wreck could be useful. You collected some material which can be used to build a shelter.");
		}
			
		engineer = Horde.Instance.Members.Find(x => x.Type == EAvatarType.Engineer);
		if (_addedTools < (engineer != null ? _toolsMax * _engineerModifier : _toolsMax))
			Tic();
	}

	protected override void OnTriggerStay(Collider other)
	{
		// Relies on the engineer found on entry.
		int		toolsMax = engineer != null ? _toolsMax * _engineerModifier : _toolsMax;

		if (Time.time - _lastTic > _ticDelay &&  _addedTools < toolsMax)
		{
			Tic();
		}
	}

	void	Tic()
	{
		_lastTic = Time.time;

		int currentTools = engineer != null ? _toolsValue * _engineerModifier : _toolsValue;

		Horde.Instance.ChangeTools(currentTools);
		// Counts what was requested; ChangeTools may keep less, or nothing at the cap.
		_addedTools += currentTools;
	}
}
