/*
 * Tints the first Rating star buttons with NormalColor and the rest white by rewriting each
 * button's color block.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[System.Serializable]
public class StarsRate : MonoBehaviour
{
    public Button[] Stars;
    public Color NormalColor;

    public int Rating = 1;

    private void Start()
    {
        setNormalColor(Stars[0], NormalColor);
    }

    public void SetRating(int i_Rating)
    {
        // Example: 7 with five stars clamps to 5, and 0 turns every star white.
        Rating = Mathf.Clamp(i_Rating, 0, Stars.Length);

        for (int i = 0; i < Stars.Length; i++)
        {
            if (i < Rating)
                setNormalColor(Stars[i], NormalColor);
            else
                setNormalColor(Stars[i], Color.white);
        }
    }

    private void setNormalColor(Button i_Button, Color i_NormalColor)
    {
        // ColorBlock is a struct, so it is copied, changed and assigned back for the button to see
        // the new color.
        ColorBlock colorBlock = i_Button.colors;
        colorBlock.normalColor = i_NormalColor;
        i_Button.colors = colorBlock;
    }
}
