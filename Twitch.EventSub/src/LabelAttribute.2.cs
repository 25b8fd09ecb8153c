using System;

/// <summary>
/// is a label attribute
/// </summary>
/// <seealso cref="Attribute"/>
public class LabelAttribute : Attribute
{
    /// <summary>
    /// gets or sets the label
    /// </summary>
    /// <value>
    /// The label.
    /// </value>
    public string Label { get; set; }
}
