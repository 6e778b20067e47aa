/*
 * Base for trigger zones; subclasses pace repeated rewards with _ticDelay and _lastTic while a
 * collider stays inside, and stamp _startTime on entry.
 */
using UnityEngine;

public abstract class GameEvent : MonoBehaviour
{ 
	// Controls
	[SerializeField]
	protected	float		_ticDelay;

	// Privates
	protected	float		_lastTic;
	protected   float       _startTime;

	protected	abstract void		OnTriggerStay(Collider other);
	protected	abstract void		OnTriggerEnter(Collider other);
}
