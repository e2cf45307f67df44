/*
 * Holds a folder path and base file name for screenshots, with no behavior of its own.
 */
using UnityEngine;

public class Screenshot : MonoBehaviour
{
    public string ScreenshotPath = string.Empty;
    public string ScreenshotFileName = "Screenshot";
}
