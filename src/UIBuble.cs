/*
 * Speech bubble popup that shows a message with its speaker's picture and name, and destroys
 * itself when its OK button is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBuble : MonoBehaviour
{
	[SerializeField]
	private Button	_okButton;
	[SerializeField]
	private Text	_speakerName;
	[SerializeField]
	private Text	_text;
	[SerializeField]
	private Image	_speakerSprite;

	[SerializeField]
	private Sprite	_defaultSprite;

	private void	Start()
	{
		_okButton.onClick.AddListener(Close);
	}

	public void	Set(string text, Avatar speaker = null)
	{
		_text.text = text;

		if (speaker != null)
		{
			_speakerSprite.sprite = speaker.Picture;
			_speakerName.text = speaker.Surname;
		}
		else
		{
			// With no speaker, the name is hidden and a default picture is shown.
			_speakerName.gameObject.SetActive(false);
			_speakerSprite.sprite = _defaultSprite;
		}
	}

	public void		Close()
	{
		Destroy(gameObject);
	}
}
