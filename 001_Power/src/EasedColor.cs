using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Power
{
	/// <summary>
	/// An EasedColor is a Color that animates itself toward a target color by a certain ease function.
	/// </summary>
	public class EasedColor
	{
		/// <summary>
		/// Sets the target color. The transition to this color is eased.
		/// The transition will take TransitionTime seconds.
		/// </summary>
		public Color Value
		{
			get
			{
				return internalValue;
			}
			set
			{
				// The new transition starts from the color shown now, not the old target, so
				// retargeting midway continues without a jump. The timer restarts at zero.
				startValue = internalValue;
				targetValue = value;
				currentTime = 0;

				isTransitioning = true;
			}
		}

		/// <summary>
		/// Sets the target color. The value will be instantly set to this color.
		/// </summary>
		public Color AbsoluteValue
		{
			get
			{
				// This returns the target color, not the color currently shown.
				return targetValue;
			}
			set
			{
				internalValue = value;
				targetValue = value;

				if ( isTransitioning == true )
				{
					isTransitioning = false;
				}
			}
		}

		/// <summary>
		/// The ease function that dictates the speed over time of transition to the color.
		/// </summary>
		EaseFunction ease;

		/// <summary>
		/// The time in seconds of the transition to the color.
		/// </summary>
		public float TransitionTime
		{
			get
			{
				return transitionTime;
			}
			set
			{
				if ( isTransitioning == true )
				{
					// Keeps the same fraction of the transition done. For example, 0.5 seconds
					// into a 2 second transition becomes 1 second into a 4 second one.
					currentTime = value * currentTime / transitionTime;
				}
				transitionTime = value;
			}
		}

		bool isTransitioning;

		float currentTime;
		float transitionTime;

		Color internalValue = Color.White;
		Color targetValue = Color.White;
		Color startValue = Color.White;

		/// <summary>
		/// Creates an EasedColor that will transition linearly.
		/// </summary>
		/// <param name="transitionTime">The time in seconds to transition</param>
		public EasedColor( float transitionTime )
		{
			this.transitionTime = transitionTime;
			this.ease = Ease.linear;
		}

		/// <summary>
		/// Creates an EasedColor with a specific ease function.
		/// </summary>
		/// <param name="transitionTime">The time in seconds to transition.</param>
		public EasedColor( float transitionTime, EaseFunction ease )
		{
			this.transitionTime = transitionTime;
			this.ease = ease;
		}

		/// <summary>
		/// Updates the EasedColor.
		/// </summary>
		/// <param name="elapsed">The amount of time that has past in the game.</param>
		public void Update( float elapsed )
		{
			if ( isTransitioning == true )
			{
				currentTime += elapsed;

				// Once the duration is passed, the color snaps exactly to the target instead of
				// asking the ease for a time beyond its range.
				if ( currentTime > transitionTime )
				{
					isTransitioning = false;
					internalValue = targetValue;
				}
				else
				{
					// The ease maps elapsed time onto a 0 to 1 fraction, which Lerp uses to blend
					// from start to target.
					internalValue = Color.Lerp( startValue, targetValue, ease( currentTime, 0, 1, transitionTime ) );
				}
			}
		}
	}
}
