/*
 * After the first input signal, snapshots the local pose of this transform and its listed children
 * every frame into a newest-first list. Pressing U replays that list backwards one entry per
 * frame, making rigidbodies kinematic, until the list is empty and recording stops.
 */
using System.Collections.Generic;
using UnityEngine;

public class Record : MonoBehaviour
{
    public List<RecordObject> RecordedTransforms = new List<RecordObject>();
    private bool m_IsRewind;
    private bool m_Active;
    public Transform[] childs;
    private void OnEnable()
    {
        SignalProvider.OnInputReceived += OnInputReceived;
    }

    private void OnDisable()
    {
        SignalProvider.OnInputReceived -= OnInputReceived;
    }

    /// <summary>
    /// Each input records a snapshot immediately and switches back to recording mode, even in the
    /// middle of a rewind.
    /// </summary>
    private void OnInputReceived(Enums.eDirection i_CubeDirection)
    {
        record();
        m_Active = true;
        m_IsRewind = false;
    }

    private void record()
    {
        foreach (Transform child in childs)
        {
            // Inserting at index 0 keeps the newest snapshot first; per call the root is inserted
            // last, so it ends up ahead of its children.
            RecordedTransforms.Insert(0, new RecordObject(child, child.localPosition, child.localRotation, child.localScale));
        }
        RecordedTransforms.Insert(0, new RecordObject(transform, transform.localPosition, transform.localRotation, transform.localScale));

    }
    private void Update()
    {
        if (m_Active)
        {
            if (!m_IsRewind)
            {
                record();
            }
            else
            {
                // Each frame restores and removes a single entry, so one recorded frame with two
                // children takes three frames to rewind.
                if (RecordedTransforms.Count > 0)
                {
                    var t = RecordedTransforms[0].Transform;
                    // Physics is turned off before restoring so gravity does not pull the object
                    // away from the replayed pose.
                    if (t.GetComponent<Rigidbody>() != null)
                    {
                        t.GetComponent<Rigidbody>().useGravity = false;
                        t.GetComponent<Rigidbody>().isKinematic = true;
                    }
                    Debug.LogError("REWINDING... " + t.name);
                    t.localPosition = RecordedTransforms[0].Position;
                    t.localRotation = RecordedTransforms[0].Rotation;
                    t.localScale = RecordedTransforms[0].Scale;
                    RecordedTransforms.RemoveAt(0);
                }
                else
                {
                    RecordedTransforms.Clear();
                    m_Active = false;
                }
            }
        }

        if (Input.GetKeyDown(KeyCode.U) )
        {
            Debug.LogError(RecordedTransforms.Count);
            m_IsRewind = true;
            m_Active = true;
        }
    }
}

/// <summary>
/// A snapshot of one transform's local position, rotation and scale, paired with the transform it
/// belongs to so a rewind can restore it.
/// </summary>
public struct RecordObject
{
    public Transform Transform;
    public Vector3 Position;
    public Quaternion Rotation;
    public Vector3 Scale;
    public RecordObject(Transform i_Transform, Vector3 i_Position, Quaternion i_Rotation, Vector3 i_Scale)
    {
        Transform = i_Transform;
        Position = i_Position;
        Rotation = i_Rotation;
        Scale = i_Scale;
    }
}
