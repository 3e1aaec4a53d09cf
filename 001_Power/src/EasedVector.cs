using Microsoft.Xna.Framework;

namespace Power
{
	/// <summary>
	/// An EasedVector is a Vector2 that animates itself toward a target vector by a certain ease function.
	/// </summary>
	public class EasedVector
	{
		/// <summary>
		/// Sets the target vector. The transition to this vector is eased.
		/// The transition will take the transition time given to the constructor.
		/// </summary>
		public Vector2 Value
		{
			get
			{
				return internalValue;
			}
			set
			{
				// The transition starts from the value currently shown, not from the old target. A
				// new target set mid-transition therefore carries on without a jump.
				startValue = internalValue;
				targetValue = value;
				currentTime = 0;

				isTransitioning = true;
			}
		}

		/// <summary>
		/// Sets the target vector. The value will be instantly set to this vector.
		/// </summary>
		public Vector2 AbsoluteValue
		{
			get
			{
				// This returns the target, which differs from Value while a transition runs.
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
		/// The ease function that dictates the speed over time of transition to the vector.
		/// </summary>
		EaseFunction ease;

		bool isTransitioning;

		float currentTime;
		float transitionTime;

		Vector2 internalValue = Vector2.Zero;
		Vector2 targetValue = Vector2.Zero;
		Vector2 startValue = Vector2.Zero;

		/// <summary>
		/// Creates an EasedVector with a specific ease function.
		/// </summary>
		/// <param name="transitionTime">The time in seconds to transition.</param>
		public EasedVector( float transitionTime, EaseFunction ease )
		{
			this.transitionTime = transitionTime;
			this.ease = ease;
		}

		/// <summary>
		/// Updates the EasedVector.
		/// </summary>
		/// <param name="elapsed">The amount of time that has past in the game.</param>
		public void Update( float elapsed )
		{
			if ( isTransitioning == true )
			{
				currentTime += elapsed;

				// The comparison is strict, so an update landing exactly on transitionTime still
				// lerps (the ease gives 1 there). The next update ends the transition.
				if ( currentTime > transitionTime )
				{
					isTransitioning = false;
					internalValue = targetValue;
				}
				else
				{
					// Calling the ease with b = 0 and c = 1 turns it into a 0..1 fraction for the
					// lerp. That lets any EaseFunction drive a vector.
					internalValue = Vector2.Lerp( startValue, targetValue, ease( currentTime, 0, 1, transitionTime ) );
				}
			}
		}
	}
}
