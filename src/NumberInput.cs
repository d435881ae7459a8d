/*
 * A stepper that keeps Value between MinValue and MaxValue, clamping on enable and on each step.
 * It mirrors Value in Label and calls OnChange after every step, even when clamping left Value
 * unchanged.
 */
using UnityEngine;
using System;

public class NumberInput : MonoBehaviour {
	public UILabel Label;
	public int Value;
	public int MinValue;
	public int MaxValue;
	public Action OnChange;
	
	public void OnEnable()
	{
		if(Value < MinValue)
		{
			Value = MinValue;
		}
		
		if(Value > MaxValue)
		{
			Value = MaxValue;
		}
		
		Label.text = Value.ToString();
	}
	
	public void OnNext()
	{
		Value++;
		if(Value > MaxValue)
		{
			Value = MaxValue;
		}
		
		Label.text = Value.ToString();
		
		if(OnChange != null)
		{
			OnChange();
		}
	}
	
	public void OnPrev()
	{
		Value--;
		if(Value < MinValue)
		{
			Value = MinValue;
		}
		
		Label.text = Value.ToString();
		
		if(OnChange != null)
		{
			OnChange();
		}
	}
}
