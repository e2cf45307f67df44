/*
 * Holds the player's MovementController and its skin objects, and finds a skin object by name.
 */
using UnityEngine;

[RequireComponent(typeof(MovementController))]
public class Player : MonoBehaviour
{
	public MovementController MovementController;
	public GameObject[]       Skins;


	void Awake()
	{
		// A controller assigned in the inspector is kept. Otherwise the required component on this
		// object is used.
		if (this.MovementController == null)
		{
			this.MovementController = GetComponent<MovementController>();
		}
	}

	/// <summary>
	/// Returns the first non-null skin whose GameObject name matches i_SkinType exactly, with a
	/// case-sensitive ordinal comparison. If none matches, it returns null.
	/// </summary>
	public GameObject GetSkin(string i_SkinType)
	{
		GameObject returnValue = null;
		for (int i = 0; i < Skins.Length; i++)
		{
			if (Skins[i] != null)
			{
				returnValue = Skins[i];
				if (Skins[i].name.Equals(i_SkinType))
				{
					return Skins[i];
				}
			}
		}
		return null;
	}
}
