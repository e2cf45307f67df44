using UnityEngine;
using UnityEngine.UI;

public class Tutorial : MonoBehaviour {

    public GameObject[] Levels;

    // Subscribed for the object's whole life, since it deactivates itself on levels without a
    // tutorial and must still hear the later loads.
    private void Awake()
    {
        LevelManager.OnLevelLoaded += OnLevelLoaded;
    }

    private void OnDestroy()
    {
        LevelManager.OnLevelLoaded -= OnLevelLoaded;
    }

    /// <summary>
    /// Deactivates this object and all its children, then activates only the tutorial for this
    /// level. The array is indexed from 0 while level numbers start at 1.
    /// </summary>
    private void OnLevelLoaded(LevelData i_Level)
    {
        gameObject.SetActiveRecursivelyF(false);

        int index = i_Level.Number - 1;
        // Levels without a tutorial entry leave the tutorial hidden.
        if (index < Levels.Length)
        {
            gameObject.SetActive(true);
            Levels[index].SetActive(true);
        }
    }
}
