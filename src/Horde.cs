/*
 * Holds the party's members and its shared supply, tools and favor. Start gathers every child
 * Avatar, subscribes OnClick to GameManager.ClickHorde and fills the resources from their starting
 * values, which also act as caps. Update consumes supply on a repeating timer and, while camping,
 * heals members on another; each coroutine clears a flag that lets Update start the next round.
 * Event scripts add resources through the Change methods, UIHorde's buttons call Camp and
 * BuildTotem, and Avatar.Kill reaches Lose, which notifies OnMemberLost and ends the game when
 * nobody is left.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Horde : Singleton<Horde>
{
	public	List<Avatar>	Members { get; private set; }
	public	BoxCollider		Collider { get; private set; }

	[SerializeField]
	private int				_walkingSpeed;

	[SerializeField]
	private int				_startingSupply;
	[SerializeField]
	private int				_startingTools;
	[SerializeField]
	private int				_startingFavor;
	
	[SerializeField]
	private int				_supplyConsumptionTic;
	[SerializeField]
	private int				_supplyConsumptionAmount;
    [SerializeField]
    private int				_lifeAvatarRegen;
    [SerializeField]
    private float			_lifeAvatarRegenTime;
    [SerializeField]
    private int				_medicModifier;
    [SerializeField]
    private int				_campingCost;
	[SerializeField]
	private	int				_totemCost;

	[SerializeField]
	private	UIHorde			_uiHorde;
	[SerializeField]
	private	GameObject		_totem;

	/// <summary>
	/// Whether the UIHorde panel is shown; OnClick toggles it, and Camp or Lose reset it when they
	/// close the panel.
	/// </summary>
	private	bool			_isOpen;

	public	int				CurrentSupply { get; private set; }
	public	int				CurrentTools { get; private set; }
	public	int				CurrentFavor { get; private set; }

	public  bool			 IsCamping { get; set; }
	public  bool			 IsWalking { get; set; }


	private	bool			isConsumeSupply;
	private bool            isGainLife;

	public	ItemChanged<Avatar>		OnMemberLost;

	private void	Start()
	{
		Collider = GetComponent<BoxCollider>();

		Members = new List<Avatar>();

		Avatar[] array = GetComponentsInChildren<Avatar>();

		foreach (var member in array)
		{
			Members.Add(member);
		}

		GameManager.Instance.ClickHorde += OnClick;

		CurrentSupply = _startingSupply;
		CurrentTools = _startingTools;
		CurrentFavor = _startingFavor;

		SetRessources();
	}

	private void	Update()
	{
		// Supply is taken at once and again each time the timer coroutine clears the flag, so one
		// round runs at a time.
		if (!isConsumeSupply)
		{
			isConsumeSupply = true;
			LoseSupply();
			StartCoroutine(Timer(_supplyConsumptionTic));
		}
		if (IsCamping && !isGainLife)
		{
		    isGainLife = true;
            StartCoroutine(GainLifeTimer(_lifeAvatarRegenTime));
        }
	}

	private IEnumerator		Timer(float time)
	{
		yield return new WaitForSeconds(time);
		isConsumeSupply = false;
	}
	
    private IEnumerator		GainLifeTimer(float time)
    {
        // Having any medic multiplies every member's regen by _medicModifier. The heal happens
        // before the wait, so camping heals at once and then every interval.
        Avatar medic = Members.Find(x => x.Type == EAvatarType.Medic);

        foreach (var member in Members)
        {
            if (medic)
            {
                member.ReceiveHeal(_lifeAvatarRegen * _medicModifier);
            }
            else
            {
                member.ReceiveHeal(_lifeAvatarRegen);
            }
        }

        yield return new WaitForSeconds(time);
        isGainLife = false;
    }

    public void 	ChangeSupply(int value)
	{
		// Gains are refused at the cap and clamped to it: with cap 100 and supply 90, +20 adds
		// only 10. Losses are applied in full, so supply can go negative.
		if (CurrentSupply >= _startingSupply && value > 0) return ;

		int		newValue = (CurrentSupply + value > _startingSupply) ? _startingSupply - CurrentSupply : value;

		CurrentSupply += newValue;
		UIRessources.Instance.SupplyCount.text = CurrentSupply.ToString();

		if (CurrentSupply <= 0)
		{
			// Iterates over a copy because the damage can kill a member, and Lose then removes it
			// from Members.
			foreach (var member in Members.ToArray())
			{
				member.ReceiveDamages(_supplyConsumptionAmount);
			}
		}

        // Each hint shows once; the First* flags live on GameManager and are reset in its Start.
        if (CurrentSupply < 50 && GameManager.Instance.FirstLowLife)
        {
            GameManager.Instance.FirstLowLife = false;
            Avatar cook = Horde.Instance.Members.Find(x => x.Type == EAvatarType.Cook);
			GameManager.Instance.PopUp(cook, "We are low in supply... Let's hope for a lucky discovery, or we will have to tie our belts.");
        }

        if (CurrentSupply <= 0 && GameManager.Instance.FirstNoFood)
        {
            GameManager.Instance.FirstNoFood = false;
            Avatar cook = Horde.Instance.Members.Find(x => x.Type == EAvatarType.Cook);
			GameManager.Instance.PopUp(cook, "You have no food left and your crew begin to die little by little of starving. Maybe a pray will help… or not.");
        }
    }

	public void 	ChangeTools(int value)
	{
		// Unlike ChangeSupply, this returns at the cap for any sign of value; below the cap, gains
		// are clamped the same way.
		if (CurrentTools >= _startingTools) return ;

		int		newValue = (CurrentTools + value > _startingTools) ? _startingTools - CurrentTools  : value;

		CurrentTools += newValue;

		UIRessources.Instance.ToolsCount.text = CurrentTools.ToString();
	}

	public void 	ChangeFavor(int value)
	{
		if (CurrentFavor >= _startingFavor) return ;

		int newValue = (CurrentFavor + value > _startingFavor) ? _startingFavor - CurrentFavor : value;

		CurrentFavor += newValue;
	}

    private void 	LoseSupply()
    {
		UIRessources.Instance.SupplyCount.text = CurrentSupply.ToString();
		ChangeSupply(-_supplyConsumptionAmount);
	}

	private void	SetRessources()
	{
		UIRessources.Instance.SupplyCount.text = CurrentSupply.ToString();
		UIRessources.Instance.ToolsCount.text = CurrentTools.ToString();
	}

	public void	Lose(Avatar target)
	{
		Members.Remove(target);

		// Handlers such as UIHorde.MemberLost drop the member's row and card.
		OnMemberLost(target);
		
		UIHorde.Instance.RemoveTarget(target);

		if (Members.Count == 0)
		{
			GameManager.Instance.GameOver();
			UIHorde.Instance.Close();
			_isOpen = false;
		}
	}
		
	public void	Camp()
	{
        // Camping toggles. The first call spends 5 tools and shows the camp, and the next call
        // closes the panel and packs up; with fewer than 5 tools nothing happens.
        if (IsCamping)
		{
            UIHorde.Instance.Close();
            _isOpen = false;
            IsCamping = false;
            gameObject.transform.FindChild("Campement").GetComponent<Animator>().SetBool("isShow", false);
        }
        else
		if (CurrentTools >= 5)
		{
		
		    foreach (Avatar member in Members)
		    {
		        member.gameObject.GetComponent<Animator>().SetBool("isWalking", false);
		    }
		    IsCamping = true;

		    CurrentTools -= 5;
		    UIRessources.Instance.ToolsCount.text = CurrentTools.ToString();
            gameObject.transform.FindChild("Campement").GetComponent<Animator>().SetBool("isShow", true);
        }
	}

	public void	Fight()
	{
		
	}

	public void 	BuildTotem()
	{
		if (CurrentTools >= _totemCost)
			CurrentTools -= _totemCost;
		UIRessources.Instance.ToolsCount.text = CurrentTools.ToString();
		
		var		totem = Instantiate(_totem, transform.position, transform.rotation);
		totem.transform.SetParent(GameObject.Find("Premier Plan").transform);
	}

	public void 	OnClick()
	{
		if (!_isOpen)
		{
			_uiHorde.Open();
		}
		else
		{
			_uiHorde.Close();
		}

		_isOpen = !_isOpen;
	}
}
