/*
 * Extension helpers on Unity components, game objects and transforms: they fetch or add
 * components, set a single position axis through Vector3.Change, apply a layer down a hierarchy,
 * merge renderer bounds and find descendants by name. Each method works only on the object passed
 * in and its hierarchy, and none keeps state between calls.
 */
using UnityEngine;

/// <summary>
/// Component, GameObject and Transform helpers.
/// </summary>
public static class MethodExtensionForMonoBehaviourTransform
{
    #region COMPONENTS

    public static T GetOrAddComponent<T>(this Component i_Component) where T : Component
    {
        // Goes through the GameObject overload, so both overloads share one lookup-then-add path.
        return i_Component.gameObject.GetOrAddComponent<T>();
    }

    public static T GetOrAddComponent<T>(this GameObject i_GameObject) where T : Component
    {
        T component = i_GameObject.GetComponent<T>();
        // Unity's overloaded == makes a missing component compare equal to null, so AddComponent
        // runs only when no T is on the object.
        if (component == null)
        {
            component = i_GameObject.AddComponent<T>();
        }
        return component;
    }

    /// <summary>
    /// The first T below the transform, not counting the transform itself.
    /// </summary>
    public static T GetComponentInChildrenNoRoot<T>(this Transform i_Transform) where T : Component
    {
        // GetComponentsInChildren lists the transform's own component first, so if both the root
        // and a child carry T, the root's T is skipped and the child's is returned.
        foreach (T component in i_Transform.GetComponentsInChildren<T>())
        {
            if (component.transform != i_Transform)
            {
                return component;
            }
        }
        return null;
    }

    #endregion

    #region TRANSFORM

    public static void SetParent(this Component i_Component, Transform i_Parent)
    {
        i_Component.transform.SetParent(i_Parent);
    }

    public static void SetX(this Transform i_Transform, float i_X)
    {
        // Change with only x keeps the current world y and z.
        i_Transform.position = i_Transform.position.Change(x: i_X);
    }

    public static void SetLocalX(this Transform i_Transform, float i_X)
    {
        i_Transform.localPosition = i_Transform.localPosition.Change(x: i_X);
    }

    public static void SetLocalY(this Transform i_Transform, float i_Y)
    {
        i_Transform.localPosition = i_Transform.localPosition.Change(y: i_Y);
    }

    public static void SetLayerRecursively(this Transform i_Transform, Enums.Layers i_Layer)
    {
        // The layer is looked up by the enum value's name, so that name must match a layer defined
        // in the project, and each child then gets the same layer by recursion.
        i_Transform.gameObject.layer = LayerMask.NameToLayer(i_Layer.ToString());
        for (int i = 0; i < i_Transform.childCount; i++)
        {
            i_Transform.GetChild(i).SetLayerRecursively(i_Layer);
        }
    }

    /// <summary>
    /// Bounds of every renderer below the transform; an empty box at its position when there is
    /// none.
    /// </summary>
    public static Bounds ComputeTotalBounds(this Transform i_Transform)
    {
        Renderer[] renderers = i_Transform.GetComponentsInChildren<Renderer>();
        if (renderers.Length == 0)
        {
            // With no renderer, the box has zero size at the world position, so callers still get
            // a usable centre.
            return new Bounds(i_Transform.position, Vector3.zero);
        }
        // Starting from the first renderer's bounds, not a default Bounds, keeps the world origin
        // out of the result; a default box at (0,0,0) would stretch to include it.
        Bounds bounds = renderers[0].bounds;
        for (int i = 1; i < renderers.Length; i++)
        {
            bounds.Encapsulate(renderers[i].bounds);
        }
        return bounds;
    }

    #endregion

    #region GAMEOBJECT

    /// <summary>
    /// Sets the object and each of its children active or inactive.
    /// </summary>
    public static void SetActiveRecursivelyF(this GameObject i_GameObject, bool i_IsActive)
    {
        i_GameObject.SetActive(i_IsActive);
        foreach (Transform child in i_GameObject.transform)
        {
            child.gameObject.SetActive(i_IsActive);
        }
    }

    /// <summary>
    /// A descendant by name, searched depth first.
    /// </summary>
    public static GameObject FindObject(this GameObject i_GameObject, string i_Name, bool i_IncludeInactive = false)
    {
        foreach (Transform child in i_GameObject.transform)
        {
            // An inactive child is skipped together with its whole subtree unless inactive objects
            // are included.
            if (!i_IncludeInactive && !child.gameObject.activeInHierarchy)
            {
                continue;
            }
            if (child.name == i_Name)
            {
                return child.gameObject;
            }
            // The search goes down a child's subtree before trying the next sibling, so a deep
            // match under an earlier child wins over a later sibling of that name.
            GameObject found = child.gameObject.FindObject(i_Name, i_IncludeInactive);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    #endregion
}
