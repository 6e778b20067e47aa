/*
 * Detail popup for one Avatar showing its picture, name, description and live health, with a
 * button that hurts it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAvatarCard : MonoBehaviour
{
    [SerializeField]
    private Image		_picture;
    [SerializeField]
    private Image		_icon;
	[SerializeField]
	private Text		_name;
	[SerializeField]
	private Text		_health;
	[SerializeField]
	private UILifeBar	_healthBar;
	[SerializeField]
	private Text		_description;

	[SerializeField]
	private Button		_sacrifice;

	private Avatar		_target;
	
	public void	Set(Avatar target)
	{
		_target = target;

		_picture.sprite = target.Picture;
		_icon.sprite = target.Icon;

		if (target.Icon == null)
		{
			_icon.gameObject.SetActive(false);			
		}

		_name.text = target.Surname;
		_description.text = target.Description;

		// Calling the handler directly fills the text and bar before any change arrives; its
		// argument is unused.
		OnHealthChanged(0);
		target.OnValueChanged += OnHealthChanged;

		// Each press deals 5 damage through ReceiveDamages, so enough presses kill the avatar and
		// remove it from the horde.
		_sacrifice.onClick.AddListener(() => _target.ReceiveDamages(5));
		
	}

	private void OnDestroy()
	{
		_target.OnValueChanged -= OnHealthChanged;
	}

	private void OnHealthChanged(int value)
	{
		_health.text = _target.CurrentLife.ToString();
		_healthBar.Set(_target.GetPercentLife());
	}
}
