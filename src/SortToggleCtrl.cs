/*
 * A column sort button with states 0 off, 1 up and -1 down. A click resets the button that was
 * active before, goes from 0 to 1 and then alternates between 1 and -1, and asks EditorScreen to
 * sort again.
 */
using System;
using UnityEngine;

public class SortToggleCtrl : MonoBehaviour {

	public static SortToggleCtrl CurrentSort;
	public GameObject UpSprite;
	public GameObject DownSprite;


	private int _value;
	public int Value
	{
		get
		{
			return _value;
		}
		set
		{
			_value = value;
			UpSprite.SetActive(value > 0);
			DownSprite.SetActive(value < 0);
		}
	}

	public void Start()
	{
		Value = 0;
	}

	public void OnClick()
	{
		if(CurrentSort != null && CurrentSort != this)
		{
			CurrentSort.Value = 0;
		}

		CurrentSort = this;
		
		if(Value == 0)
		{
			Value = 1;		
		}
		else if(Value == 1)
		{
			Value = -1;
		}
		else if(Value == -1)
		{
			Value = 1;
		}

		EditorScreen.Instance.Sort();
	}
}
