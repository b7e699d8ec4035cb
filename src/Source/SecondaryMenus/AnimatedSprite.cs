using UnityEngine;
using UnityEngine.UI;

// Plays its sprites once on its Image, a frame every frameTime seconds.
public class AnimatedSprite : MonoBehaviour
{
	public Sprite[] sprites;
	public float frameTime = 0.05f;

	private Image _image;
	private float _time = -1f;

	public void StartAnim()
	{
		_image = GetComponent<Image>();
		_time = 0f;
	}

	void Update()
	{
		if (_time < 0f || sprites == null || sprites.Length == 0)
			return;
		int frame = (int)(_time / frameTime);
		if (frame >= sprites.Length) {
			_time = -1f;
			return;
		}
		_image.sprite = sprites[frame];
		_time += Time.deltaTime;
	}
}
