/*
 * Shows a power-up overlay by enabling its canvas and animator, and hides it either at once or
 * after an explosion trigger and sound, with the delayed hide held in a DOTween sequence.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Tordalor.Audio;
using Tordalor.Services;

namespace Tordalor.UI
{
	public class PowerUpActiveEffect : MonoBehaviour
    {
		#region Variables
		[SerializeField] private Canvas canvas;
		[SerializeField] private Animator animator;
		[SerializeField] private float explosionEndDuration;
		private AudioService audioService = null;
		private Sequence hideSequence;
        #endregion

        #region Methods
		private void Awake()
        {
			audioService = LocatorService.Get<AudioService>();
        }

        public void Show()
		{
			// A hide still waiting out an explosion must not hide this new overlay.
			hideSequence?.Kill();
			canvas.enabled = true;
			animator.enabled = true;
		}

		public void Hide(bool parExplode)
		{
			if (parExplode)
			{
				TriggerExplosion();
				// The canvas and animator stay on for explosionEndDuration seconds so the
				// explosion animation can play before hiding.
				hideSequence = DOTween.Sequence().AppendInterval(explosionEndDuration).AppendCallback(HideInternal);
			}
            else
            {
				HideInternal();
			}
		}

		private void HideInternal()
		{
			canvas.enabled = false;
			animator.enabled = false;
		}

		public void TriggerExplosion()
		{
			audioService.PlayPowerUpEndSound();
			animator.SetTrigger("explosion");
		}
		#endregion
	}
}
