/*
 * Shows a yes/no prompt with the given text; either button hides the prompt and then runs its
 * optional callback.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Tordalor.UI
{
    public class ConfirmationLayout : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text text;
        [SerializeField]
        private Button yesButton;
        [SerializeField]
        private Button noButton;

        public void Display(string parText, Action parOnYesAction, Action parOnNoAction = null)
        {
            // Clearing all listeners first stops callbacks from an earlier Display firing on the
            // next click.
            yesButton.onClick.RemoveAllListeners();
            noButton.onClick.RemoveAllListeners();
            
            text.SetText(parText);
            yesButton.onClick.AddListener(delegate
            {
                // Hiding comes before the callback, so the callback may call Display again and the
                // prompt stays visible.
                gameObject.SetActive(false);

                parOnYesAction?.Invoke();
            });
            noButton.onClick.AddListener(delegate
            {
                gameObject.SetActive(false);

                parOnNoAction?.Invoke();
            });
            base.gameObject.SetActive(true);
        }
    }
}
