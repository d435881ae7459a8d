/*
 * Steps an index through parallel inspector arrays of sprite names, name keys and complexity
 * values. Each Set shows the entry's localized name and sprite and writes its value into
 * Battle.Complexity.
 */
using System;
using UnityEngine;

public class ComplexityControl : MonoBehaviour
{
    public UISprite Character;
    public string[] Characters;
    public string[] Names;
    public float[] ComplexityConts;
    public UILabel Label;
    public int Index;

    public void Start()
    {
        Index = 0;
        Set();
    }

    public void OnEnable()
    {
        Set();
    }

    public void Next()
    {
        // The bounds use Names, so Characters and ComplexityConts need at least as many entries.
        if (Index == Names.Length - 1) {return;}
        Index++;
        Set();
    }

    public void Prev()
    {
        if (Index == 0) {return;}
        Index--;
        Set();
    }

    public void Set()
    {
        Label.text = Localization.Get(Names[Index]);
        Character.spriteName = Characters[Index];
        Character.MakePixelPerfect();
        Battle.Complexity = ComplexityConts[Index];
    }
}
