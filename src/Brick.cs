/*
 * Describes one brick of a level. Its geometry is read from the mesh renderer's world-space bounds
 * each time it is asked for, so it follows moves and rotations. Awake fills in any references left
 * unset, and IsMoveAllowed checks a direction against ForbiddenDirections. The required
 * ActionsManager is how the action classes reach another brick's move and trigger behaviors.
 */
using UnityEngine;

[RequireComponent(typeof(ActionsManager))]
public class Brick : MonoBehaviour
{
    public bool ShowGizmo;
    public SpriteRenderer SpriteRenderer;
    public Directions ForbiddenDirections;
    public MeshRenderer MeshRenderer;
    public MeshExploder MeshExploder;
    public BoxCollider BoxCollider;
    public ActionsManager ActionsManager;

    public Vector3 Size
    {
        get
        {
            return MeshRenderer.bounds.size;
        }
    }
    public Vector3 Extents
    {
        get
        {
            return MeshRenderer.bounds.extents;
        }
    }
    public Vector3 Height
    {
        get
        {
            return new Vector3(0, Size.y, 0);
        }
    }
    /// <summary>
    /// Uses the transform pivot, not the bounds: a brick 1 unit tall at y = 3 gives y = 2, one full
    /// height lower.
    /// </summary>
    public Vector3 BottomDestination
    {
        get
        {
            return transform.position - Height;
        }
    }
    /// <summary>
    /// Takes x and z from the bounds center and y from the top face, so a player can be placed on
    /// the brick's top surface.
    /// </summary>
    public Vector3 TopPosition
    {
        get
        {
            return new Vector3(CenterPosition.x, MeshRenderer.bounds.max.y, CenterPosition.z);
        }
    }
    public Vector3 BottomPosition
    {
        get
        {
            return new Vector3(CenterPosition.x, MeshRenderer.bounds.min.y, CenterPosition.z);
        }
    }
    public Vector3 CenterPosition
    {
        get
        {
            return MeshCenterPosition;
        }
    }
    /// <summary>
    /// Falls back to the world origin when no mesh renderer is assigned.
    /// </summary>
    public Vector3 MeshCenterPosition
    {
        get
        {
            return MeshRenderer != null ? MeshRenderer.bounds.center : Vector3.zero;
        }
    }

    /// <summary>
    /// Only references still unset are searched for, so values assigned in the inspector take
    /// precedence; ActionsManager is looked up on this object alone, not in children.
    /// </summary>
    void Awake()
    {
        if (MeshRenderer == null)
        {
            MeshRenderer = GetComponentInChildren<MeshRenderer>();
        }
        if (MeshExploder == null)
        {
            MeshExploder = GetComponentInChildren<MeshExploder>();
        }
        if (BoxCollider == null)
        {
            BoxCollider = GetComponentInChildren<BoxCollider>();
        }
        if (ActionsManager == null)
        {
            ActionsManager = GetComponent<ActionsManager>();
            if (ActionsManager == null)
            {
                Debug.LogError("ERROR no ActionsManager");
            }
        }
    }

    /// <summary>
    /// Does nothing when the brick has no MeshExploder.
    /// </summary>
    public void Explode()
    {
        if (MeshExploder != null)
        {
            MeshExploder.Explode();
        }
    }

    /// <summary>
    /// Forward shares the Up flag and Back shares the Down flag; None and any other direction are
    /// always allowed. For example, with Down forbidden, both Down and Back return false.
    /// </summary>
    public bool IsMoveAllowed(Enums.eDirection i_CubeDirection)
    {
        var res = true;
        switch (i_CubeDirection)
        {
            case Enums.eDirection.Left:
                res = ForbiddenDirections.Left == false;
                break;
            case Enums.eDirection.Forward:
            case Enums.eDirection.Up:
                res = ForbiddenDirections.Up == false;
                break;
            case Enums.eDirection.Right:
                res = ForbiddenDirections.Right == false;
                break;
            case Enums.eDirection.Back:
            case Enums.eDirection.Down:
                res = ForbiddenDirections.Down == false;
                break;
            default:
                break;
        }
        return res;
    }
}
