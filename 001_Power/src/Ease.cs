using System;

namespace Power
{
	/// <summary>
	/// An easing equation.
	/// </summary>
	/// <param name="t">The time passed since the start of the transition</param>
	/// <param name="b">The value at the start</param>
	/// <param name="c">The change of value over the whole transition</param>
	/// <param name="d">The duration of the transition</param>
	/// <returns>The value at time t: b when t is 0, b + c when t is d</returns>
	public delegate float EaseFunction(float t, float b, float c, float d);

	/// <summary>
	/// The easing equations used by the eased values (EasedFloat, EasedColor, EasedVector) and by
	/// anything else that wants a curved motion between two values. All are EaseFunctions.
	/// In: starts slowly. Out: ends slowly. InOut: both.
	/// </summary>
	public static class Ease
	{
		/// <summary>
		/// Constant speed
		/// </summary>
		public static float linear(float t, float b, float c, float d)
		{
			// Every function here divides by d, so the duration must be above zero.
			return c * t / d + b;
		}

		public static float quadEaseIn(float t, float b, float c, float d)
		{
			t /= d;
			return c * t * t + b;
		}

		public static float quadEaseOut(float t, float b, float c, float d)
		{
			t /= d;
			return -c * t * (t - 2) + b;
		}

		public static float quadEaseInOut(float t, float b, float c, float d)
		{
			// t is now counted in half durations, so t < 1 means the first half. For example, with
			// d = 2 and t = 1 the second branch runs with t = 0 and gives b + c/2, the midpoint.
			t /= d / 2;
			if (t < 1)
				return c / 2 * t * t + b;
			t--;
			return -c / 2 * (t * (t - 2) - 1) + b;
		}

		public static float cubicEaseIn(float t, float b, float c, float d)
		{
			t /= d;
			return c * t * t * t + b;
		}

		public static float cubicEaseOut(float t, float b, float c, float d)
		{
			// t is shifted into -1..0 so the curve ends flat. At t = d, t becomes 0 and the result
			// is b + c.
			t = t / d - 1;
			return c * (t * t * t + 1) + b;
		}

		public static float quartEaseOut(float t, float b, float c, float d)
		{
			t = t / d - 1;
			return -c * (t * t * t * t - 1) + b;
		}

		public static float quartEaseInOut(float t, float b, float c, float d)
		{
			t /= d / 2;
			if (t < 1)
				return c / 2 * t * t * t * t + b;
			t -= 2;
			return -c / 2 * (t * t * t * t - 2) + b;
		}

		public static float quintEaseIn(float t, float b, float c, float d)
		{
			t /= d;
			return c * t * t * t * t * t + b;
		}

		public static float sineEaseInOut(float t, float b, float c, float d)
		{
			// The cosine falls from 1 to -1 over d, taking the result from b to b + c.
			return -c / 2 * ((float)Math.Cos(Math.PI * t / d) - 1) + b;
		}
	}
}
