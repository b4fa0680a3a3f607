/*
 * Shows level progress as an image fill; a negative value hides the panel and resets the fill to
 * zero, and any other value shows it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tordalor.UI
{
  public class LevelProgressionLayout : MonoBehaviour
  {
    [SerializeField] private Image levelProgressionSlider;
    [SerializeField] private RectTransform progressionPanel;

    public float LevelProgression
    {
      set
      {
        if (value >= 0)
        {
          levelProgressionSlider.fillAmount = value;
          progressionPanel.gameObject.SetActive(true);
        }
        else
        {
          progressionPanel.gameObject.SetActive(false);
          levelProgressionSlider.fillAmount = 0;
        }
      }
    }
  }
}
