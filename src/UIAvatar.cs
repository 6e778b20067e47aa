/*
 * One row of the horde panel: shows an Avatar's picture, icon and life bar, keeps the bar updated
 * through the avatar's OnValueChanged, and opens a detail card on click.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

public class UIAvatar : MonoBehaviour
{
    /// <summary>
    /// Index 0 colors the bar's background and index 1 its foreground, so the list needs at least
    /// two entries.
    /// </summary>
    [SerializeField]
    private List<Color>	_lifebarColors = new List<Color> { Color.red, Color.green };
	[SerializeField]
	private Image		_picture;
	[SerializeField]
	private Image		_icon;

	[SerializeField]
	private UILifeBar	_healthBar;

	[SerializeField]
    private GameObject	_avatarCardPrefab;

	public	Avatar		Target { get; private set; }
	public	UIAvatarCard		Card { get; private set; }

	private void	Start()
	{
	    _healthBar.Background.color = _lifebarColors[0];
	    _healthBar.Foreground.color = _lifebarColors[1];
		GetComponent<Button>().onClick.AddListener(OnClick);
	}

	public void Set(Avatar target)
	{
		Target = target;

		_picture.sprite = target.Picture;
		_icon.sprite = target.Icon;

		if (_icon.sprite == null)
		{
			_icon.gameObject.SetActive(false);
		}

		_healthBar.Set(target.GetPercentLife());

		// The handler is removed when this row is destroyed.
		target.OnValueChanged += HealthChanged;
	}

	private void	OnDestroy()
	{
		// Set must have run before this row is destroyed, since Target is read here.
		Target.OnValueChanged -= HealthChanged;
	}

	private void	HealthChanged(int val)
	{
        _healthBar.Set(Target.GetPercentLife());
    }

	public void		OnClick()
	{
		SetCard(Target);
	}

	private void	SetCard(Avatar target)
	{
		// The card goes through UIHorde, which closes any open card or bubble, and is then
		// centered on the main canvas.
		var		cardGO = Instantiate(_avatarCardPrefab);

		Card = cardGO.GetComponent<UIAvatarCard>();
		Card.Set(target);

		UIHorde.Instance.SetCard(Card);

		cardGO.transform.SetParent(GameManager.Instance.MainCanvas);
		cardGO.GetComponent<RectTransform>().localPosition = Vector3.zero;
	}
}
