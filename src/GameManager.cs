/*
 * Drives the per-frame game loop from player input and timers. A mouse click whose ray hits the
 * horde's collider invokes ClickHorde, which Horde subscribes to. Holding Space sets the walking
 * flags on the decor manager and Horde, plays walking animations and counts walked seconds. Every
 * two seconds it may roll for a roadside event, and GenerateEvent then spawns an oasis or wreck
 * prefab on a parallax plan. PopUp shows speech bubbles through UIHorde, and the First* flags let
 * other scripts show each hint once.
 */
using UnityEngine;


public class GameManager : Singleton<GameManager>
{
	[SerializeField]
	private float			_timeBetweenEvents;
	[SerializeField]
	private float			_walkingTimeBetweenEvents;
	[SerializeField]
	private float			_baseEventProbability;
	[SerializeField]
	private	float			_probabilityModifier;
	public GameObject		BublePrefab;

	/// <summary>
	/// Chance in percent that the next roll spawns an event; it rises by _probabilityModifier after
	/// each miss and returns to the base after a hit.
	/// </summary>
	private float			_currentEventProbability;
	/// <summary>
	/// Whole seconds spent walking since the last event, counted in Update while Space is held.
	/// </summary>
	private float			_timeWalked = 0.0f;
	
    private float           _secondTic;
	private float			_previousTic;
	private float			_previousEventTime;

	/// <summary>
	/// Kind of the previous event, which GenerateEvent never repeats; it starts at the enum's zero
	/// value.
	/// </summary>
	private EDecorType		_lastEvent;

	[SerializeField]
	private Transform 		_mainCanvas;

	[SerializeField]
	private	ParallaxScript	_centralPlan;
	[SerializeField]
	private	ParallaxScript	_firstPlan;

	[SerializeField]
	private	GameObject _planCentralGameObject;

	public	Transform		MainCanvas { get { return _mainCanvas; } }
	public	ParallaxScript	CentralPlan { get; private set; }
	public	ParallaxScript	PlanCentralGameObject { get; private set; }

	[SerializeField]
	private	GameObject		_oasisPrefab;
	[SerializeField]
	private	GameObject		_wreckPrefab;

	public	ClickAction		ClickHorde;

	public bool FirstOasis = true;
	public bool FirstWreck = true;

	public bool StartingStep = true;

	public string FighterDesc = "Lorem ipsum dolor sit amet, consectetur adipiscing elit. Curabitur cursus molestie nisl sit amet sodales. Mauris lobortis ligula ut blandit cursus. Aenean sed scelerisque lorem, ac tempus nulla.";
	public string MedicDesc = "Lorem ipsum dolor sit amet, consectetur adipiscing elit. Curabitur cursus molestie nisl sit amet sodales. Mauris lobortis ligula ut blandit cursus. Aenean sed scelerisque lorem, ac tempus nulla.";
	public string EngineerDesc = "Lorem ipsum dolor sit amet, consectetur adipiscing elit. Curabitur cursus molestie nisl sit amet sodales. Mauris lobortis ligula ut blandit cursus. Aenean sed scelerisque lorem, ac tempus nulla.";
	public string CookDesc = "Lorem ipsum dolor sit amet, consectetur adipiscing elit. Curabitur cursus molestie nisl sit amet sodales. Mauris lobortis ligula ut blandit cursus. Aenean sed scelerisque lorem, ac tempus nulla.";
	public string PeonDesc = "Lorem ipsum dolor sit amet, consectetur adipiscing elit. Curabitur cursus molestie nisl sit amet sodales. Mauris lobortis ligula ut blandit cursus. Aenean sed scelerisque lorem, ac tempus nulla.";

    public bool FirstSacrifice = true;
    public bool FirstTotem = true;
    public bool FirstLowLife = true;
    public bool FirstNoFood = true;

	private void	Start()
    {
		_previousTic = Time.time;
		_previousEventTime = Time.time;
		_currentEventProbability = _baseEventProbability;
        FirstOasis = true;
        FirstWreck = true;

        StartingStep = true;

        FirstSacrifice = true;
        FirstTotem = true;
        FirstLowLife = true;
        FirstNoFood = true;
    }

    private void	Update()
	{
		RaycastHit	hitInfo;


		// The ray starts at the mouse's world point and runs along +Z, so only a hit on the
		// horde's own collider counts as a click on it.
		if (Input.GetButtonDown("Fire1") && Physics.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector3.forward, out hitInfo) && hitInfo.collider == Horde.Instance.Collider)
		{
			ClickHorde();
		}

        if (Input.GetKey(KeyCode.Space) && !Horde.Instance.IsCamping)
        {
		    DecorsManagerScript.Instance.caravaneIsWalking=true;
            Horde.Instance.IsWalking = true;

			// Counts at most one walked second per elapsed second of holding Space.
			if (Time.time - _secondTic > 1)
			{
                _timeWalked++;
				_secondTic = Time.time;
			}
        }
        else
        {
		   DecorsManagerScript.Instance.caravaneIsWalking=false;
            Horde.Instance.IsWalking = false;
        }

		if (Input.GetKeyDown(KeyCode.Space) && !Horde.Instance.IsCamping)
		{
			GameObject.Find("UITop").GetComponent<Animator>().SetBool("isShow", true);
            GameObject.Find("UITitle").GetComponent<Animator>().SetBool("isShow", false);

            foreach (var avatar in Horde.Instance.Members)
            {
                avatar.gameObject.GetComponent<Animator>().SetBool("isWalking", true);
            }
        }


		if (Input.GetKeyUp(KeyCode.Space))
		{
            foreach (var avatar in Horde.Instance.Members)
            {
                avatar.gameObject.GetComponent<Animator>().SetBool("isWalking", false);
            }
        }

		// Rolls only every two seconds, and only once both the time gap and the walked-time gap
		// since the last event are met.
		if (Time.time - _previousTic > 2.0f)
		{
			_previousTic = Time.time;
	
			if (Time.time - _previousEventTime >= _timeBetweenEvents && _timeWalked >= _walkingTimeBetweenEvents)
			{
				float	randomVal = Random.Range(0.0f, 100.0f);

				// Example with base 20 and modifier 10: a roll of 20 or more misses, so the next
				// check needs under 30, then under 40. A hit resets the timers, the walked time
				// and the chance before spawning.
				if (randomVal >= _currentEventProbability)
				{
					_currentEventProbability += _probabilityModifier;
				}
				else
				{
					_previousEventTime = Time.time;
					_timeWalked = 0;
					_currentEventProbability = _baseEventProbability;
					GenerateEvent();
				}
			}
		}
	}

	public void	GenerateEvent()
	{
		EDecorType	eventType = 0;

		do
		{
			// The int overload's upper bound is exclusive, so this draws 0 or 1. The loop redraws
			// until the pick differs from the last one, so picks alternate.
			eventType = (EDecorType)Random.Range(0, 2);

		} while (eventType == _lastEvent);

		_lastEvent = eventType;


		ParallaxScript	plan = _centralPlan;
		GameObject		prefab = null;

		switch (eventType)
		{
			case EDecorType.Oasis:
				prefab = _oasisPrefab;
			break;

			case EDecorType.Wreck:
				prefab = _wreckPrefab;
				plan = _firstPlan;
			break;
		}

		// Wrecks go on the first plan and everything else on the central plan; the second argument
		// tells the plan which one it is.
		plan.GenerateEvent(prefab, plan == _firstPlan);
	}

	public string GetDesc(EAvatarType type)
	{
		switch (type)
		{
			case EAvatarType.Fighter:
				return FighterDesc;
			case EAvatarType.Medic:
				return MedicDesc;
			case EAvatarType.Engineer:
				return EngineerDesc;
			case EAvatarType.Cook:
				return CookDesc;
			case EAvatarType.Peon:
				return PeonDesc;
		}
		
		return "No description";
	}

	public void		PopUp(Avatar speaker, string message)
	{
		// The new bubble is registered with UIHorde, which closes any open card or bubble, and is
		// then parented to the main canvas.
		var		bubleGO = Instantiate(BublePrefab);
		var		buble = bubleGO.GetComponent<UIBuble>();

		buble.Set(message, speaker);

		UIHorde.Instance.SetBuble(buble);

		bubleGO.transform.SetParent(MainCanvas);
	}

	public void 	GameOver()
	{
		Debug.Log("GameOver");
	}
}
