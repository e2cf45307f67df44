/*
 * Shatters a chosen target brick when this action fires, then hides that target and switches this
 * action off so it runs only once.
 */
using System;
using UnityEngine;
using DG.Tweening;

[Serializable]
public class ExplodeAction : Actions, ITween
{
    public Brick ExplodeTarget;
    [Tooltip("Default - 2.0f")]
    public float FadeTime = 2.0f;
    [Tooltip("Default - 0.5f")]
    public float FadeWaitTime = 0.5f;

    [SerializeField]
    Ease m_Ease = Ease.OutQuad;

    public Ease Ease
    {
        get
        {
            return m_Ease;
        }
        set
        {
            m_Ease = value;
        }
    }

    [SerializeField]
    float m_Duration = 1.0f;

    public float Duration
    {
        get
        {
            return m_Duration;
        }
        set
        {
            m_Duration = value;
        }
    }

    protected override void OnInteractEnter(MovementController i_MovementController)
    {
        
    }

    protected override void OnInteractExit(MovementController i_MovementController)
    {
        
    }

    protected override void OnInteract(MovementController i_MovementController)
    {
        // Without a target the action does nothing and stays enabled.
        if(ExplodeTarget != null)
        {
            //Setup
            if(ExplodeTarget.MeshExploder == null)
            {
                // The exploder is added to the renderer's object the first time, then kept on the
                // target for later calls.
                ExplodeTarget.MeshExploder = ExplodeTarget.MeshRenderer.GetOrAddComponent<MeshExploder>();
            }

            // Duration is handed to the exploder as its maxSpeed, not as a time. FadeTime and
            // FadeWaitTime go to the matching exploder settings.
            ExplodeTarget.MeshExploder.maxSpeed = Duration;
            ExplodeTarget.MeshExploder.fadeTime = FadeTime;
            ExplodeTarget.MeshExploder.fadeWaitTime = FadeWaitTime;
            
            //Call
            ExplodeTarget.Explode();

            //DeAtivate myself
            ExplodeTarget.gameObject.SetActive(false);
            // Switching off after the explosion makes later entries skip this action.
            Enabled = false;
        }
    }
}
