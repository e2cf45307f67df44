/*
 * Serializable record of a target vector, a per-axis vector AxisBool, the kind of destination and
 * a relative flag, editable in the inspector.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Destination
{
    [SerializeField]
    public Vector3 Position;

    [SerializeField]
    public Vector3 AxisBool;

    [SerializeField]
    public DestinationType DestinationType;

    [SerializeField, Tooltip("Setting this will enable to subtract position/scale from the target over and over again")]
    public bool IsRelative;

    /// <summary>
    /// A destination built here defaults to DestinationType.Position and is never relative,
    /// whatever the caller wants.
    /// </summary>
    public Destination(Vector3 i_DestinationPosition, Vector3 i_AxisBool, DestinationType i_DestinationType = DestinationType.Position)
    {
        this.Position = i_DestinationPosition;
        this.AxisBool = i_AxisBool;
        this.DestinationType = i_DestinationType;
        this.IsRelative = false;
    }
}
