using Microsoft.Xna.Framework.Content;

using PowerRuntime;

namespace Power
{
	/// <summary>
	/// A Segment is similar to an Animation in SpriteSheet. It's a description of
	/// a game-wise song/music state. It can have a beginning, middle, and end. Where music can
	/// transition in order (intro, loop, outro) according to player/game interactions.
	/// </summary>
	public class Segment
	{
		/// <summary>
		/// The parts of a Segment, in playing order; the values of its state field.
		/// </summary>
		public enum SegmentState
		{
			Intro,
			Loop,
			Outro
		}

		public int introFirst;
		public int introLast;

		public int loopFirst;
		public int loopLast;

		public int outroFirst;
		public int outroLast;

		/// <summary>
		/// Holds a SegmentState value as an int; firstFrame, lastFrame and GetState use it.
		/// </summary>
		public int state;
		public int[] events;
		public int framesPerSecond;

		public bool hasIntro;
		public bool hasLoop;
		public bool hasOutro;

		/// <summary>
		/// Constructs a Segment with the provided intro, loop and outro frame ranges.
		/// </summary>
		public Segment( int introFirst, int introLast, int loopFirst, int loopLast, int outroFirst, int outroLast )
		{
			SetIntro( introFirst, introLast );
			SetLoop( loopFirst, loopLast );
			SetOutro( outroFirst, outroLast );
		}

		/// <summary>
		/// Leaves every range at 0 and every part disabled, with state Intro.
		/// </summary>
		public Segment()
		{
		}

		/// <summary>
		/// Sets the start and end values of the intro part of the Segment.
		/// Can also disable the intro if first and last are both 0.
		/// </summary>
		public void SetIntro( int first, int last )
		{
			introFirst = first;
			introLast = last;

			// A 0..0 range means "no part", so a part covering only frame 0 cannot be expressed.
			hasIntro = !( introFirst == 0 && introLast == 0 );
		}

		/// <summary>
		/// Sets the start and end values of the loop part of the Segment.
		/// Can also disable the loop if first and last are both 0.
		/// </summary>
		public void SetLoop( int first, int last )
		{
			loopFirst = first;
			loopLast = last;

			hasLoop = !( loopFirst == 0 && loopLast == 0 );
		}

		/// <summary>
		/// Sets the start and end values of the outro part of the Segment.
		/// Can also disable the outro if first and last are both 0.
		/// </summary>
		public void SetOutro( int first, int last )
		{
			outroFirst = first;
			outroLast = last;

			hasOutro = !( outroFirst == 0 && outroLast == 0 );
		}

		/// <summary>
		/// Retrieves the first frame of the current part of the segment. For example,
		/// if it's the intro phase, this will retrieve the introFirst value, if it's the
		/// loop phase, you'll get loopFirst.
		/// </summary>
		public int firstFrame
		{
			get
			{
				switch ( state )
				{
					case (int)SegmentState.Intro:
						return introFirst;

					case (int)SegmentState.Loop:
						return loopFirst;

					case (int)SegmentState.Outro:
						return outroFirst;

					default:
						return 0;
				}
			}
		}

		/// <summary>
		/// Retrieves the last frame of the current part of the segment. For example,
		/// if it's the intro phase, this will retrieve the introLast value, if it's the
		/// loop phase, you'll get loopLast.
		/// </summary>
		public int lastFrame
		{
			get
			{
				switch ( state )
				{
					case (int)SegmentState.Intro:
						return introLast;

					case (int)SegmentState.Loop:
						return loopLast;

					case (int)SegmentState.Outro:
						return outroLast;

					default:
						return 0;
				}
			}
		}

		/// <summary>
		/// Obtains the state of the segment at a frame. May return 0 if not within any known state range.
		/// </summary>
		public int GetState( int frame )
		{
			// Parts are tested in playing order, so where ranges overlap the intro wins, then the
			// loop.
			if ( hasIntro && frame >= introFirst && frame <= introLast )
			{
				return (int)SegmentState.Intro;
			}
			if ( hasLoop && frame >= loopFirst && frame <= loopLast )
			{
				return (int)SegmentState.Loop;
			}
			if ( hasOutro && frame >= outroFirst && frame <= outroLast )
			{
				return (int)SegmentState.Outro;
			}

			// This equals Intro, so a frame outside every part cannot be told apart from an intro
			// frame.
			return 0;
		}

		/// <summary>
		/// Sets a list of absolute events that occur on the matching frames of the segment.
		/// For example, this could be used to snap to a beat.
		/// </summary>
		public void SetAbsoluteEvents( params int[] args )
		{
			events = args;
		}

		/// <summary>
		/// Sets the original FPS of the segment.
		/// </summary>
		public void SetFPS( int newFPS )
		{
			framesPerSecond = newFPS;
		}

		/// <summary>
		/// Adjusts a segment's frame values to provide offset.
		/// </summary>
		public static void AdjustSegment( Segment segment, int startFrame )
		{
			// Disabled parts stay at 0..0 so they remain disabled. Example: intro 0..9 with
			// startFrame 100 becomes 100..109. The segment is changed in place, so a second call
			// shifts it again.
			if ( segment.hasIntro == true )
			{
				segment.introFirst += startFrame;
				segment.introLast += startFrame;
			}

			if ( segment.hasLoop == true )
			{
				segment.loopFirst += startFrame;
				segment.loopLast += startFrame;
			}

			if ( segment.hasOutro == true )
			{
				segment.outroFirst += startFrame;
				segment.outroLast += startFrame;
			}
		}

		public static void AdjustSegments( Segment[] segments, int startFrame )
		{
			foreach ( Segment s in segments )
			{
				AdjustSegment( s, startFrame );
			}
		}

		public static Segment BuildFromIndexs( SpriteSheetRuntime.Anim intro, SpriteSheetRuntime.Anim loop, SpriteSheetRuntime.Anim outro )
		{
			// All parts start disabled, and a null animation leaves its part disabled. An
			// animation spanning 0..0 also ends up disabled.
			Segment segment = new Segment( 0, 0, 0, 0, 0, 0 );
			if ( intro != null )
			{
				segment.SetIntro( intro.FirstFrame, intro.LastFrame );
			}

			if ( loop != null )
			{
				segment.SetLoop( loop.FirstFrame, loop.LastFrame );
			}

			if ( outro != null )
			{
				segment.SetOutro( outro.FirstFrame, outro.LastFrame );
			}
			return segment;
		}
	}
}
