/*
 * Shows elapsed play time as MM:SS on a text mesh and resets it to zero on each level-loaded event
 * received while enabled.
 */
using UnityEngine;
using System;

public class LevelTimer : MonoBehaviour
{
    public TextMesh Text;
    double m_LevelTime;

    private void Awake()
    {
        if (Text == null)
        {
            Text = GetComponent<TextMesh>();
        }
    }

    private void OnEnable()
    {
        LevelManager.OnLevelLoaded += OnLevelLoaded;
    }

    private void OnDisable()
    {
        LevelManager.OnLevelLoaded -= OnLevelLoaded;
    }

    private void OnLevelLoaded(LevelData i_Level)
    {
        if (Text)
        {
            Text.text = "00:00";
        }

        m_LevelTime = 0;
    }

    void Update()
    {
        m_LevelTime += 1 * Time.deltaTime;
        // Example: 75.4 seconds gives Minutes 1 and Seconds 15, shown as 01:15. Hours are dropped,
        // so Minutes wraps after 59.
        TimeSpan time = TimeSpan.FromSeconds(m_LevelTime);

        if (Text)
        {
            Text.text = string.Format("{0:D2}:{1:D2}", time.Minutes, time.Seconds);
        }
    }
}
