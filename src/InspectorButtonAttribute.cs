/*
 * Attribute that stores a method name, a type and a button width. An editor drawer can read these
 * values to put a button in the inspector.
 */
using UnityEngine;

[System.AttributeUsage(System.AttributeTargets.All)]
public class InspectorButtonAttribute : PropertyAttribute {
    /// <summary>
    /// Static default copied into each attribute when it is created, so changing it affects only
    /// attributes made afterwards.
    /// </summary>
    public static float kDefaultButtonWidth = 80;
    public readonly string MethodName;
    public System.Type type;
    private float _buttonWidth = kDefaultButtonWidth;

    public InspectorButtonAttribute(string MethodName, System.Type type) {
        this.MethodName = MethodName;
        this.type = type;

    }

    public float ButtonWidth {
        get { return _buttonWidth; }
        set { _buttonWidth = value; }
    }
}
