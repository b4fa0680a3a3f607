/*
 * Builds the level-selection screen for one world at a time: a grid of level cells, challenge and
 * infinite-level buttons unlocked by the stars earned in that world, paging between worlds, and a
 * continue button aimed at the profile's current level. Initialize must run first; it stores the
 * profile, picker and save manager and shows the profile's world through DisplayWorld, which
 * rebuilds the grid and ends in RefreshFields. After a level is played, Refresh updates cells in
 * place or switches worlds, and RefreshScroll moves the list. Scrolling waits two frames in a
 * coroutine, or until OnEnable when the object is inactive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Tordalor.Levels;
using Tordalor.Localization;
using Tordalor.Services;
using Tordalor.Save;
using Tordalor.Events;

namespace Tordalor.UI
{
	public class LevelSelectionLayout : MonoBehaviour
	{
		#region Variables
		[Header("Top panel")]
		[SerializeField] private TMP_Text currentWorldText;
		[SerializeField] private TMP_Text worldTotalStarsCountText;

		[Header("Challenge")]
		[SerializeField] private RectTransform challengeLevelUnlockedLayout;
		[SerializeField] private RectTransform challengeLevelLockedLayout;
		[SerializeField] private RectTransform challengeLevelJustUnlockedLayout;
		[SerializeField] private TMP_Text challengeLevelUnlockConditionText;
		[SerializeField] private StarsDisplayComponent challengeStarsDisplayComponent;
		[SerializeField] private RectTransform challengePerfectPanel;
		[SerializeField] private Button challengeLevelButton;

		[Header("Infinite")]
		[SerializeField] private RectTransform infiniteLevelUnlockedLayout;
		[SerializeField] private RectTransform infiniteLevelLockedLayout;
		[SerializeField] private RectTransform infiniteLevelJustUnlockedLayout;
		[SerializeField] private TMP_Text infiniteLevelUnlockConditionText;
		[SerializeField] private TMP_Text infiniteLevelText;
		[SerializeField] private Button infiniteRaceButton;
		[SerializeField] private TMP_Text infiniteLivesCountText;

		[Header("Levels panel")]
		[SerializeField] private GridLayoutGroup levelsGrid;
		[SerializeField] private ScrollRect scrollRect;
		[SerializeField] private LevelSelectionCellLayout levelSelectionCellPrefab;

		[Header("Paging")]
		[SerializeField] private Button previousPageButton;
		[SerializeField] private Button nextPageButton;
		[SerializeField] private List<Animator> worldChangedAnimators;

		[Header("Continue button")]
		[SerializeField] private Button continueButton;
		[SerializeField] private TMP_Text continueWorldText;
		[SerializeField] private TMP_Text continueLevelText;
		[SerializeField] private RectTransform continuePanel;
		[SerializeField] private RectTransform continueAllLevelsCompletedPanel;

		[Header("Section")]
		[SerializeField] private RectTransform levelSelectionPanel;
		[SerializeField] private RectTransform allLevelsCompletedPanel;
		
		[Header("Misc")]
		[SerializeField] private bool doesUnlockAllLevels;
		[SerializeField] private MeshRenderer uiBackground;
		[SerializeField] private Material worldLockedUiBackgroundMaterial;

		private Profile profile = null;
		private LevelPicker levelPicker = null;
		private SaveManager saveManager = null;

		private List<LevelSelectionCellLayout> levelLayouts = null;

		private World world = null;
		private int starsCountPerLevel = 0;
		/// <summary>
		/// Set when DisplayWorld runs while the object is inactive, because Unity cannot start a
		/// coroutine on an inactive object; OnEnable consumes it.
		/// </summary>
		private bool mustScrollToFirstNonCompletedLevel = false;
		/// <summary>
		/// Star total seen at the previous refresh of this world, or -1 right after DisplayWorld,
		/// so a freshly shown world never raises a "just unlocked" highlight.
		/// </summary>
		private int lastWorldStarsCount = 0;
		#endregion

		#region Methods

		#region Private methods

		#region Initialization methods
		private void Awake()
		{
			infiniteRaceButton.onClick.AddListener(OnInfiniteRaceButton);
			challengeLevelButton.onClick.AddListener(OnChallengeLevelButton);
			previousPageButton.onClick.AddListener(OnPreviousPageButton);
			nextPageButton.onClick.AddListener(OnNextPageButton);
			continueButton.onClick.AddListener(OnContinueButton);
			// Paired with the removal in OnDestroy so the global event service does not keep
			// calling a destroyed layout.
			LocatorService.Get<EventService>().AddListener<CurrencyChangedEvent>(OnCurrencyChangedEvent);
		}

		private void OnDestroy()
		{
			LocatorService.Get<EventService>().RemoveListener<CurrencyChangedEvent>(OnCurrencyChangedEvent);
		}

		private void OnEnable()
		{
			// The background mesh is only visible while this screen is enabled.
			uiBackground.gameObject.SetActive(true);
			if (mustScrollToFirstNonCompletedLevel)
			{
				mustScrollToFirstNonCompletedLevel = false;
				StartCoroutine(ScrollToFirstNonCompletedLevel());
			}
		}

		private void OnDisable()
		{
			uiBackground.gameObject.SetActive(false);
		}

		/// <summary>
		/// Fields are assigned before DisplayWorld because it reads the profile, picker and save
		/// manager.
		/// </summary>
		public void Initialize(Profile parProfile, LevelPicker parLevelPicker, int parStarsCountPerLevel, SaveManager parSaveManager)
		{
			profile = parProfile;
			levelPicker = parLevelPicker;
			starsCountPerLevel = parStarsCountPerLevel;
			saveManager = parSaveManager;
			infiniteLivesCountText.SetText(profile.GetCurrentLifesCount(true).ToString());
			world = parLevelPicker.GetWorld(profile.CurrentWorldId);
			DisplayWorld(world);
		}
		#endregion

		#region World changes
		/// <summary>
		/// Rebuilds everything for parWorld: section panels, level cells, paging bounds, title,
		/// stars, side buttons, background and scroll position.
		/// </summary>
		public void DisplayWorld(World parWorld)
		{
			world = parWorld;
			if (world.IsLastEmptyWorld())
			{
				levelSelectionPanel.gameObject.SetActive(false);
				allLevelsCompletedPanel.gameObject.SetActive(true);
				// Continue is disabled here, but RefreshFields below re-enables it whenever the
				// profile's current level still resolves to a descriptor.
				continueAllLevelsCompletedPanel.gameObject.SetActive(true);
				continuePanel.gameObject.SetActive(false);
				continueButton.interactable = false;
			}
			else
			{
				levelSelectionPanel.gameObject.SetActive(true);
				allLevelsCompletedPanel.gameObject.SetActive(false);
			}
			// Destroy is deferred to the end of the frame, so the children stay in place and this
			// index loop visits each one.
			for (int i = 0; i < levelsGrid.transform.childCount; i++)
			{
				Destroy(levelsGrid.transform.GetChild(i).gameObject);
			}
			lastWorldStarsCount = -1;
			infiniteLevelJustUnlockedLayout.gameObject.SetActive(false);
			challengeLevelJustUnlockedLayout.gameObject.SetActive(false);
			levelLayouts = new List<LevelSelectionCellLayout>();
			foreach(LevelDescriptor l in world.Levels)
			{
				LevelSelectionCellLayout cell = Instantiate(levelSelectionCellPrefab, levelsGrid.transform);
				LevelSave save = saveManager.LevelsSaves[l.Id];
				// A level counts as perfect once its saved coins reach the level's coin count;
				// every level must have an entry in LevelsSaves.
				bool isLevelPerfect = save.CoinsCount >= l.CoinsCount;
				cell.Initialize(l, starsCountPerLevel, save.StarsCount, IsLocked(l.Id), isLevelPerfect);
				levelLayouts.Add(cell);
			}
			// The world count is taken as the highest reachable id; until the profile reaches the
			// last world, paging stops one before it. For example, with 5 worlds, last id 5 and
			// the profile in world 3, the next button is disabled on world 4.
			int lastWorldId = levelPicker.GetWorldsCount();
			if (profile.CurrentWorldId < levelPicker.GetLastWorld().Id)
			{
				lastWorldId -= 1;
			}
			previousPageButton.interactable = world.Id > World.FIRST_ID;
			nextPageButton.interactable = world.Id < lastWorldId;
			currentWorldText.SetText(LocatorService.Get<LocalizationService>().GetLocalizedValue("WORLD_X", world.Id));
			RefreshFields();
			// Worlds the profile has reached use their own pipe material; unreached worlds and the
			// last empty world use the locked material.
			if (profile.CurrentWorldId >= world.Id && !world.IsLastEmptyWorld())
			{
				uiBackground.material = world.WorldDescriptor.PipeUiMaterial;
			}
			else
			{
				uiBackground.material = worldLockedUiBackgroundMaterial;
			}

			if (gameObject.activeInHierarchy)
			{
				StartCoroutine(ScrollToFirstNonCompletedLevel());
			}
			else
			{
				mustScrollToFirstNonCompletedLevel = true;
			}
		}
		#endregion

		#region Refresh methods
		/// <summary>
		/// Called after a level ends. A normal level with no following level, once the profile has
		/// moved past its world, shows the last world; a level from another world displays that
		/// world; a normal level in the shown world updates the cells in place. Challenge and
		/// infinite levels in the shown world only refresh the fields.
		/// </summary>
		public void Refresh(LevelDescriptor parLastCompletedLevel)
		{
			if (parLastCompletedLevel.LevelType == LevelType.NORMAL
				&& levelPicker.GetNextLevel(parLastCompletedLevel) == null
				&& profile.CurrentWorldId > parLastCompletedLevel.World.Id)
			{
				DisplayWorld(levelPicker.GetLastWorld());
			}
			else if (parLastCompletedLevel.World.Id != world.Id)
			{
				DisplayWorld(parLastCompletedLevel.World);
			}
			else if (parLastCompletedLevel.LevelType == LevelType.NORMAL)
			{
				foreach (LevelSelectionCellLayout layout in levelLayouts)
				{
					if (layout.LevelId.Equals(parLastCompletedLevel.Id))
					{
						LevelSave save = saveManager.LevelsSaves[parLastCompletedLevel.Id];
						// Only the finished level's cell is reloaded from its save; the other
						// cells keep their stars.
						layout.IsLocked = IsLocked(layout.LevelId);
						layout.IsPerfect = save.CoinsCount >= parLastCompletedLevel.CoinsCount;
						layout.SetStars(save.StarsCount);
					}
					// Any still-locked cell at or before the profile's current level is opened,
					// which unlocks the level following the one just completed.
					if (layout.IsLocked && profile.GetCurrentLevelId().CompareTo(layout.LevelId) >= 0)
					{
						layout.IsLocked = false;
					}
				}
			}
			// Also runs after DisplayWorld in the first two branches; lastWorldStarsCount then
			// already equals the total, so no highlight is raised twice.
			RefreshFields();
		}

		/// <summary>
		/// A null level scrolls to the profile's current level (or to the top for other worlds); a
		/// normal level scrolls to that level's row; other types leave the scroll alone.
		/// </summary>
		public void RefreshScroll(LevelDescriptor parLastCompletedLevel)
		{
			if (parLastCompletedLevel == null)
			{
				StartCoroutine(ScrollToFirstNonCompletedLevel());
            }
            else if (parLastCompletedLevel.LevelType == LevelType.NORMAL)
            {
                foreach (LevelSelectionCellLayout layout in levelLayouts)
                {
                    if (layout.LevelId.Equals(parLastCompletedLevel.Id))
                    {
						StartCoroutine(WaitAndScrollToWorldLevelId(layout.LevelId.WorldLevelId));
                    }
                }
            }
        }

		public void RefreshInfiniteLifes(int parLifes)
		{
			infiniteLivesCountText.SetText(parLifes.ToString());
		}
		#endregion

		private int GetInfiniteUnlockMinWorldStars()
		{
			return world.WorldDescriptor.InfiniteUnlockMinStars;
		}

		private int GetChallengeUnlockMinWorldStars()
		{
			return world.WorldDescriptor.ChallengeUnlockMinStars;
		}

		/// <summary>
		/// A level is locked when it lies in a later world, or in the current world after the
		/// current world-level index, unless doesUnlockAllLevels is set. With the profile at world
		/// 2 level 3, (2,3) and (1,9) are open while (2,4) and (3,1) are locked.
		/// </summary>
		private bool IsLocked(LevelId parLevelId)
		{
			return !doesUnlockAllLevels && (profile.CurrentWorldId < parLevelId.WorldId
				|| (profile.CurrentWorldId == parLevelId.WorldId && profile.CurrentWorldLevelId < parLevelId.WorldLevelId));
		}

		#region UI events
		private void OnInfiniteRaceButton()
		{
			// The star requirement is rechecked from saves on every press rather than read from
			// the button state.
			if (CheckWorldMinStarsRequirement(GetInfiniteUnlockMinWorldStars()))
			{
				// Starting the level clears its "just unlocked" highlight.
				infiniteLevelJustUnlockedLayout.gameObject.SetActive(false);
				LocatorService.Get<EventService>().Raise(new GameStartEvent(world.InfiniteLevel));
			}
			else
			{
				LocatorService.Get<NotificationService>().Notify("CANNOT_START_LOCKED_INFINITE_LEVEL", GetInfiniteUnlockMinWorldStars());
			}
		}

		private void OnChallengeLevelButton()
		{
			if (CheckWorldMinStarsRequirement(GetChallengeUnlockMinWorldStars()))
			{
				challengeLevelJustUnlockedLayout.gameObject.SetActive(false);
				LocatorService.Get<EventService>().Raise(new GameStartEvent(world.ChallengeLevel));
			}
			else
			{
				LocatorService.Get<NotificationService>().Notify("CANNOT_START_LOCKED_CHALLENGE_LEVEL", GetChallengeUnlockMinWorldStars());
			}
		}

		private void OnPreviousPageButton()
		{
			// Paging relies on the button interactable bounds set in DisplayWorld to keep world.Id
			// ± 1 inside the picker's range.
			DisplayWorld(levelPicker.GetWorld(world.Id - 1));
			TriggerWorldChangedAnimation();
		}

		private void OnNextPageButton()
		{
			DisplayWorld(levelPicker.GetWorld(world.Id + 1));
			TriggerWorldChangedAnimation();
		}

		private void TriggerWorldChangedAnimation()
		{
			foreach (Animator animator in worldChangedAnimators)
			{
				animator.SetTrigger("WorldChanged");
			}
		}

		private void OnContinueButton()
        {
			// Resolves the profile's current normal level; when none resolves, the press does
			// nothing.
			LevelDescriptor lastLevelDescriptor = levelPicker.GetLevelDescriptor(new LevelId(
				profile.CurrentWorldId, profile.CurrentWorldLevelId, LevelType.NORMAL));
			if (lastLevelDescriptor != null)
            {
				LocatorService.Get<EventService>().Raise(new GameStartEvent(lastLevelDescriptor));
			}
        }
		#endregion

		private void RefreshFields()
		{
			RefreshWorldTotalStarsCount();
			RefreshChallengeLevelButton();
			RefreshInfiniteRaceButton();

			LocalizationService localizationService = LocatorService.Get<LocalizationService>();
            LevelDescriptor lastLevelDescriptor = levelPicker.GetLevelDescriptor(new LevelId(
                profile.CurrentWorldId, profile.CurrentWorldLevelId, LevelType.NORMAL));
			// When no current level resolves, the continue panel keeps whatever DisplayWorld set.
			if (lastLevelDescriptor != null)
			{
				continueWorldText.SetText(localizationService.GetLocalizedValue("WORLD_X", profile.CurrentWorldId));
				continueLevelText.SetText(localizationService.GetLocalizedValue("LEVEL_X", lastLevelDescriptor.DisplayId));
				continueAllLevelsCompletedPanel.gameObject.SetActive(false);
				continuePanel.gameObject.SetActive(true);
				continueButton.interactable = true;
			}
		}

		/// <summary>
		/// Shows earned over possible stars and flags thresholds crossed since the last refresh.
		/// With 10 levels at 3 stars each and 17 earned, the text reads "17/30"; if the infinite
		/// level needs 15 and the previous total was 14, reaching 16 shows its highlight.
		/// </summary>
		private void RefreshWorldTotalStarsCount()
		{
			int earnedStarsCount = 0;
			int starsCount = 0;
			foreach (LevelDescriptor level in world.Levels)
			{
				LevelSave save = saveManager.LevelsSaves[level.Id];
				earnedStarsCount += save.StarsCount;
				starsCount += GameWorld.STARS_COUNT_PER_LEVEL;
			}
			string formattedStarsCount = string.Format("{0}/{1}", earnedStarsCount, starsCount);
			worldTotalStarsCountText.SetText(formattedStarsCount);

			// Skipped right after DisplayWorld, when the previous total is the -1 sentinel.
			if (lastWorldStarsCount >= 0)
			{
				if (lastWorldStarsCount < GetInfiniteUnlockMinWorldStars() && earnedStarsCount >= GetInfiniteUnlockMinWorldStars())
				{
					infiniteLevelJustUnlockedLayout.gameObject.SetActive(true);
				}
				if (lastWorldStarsCount < GetChallengeUnlockMinWorldStars() && earnedStarsCount >= GetChallengeUnlockMinWorldStars())
				{
					challengeLevelJustUnlockedLayout.gameObject.SetActive(true);
				}
			}
            lastWorldStarsCount = earnedStarsCount;
        }

		private void RefreshInfiniteRaceButton()
		{
			if (CheckWorldMinStarsRequirement(GetInfiniteUnlockMinWorldStars()))
			{
				infiniteLevelLockedLayout.gameObject.SetActive(false);
				infiniteLevelUnlockedLayout.gameObject.SetActive(true);
				// Once unlocked, the infinite button shows the best distance saved for this
				// world's infinite level.
				int savedDistance = saveManager.LevelsSaves[world.InfiniteLevel.Id].TraveledDistance;
				infiniteLevelText.SetText(savedDistance.ToString());
			}
			else
			{
				infiniteLevelLockedLayout.gameObject.SetActive(true);
				infiniteLevelUnlockedLayout.gameObject.SetActive(false);
				infiniteLevelUnlockConditionText.SetText(LocatorService.Get<LocalizationService>().GetLocalizedValue(
					"INFINITE_LEVEL_UNLOCK_CONDITION", GetInfiniteUnlockMinWorldStars()));
			}
		}

		private void RefreshChallengeLevelButton()
		{
			if (CheckWorldMinStarsRequirement(GetChallengeUnlockMinWorldStars()))
			{
				challengeLevelLockedLayout.gameObject.SetActive(false);
				challengeLevelUnlockedLayout.gameObject.SetActive(true);
				LevelDescriptor challengeLevelDescriptor = world.ChallengeLevel;
				LevelSave save = saveManager.LevelsSaves[challengeLevelDescriptor.Id];
				// The challenge button shows its saved stars and a perfect panel when its saved
				// coins reach the level's coin count.
				challengeStarsDisplayComponent.SetStars(GameWorld.STARS_COUNT_PER_LEVEL, save.StarsCount);
				challengePerfectPanel.gameObject.SetActive(save.CoinsCount >= challengeLevelDescriptor.CoinsCount);
			}
			else
			{
				challengeLevelLockedLayout.gameObject.SetActive(true);
				challengeLevelUnlockedLayout.gameObject.SetActive(false);
				challengeLevelUnlockConditionText.SetText(LocatorService.Get<LocalizationService>().GetLocalizedValue(
					"CHALLENGE_LEVEL_UNLOCK_CONDITION", GetChallengeUnlockMinWorldStars()));
			}
		}
		#endregion

		#region Utils
		/// <summary>
		/// Sums the saved stars of every level in world.Levels and compares the sum with the
		/// requirement; doesUnlockAllLevels skips the sum and always passes.
		/// </summary>
		private bool CheckWorldMinStarsRequirement(int parRequiredStarsCount)
		{
			bool hasEnoughStars = doesUnlockAllLevels;
			if (!hasEnoughStars)
			{
				int earnedWorldTotalStarsCount = 0;
				foreach (LevelDescriptor levelDescriptor in world.Levels)
				{
					earnedWorldTotalStarsCount += saveManager.LevelsSaves[levelDescriptor.Id].StarsCount;
				}
				hasEnoughStars = earnedWorldTotalStarsCount >= parRequiredStarsCount;
			}
			return hasEnoughStars;
		}
		#endregion

		#region Coroutines
		/// <summary>
		/// In the profile's world this scrolls to the current level's row; in any other world it
		/// scrolls to the top, since 1 is the top for a vertical normalized position.
		/// </summary>
		private IEnumerator ScrollToFirstNonCompletedLevel()
		{
			yield return WaitBeforeAutoScroll();
			if (world.Id.Equals(profile.CurrentWorldId))
			{
				ScrollToWorldLevelId(profile.CurrentWorldLevelId);
            }
            else
            {
				scrollRect.verticalNormalizedPosition = 1f;
			}
		}

		private IEnumerator WaitAndScrollToWorldLevelId(int parWorldLevelId)
		{
			yield return WaitBeforeAutoScroll();
			ScrollToWorldLevelId(parWorldLevelId);
		}

		private IEnumerator WaitBeforeAutoScroll()
        {
			yield return null; // we need 2 frames; one for OnEnable, and one second for the layout to be redrawn
			yield return null;
		}

		/// <summary>
		/// Maps a level to its grid row and sets the scroll so the first row is 1 and the last is
		/// 0. With 4 columns and 10 cells there are 3 rows, so linesCount is 2; a level 5 past
		/// FIRST_ID sits on row 1, giving 1 - 1/2 = 0.5.
		/// </summary>
		private void ScrollToWorldLevelId(int parWorldLevelId)
        {
			int columnsCount = levelsGrid.constraintCount;
			int linesCount = (int)System.Math.Ceiling((double)levelLayouts.Count / columnsCount) - 1;
			int currentLineIndex = (parWorldLevelId - LevelDescriptor.FIRST_ID) / columnsCount;
			float normalizedValue = 1f - ((float)currentLineIndex / linesCount);
            scrollRect.verticalNormalizedPosition = normalizedValue;
        }
        #endregion

        #region Listeners
        private void OnCurrencyChangedEvent(CurrencyChangedEvent parCurrencyChangedEvent)
		{
			// Only infinite-life changes are shown here; other currencies are ignored.
			if (parCurrencyChangedEvent.CurrencyType == CurrencyType.INFINITE_LIFE)
			{
				infiniteLivesCountText.SetText(parCurrencyChangedEvent.NewAmount.ToString());
            }
        } 
        #endregion

        #endregion
    }
}
