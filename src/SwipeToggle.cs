/*
 * Sets a toggle by swipe direction. Once the drag since the last press passes Sens, a rightward
 * drag sets the opposite of LeftValue and a leftward drag sets LeftValue. It then plays the sound
 * if present and ignores drags until the next press.
 */
using UnityEngine;


public class SwipeToggle : MonoBehaviour
{
	public UIToggle Toggle;
	public UIPlaySound Sound;

	public float Sens = 25f;
	public bool LeftValue;

	Vector2 _drag;
	bool _complete;

	public void Start()
	{
		Sound = GetComponent<UIPlaySound>();
	}

	public void OnPress(bool value)
	{
		if(value)
		{
			_drag.x = 0f;
			_drag.y = 0f;

			_complete = false;
		}
	}

	public void OnDrag(Vector2 move)
	{
		if (_complete)
		{
			return;
		}

		_drag += move;

		if(_drag.x > Sens)
		{
			Toggle.value = !LeftValue;
			_complete = true;

			if(Sound != null)
			{
				Sound.Play();
			}
		}

		if(_drag.x < -Sens)
		{
			Toggle.value = LeftValue;
			_complete = true;
			
			if(Sound != null)
			{
				Sound.Play();
			}
		}
	}
}
