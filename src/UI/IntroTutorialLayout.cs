/*
 * Hides the intro tutorial and unpauses the game once the player drags the first touch, or the
 * left mouse button off mobile, at least dragMagnitudeToHide from where it went down. Initialize
 * must supply the GameState before that drag.
 */
using UnityEngine;

namespace Tordalor.UI
{
  public class IntroTutorialLayout : MonoBehaviour
  {
    [SerializeField] private float dragMagnitudeToHide;

    private GameState gameState;

    /// <summary>
    /// Vector2.zero means no drag is in progress, so a press exactly at the screen origin is never
    /// tracked.
    /// </summary>
    private Vector2 touchStartPosition;

    public void Initialize(GameState parGameState)
    {
      gameState = parGameState;
    }

    private void Update()
    {
      Vector2 delta = Vector2.zero;

      Vector2 currentTouchPosition = Vector2.zero;

      bool isTouched = false;
      bool isUntouched = false;

      if (Application.isMobilePlatform)
      {
        if (Input.touchCount > 0)
        {
          Touch touch = Input.GetTouch(0);

          isTouched = touch.phase == TouchPhase.Began;
          isUntouched = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;

          currentTouchPosition = touch.position;
        }
      }
      else
      {
        isTouched = Input.GetMouseButtonDown(0);
        isUntouched = Input.GetMouseButtonUp(0);

        if (Input.GetMouseButton(0))
        {
          currentTouchPosition = Input.mousePosition;
        }
      }

      if (isUntouched)
      {
        touchStartPosition = Vector2.zero;
      }
      

      // Delta is measured only while a press is held; release clears the start first, so the
      // release frame never hides.
      if (touchStartPosition != Vector2.zero && currentTouchPosition != Vector2.zero)
      {
        delta = currentTouchPosition - touchStartPosition;
      }

      if (delta.magnitude >= dragMagnitudeToHide)
      {
        gameObject.SetActive(false);
        gameState.IsPaused = false;
      }

      // The start is recorded after the check, so the press frame itself always yields zero delta.
      if (isTouched)
      {
        touchStartPosition = currentTouchPosition;
      }
    }
  }
}
