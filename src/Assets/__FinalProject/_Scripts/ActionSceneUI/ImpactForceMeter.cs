/*
 * Shows a tug-of-war impact-force meter with player and opponent sliders that always sum to about
 * 1. SetValue takes the player's share and sets the opponent's share to its complement. When the
 * change since the last call passes a small threshold, it fires a "Winning" trigger and optional
 * sparks on the side that gained. The slider values are applied after a short coroutine delay. Bar
 * colours are picked from which side is above half.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Happy.UI;

namespace Crashers
{
	public class ImpactForceMeter : MonoBehaviour
	{
		[SerializeField]
		private Slider PlayerSlider;

		[SerializeField]
		private Slider OpponentSlider;

		[SerializeField]
		private Animator PlayerIFSliderAnimator;

		[SerializeField]
		private Animator OpponentIFSliderAnimator;

		public Color ImpactForceWinningColor;

		public Color ImpactForceLosingColor;

		public HappyDuochromeImage PlayerImpactForceBar;

		public HappyDuochromeImage OpponentImpactForceBar;

		public ParticleSystem FXPlayerImpactSparks;
		public ParticleSystem FXOpponentImpactSparks;

		private float prevPlayerValue;
		private float currentPlayerValue;
		/// <summary>
		/// Minimum change in the player value that counts as a swing worth animating, unless the
		/// animation is forced.
		/// </summary>
		private float difLimit = 0.02f;


		public void SetValue(float value, bool forceAnimation, bool playSparks)
		{
			this.currentPlayerValue = value + .003f;
			// Both values get the same small offset. For example, value 0.6 gives player 0.603 and
			// opponent 0.403.
			float temp = 1f - value + .003f;

			if (forceAnimation || Mathf.Abs(currentPlayerValue - prevPlayerValue) > difLimit)
			{
				// A drop in the player value means the opponent gained, so the opponent side
				// animates. A rise or no change animates the player side.
				if (currentPlayerValue < prevPlayerValue)
				{
					// Play Spark FX
					if (playSparks)
					{
						FXOpponentImpactSparks.Play();
					}

					OpponentIFSliderAnimator.SetTrigger("Winning");
				}
				else
				{
					// Play Spark FX
					if (playSparks)
					{
						FXPlayerImpactSparks.Play();
					}
					PlayerIFSliderAnimator.SetTrigger("Winning");
				}
			}

			// Each call starts its own 0.06 s delayed update, so quick calls land in call order.
			StartCoroutine(DelayImpactForceMovement(currentPlayerValue, temp));

			if (value > .5f)
			{
				this.PlayerImpactForceBar.ColorA = this.ImpactForceWinningColor;
				this.OpponentImpactForceBar.ColorA = this.ImpactForceLosingColor;
			}
			else if (value < .5f)
			{
				this.PlayerImpactForceBar.ColorA = this.ImpactForceLosingColor;
				this.OpponentImpactForceBar.ColorA = this.ImpactForceWinningColor;
			}
			else
			{
				// At exactly 0.5, both bars show the winning colour.
				this.PlayerImpactForceBar.ColorA = this.ImpactForceWinningColor;
				this.OpponentImpactForceBar.ColorA = this.ImpactForceWinningColor;
			}

			// Stores the offset value, so the next comparison is offset against offset.
			prevPlayerValue = currentPlayerValue;
		}

        private IEnumerator DelayImpactForceMovement(float player, float opponent)
        {
			yield return new WaitForSeconds(0.06f);
			PlayerSlider.value = player;
			OpponentSlider.value = opponent;
        }

    }
}
