/*
 * Exposes the two Inspector-assigned images and shows a value by scaling the foreground's x axis.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILifeBar : MonoBehaviour {

    // Assigned through Inspector
	[SerializeField]
    private Image _background;
    [SerializeField]
    private Image _foreground;

    public Image Background {
        get {
            return _background;
        }
    }

    public Image Foreground {
        get {
            return _foreground;
        }
    }

    public void Set(int value) {
        var scale = _foreground.rectTransform.localScale;
        // InverseLerp maps 0–100 to 0–1 and clamps, so 50 gives 0.5 and 150 gives 1.
        scale.x = Mathf.InverseLerp(0f, 100f, value);
        _foreground.rectTransform.localScale = scale;
    }
}
