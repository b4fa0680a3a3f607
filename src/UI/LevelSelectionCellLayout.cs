/*
 * Draws one cell of the level selection list. Initialize stores the level and star total, shows
 * the display id and stars, then applies lock and perfect state, whose setters recolor the number
 * and background and toggle panels. Clicking an unlocked cell raises a GameStartEvent for its
 * level through the EventService, while a locked cell sends a notification key instead. The click
 * listener is added on enable and removed on disable.
 */
using Tordalor.Events;
using Tordalor.Levels;
using Tordalor.Services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Tordalor.UI
{
  public class LevelSelectionCellLayout : MonoBehaviour
  {
    [SerializeField] private TMP_Text levelNumberText;
    [SerializeField] private StarsDisplayComponent starsDisplayComponent;
    [SerializeField] private RectTransform lockedPanel;
    [SerializeField] private RectTransform perfectPanel;
    [SerializeField] private Button button;
    [SerializeField] private Image backgroundImage;

    [Header("Colors")]
    [SerializeField] private Color unlockedTextColor;
    [SerializeField] private Color lockedTextColor;
    [SerializeField] private Color perfectTextColor;
    [SerializeField] private Color unlockedBackgroundColor;
    [SerializeField] private Color lockedBackgroundColor;

    private LevelDescriptor levelDescriptor;

    private bool isLocked;
    private int totalStarsCount;

    public void Initialize(
      LevelDescriptor parLevelDescriptor, 
      int parTotalStarsCount, 
      int parCollectedStarsCount, 
      bool parIsLocked, 
      bool parIsPerfect)
    {
      levelDescriptor = parLevelDescriptor;
      totalStarsCount = parTotalStarsCount;
      
      levelNumberText.SetText(parLevelDescriptor.DisplayId.ToString());

      // Relies on totalStarsCount, which the line above must set first.
      SetStars(parCollectedStarsCount);

      IsLocked = parIsLocked;
      // IsPerfect runs after IsLocked so the perfect text color overrides the color the lock state
      // chose.
      IsPerfect = parIsPerfect;
    }
    
    private void OnEnable()
    {
      button.onClick.AddListener(OnButtonClicked);
    }

    private void OnDisable()
    {
      button.onClick.RemoveListener(OnButtonClicked);
    }

    private void OnButtonClicked()
    {
      if (!isLocked)
      {
        LocatorService.Get<EventService>().Raise(new GameStartEvent(levelDescriptor));
      }
      else
      {
        LocatorService.Get<NotificationService>().Notify("CANNOT_START_LOCKED_LEVEL");
      }
    }

    public LevelId LevelId => levelDescriptor.Id;

    public bool IsLocked 
    {
      get => isLocked;
      set 
      {
        isLocked = value;
        
        levelNumberText.color = isLocked ? lockedTextColor : unlockedTextColor;
        backgroundImage.color = isLocked ? lockedBackgroundColor : unlockedBackgroundColor;
        
        lockedPanel.gameObject.SetActive(isLocked);
        starsDisplayComponent.gameObject.SetActive(!isLocked);
      }
    }

    public bool IsPerfect
    {
      set 
      {
        if (value)
        {
          // The color changes only when true; setting false leaves whatever color IsLocked last
          // applied.
          levelNumberText.color = perfectTextColor;
        }
        
        perfectPanel.gameObject.SetActive(value);
      }
    }

    /// <summary>
    /// Uses the total stored by Initialize, so calling this before Initialize passes a total of
    /// zero.
    /// </summary>
    public void SetStars(int parCollectedStarsCount)
    {
      starsDisplayComponent.SetStars(totalStarsCount, parCollectedStarsCount);
    }
  }
}
