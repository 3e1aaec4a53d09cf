/*
 * Drives timed, fading gamepad vibration for four players through static instances, one per
 * PlayerIndex. Callers start a rumble on Rumbler.Player[n] and call the static Update once per
 * frame, which scales each controller's motors down linearly as the time runs out. The static
 * RumbleActive flag gates every vibration call, and switching it off zeroes all four pads.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;


namespace Power
{
	public class Rumbler
	{
		public static Rumbler[] Player = new Rumbler[] { new Rumbler( PlayerIndex.One ), new Rumbler( PlayerIndex.Two ), new Rumbler( PlayerIndex.Three ), new Rumbler( PlayerIndex.Four ) };
		
		private static bool rumbleActive = true;
		public static bool RumbleActive
		{
			get
			{
				return rumbleActive;
			}
			set
			{
 				// Motors are zeroed only on the true-to-false transition; while the flag is off,
 				// InternalUpdate sends nothing, so the pads stay still.
 				if( rumbleActive == true && value == false )
				{
					DisableRumble();
				}
				rumbleActive = value;				
			}
		}

		private PlayerIndex index;
		float ShakeRemaining;
		float ShakeTotalDuration;
		float ShakeMagnitudeLow;
		float ShakeMagnitudeHigh;

		public Rumbler( PlayerIndex index )
		{
			this.index = index;
		}

		public void StartTimedRumble( float totalTime, float shakeMagnitudeLow, float shakeMagnitudeHigh )
		{
			// If a rumble with more time left is already running, it keeps its timing and only
			// raises each magnitude to the larger value; otherwise the new rumble replaces it
			// entirely.
			if ( ShakeRemaining > totalTime )
			{
				if ( shakeMagnitudeLow > ShakeMagnitudeLow )
				{
					ShakeMagnitudeLow = shakeMagnitudeLow;
				}

				if ( shakeMagnitudeHigh > ShakeMagnitudeHigh )
				{
					ShakeMagnitudeHigh = shakeMagnitudeHigh;
				}
			}
			else
			{
				ShakeRemaining = totalTime;
				ShakeTotalDuration = totalTime;
				ShakeMagnitudeLow = shakeMagnitudeLow;
				ShakeMagnitudeHigh = shakeMagnitudeHigh;
			}
		}
		
		private void InternalUpdate( float elapsed )
		{
			ShakeRemaining -= elapsed;

			if ( ShakeRemaining > 0 )
			{
				// For example, a 2-second rumble with 0.5 s left gives a percent of 0.25, so a low
				// magnitude of 0.8 is sent as 0.2.
				float percent = ShakeRemaining / ShakeTotalDuration;

				if ( rumbleActive == true )
				{
					GamePad.SetVibration( index, ShakeMagnitudeLow * percent, ShakeMagnitudeHigh * percent );
				}
			}
			else
			{
				ShakeRemaining = 0;
				ShakeTotalDuration = 0;

				if ( rumbleActive == true )
				{
					GamePad.SetVibration( index, 0, 0 );
				}
			}
		}

		public static void DisableRumble()
		{
			for ( int i = 0; i <= (int)PlayerIndex.Four; i++ )
			{
				GamePad.SetVibration( (PlayerIndex)i, 0, 0 );
			}
		}

		public static void Update( float elapsed )
		{
			for ( int i = 0; i < Rumbler.Player.Length; i++ )
			{
				Rumbler.Player[i].InternalUpdate( elapsed );
			}
		}
	}
}
