/*
 * Two Unity property attributes holding read-only tooltip text, set once in the constructor; the
 * ranged one also stores min and max bounds.
 */
using UnityEngine;

public class RangedTooltipAttribute : PropertyAttribute
{
    public readonly float min;
    public readonly float max;
    public readonly string text;

    public RangedTooltipAttribute(string text, float min, float max)
    {
        this.text = text;
        this.min = min;
        this.max = max;
    }
}

public class TooltipAttribute : PropertyAttribute
{
    public readonly string text;

    public TooltipAttribute(string text)
    {
        this.text = text;
    }
}
