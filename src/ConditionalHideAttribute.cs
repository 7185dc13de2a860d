using System;
using UnityEngine;

/// <summary>
/// Attribute used to make a field be visible only in inspector if a bool condition is true.
/// Additionally the field can be also hidden in inspector, but then only affects 
/// the visibility of the field if the condition is true and the field is shown.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class | AttributeTargets.Struct, Inherited = true)]
public class ConditionalHideAttribute : PropertyAttribute
{
    //The name of the bool field that will be in control
    public string ConditionalSourceField = string.Empty;
    //TRUE - hide in inspector / FALSE - disable in inspector 
    public bool HideInInspector = false;

    /// <summary>
    /// Defaults to disabling the field rather than hiding it when the condition is false.
    /// </summary>
    public ConditionalHideAttribute(string conditionalSourceField)
    {
        this.ConditionalSourceField = conditionalSourceField;
        this.HideInInspector = false;
    }

    public ConditionalHideAttribute(string conditionalSourceField, bool hideInInspector)
    {
        this.ConditionalSourceField = conditionalSourceField;
        this.HideInInspector = hideInInspector;
    }
}
