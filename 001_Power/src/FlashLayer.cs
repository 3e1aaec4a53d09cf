using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Power
{
	/// <summary>
	/// A FlashLayer is a collection of FlashKeyFrames. At each key frame exists
	/// a series of FlashObjects, modified to the appropriate timeline frame.
	/// </summary>
	public class FlashLayer
	{
		protected string name;
		protected int totalFrames;
		protected FlashKeyFrame[] keyFrames;

		protected string[] sheetsUsed;

		/// <summary>
		/// The unique (within object) name of the layer.
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}
		}

		/// <summary>
		/// The total number of Timeline frames in the layer. This could include frames in
		/// FlashTimelines that are nested within.
		/// </summary>
		public int TotalFrames
		{
			get
			{
				return totalFrames;
			}
		}

		/// <summary>
		/// The collection of KeyFrames within the layer. Each represents a state of the layer.
		/// </summary>
		public FlashKeyFrame[] KeyFrames
		{
			get
			{
				return keyFrames;
			}
		}

		public string[] SheetsUsed
		{
			get
			{
				return sheetsUsed;
			}
		}

		public FlashLayer( PowerRuntime.FlashLayerContent content, FlashObject parent )
		{
			// Basic settings.
			name = content.Name;
			totalFrames = content.TotalFrames;
			keyFrames = new FlashKeyFrame[content.KeyFrames.Length];
			for ( int i = 0; i < keyFrames.Length; ++i )
			{
				keyFrames[i] = new FlashKeyFrame( content.KeyFrames[i], parent );
			}

			// Load tweens. This assumes consectutive frames exist.
			for ( int i = 0; i < keyFrames.Length; ++i )
			{
				FlashKeyFrame frame0 = keyFrames[i];
				// Only the keyframe that directly follows is tweened toward. A tween flag on the
				// last keyframe is ignored.
				if ( frame0.HasTween == true && i < keyFrames.Length - 1 ) // Make sure not the last frame, and that there are two non-empty keyframes.
				{
					FlashKeyFrame frame1 = keyFrames[ i + 1 ];

					if ( frame0.Objects.Length != 0 && frame1.Objects.Length != 0 )
					{
						// Tween each object toward the first object of the next keyframe.
						for ( int j = 0; j < frame0.Objects.Length; ++j )
						{
							// Every object here targets the first object of the next keyframe.
							// Extra objects only produce the warning below.
							frame0.Objects[j].SetTweenTarget( frame1.Objects[0] );
						}

						if ( frame0.Objects.Length > 1 || frame1.Objects.Length > 1 )
						{
							Console.WriteLine( "WARNING: Need to be just 1 object tweening, not multiple" );
						}
					}
				}
			}
		}

		/// <summary>
		/// SheetsUsed stays null until this runs.
		/// </summary>
		public void InitializeContent( PowerRuntime.PolygonLibraryContent polygonLibrary, PowerRuntime.FlashTimelineLibraryContent timelineLibrary )
		{
			for ( int i = 0; i < keyFrames.Length; ++i )
			{
				keyFrames[i].InitializeContent( polygonLibrary, timelineLibrary );
			}

			// List sheets used within sub-graphics.
			List<string> sheetNameList = new List<string>( 10 );
			for ( int i = 0; i < keyFrames.Length; ++i )
			{
				for ( int j = 0; j < keyFrames[i].Objects.Length; ++j )
				{
					FlashObject o = keyFrames[i].Objects[j];

					// Other object types add no sheets.
					switch ( o.Type )
					{
						case FlashObjectType.Container:
							{
								// Get all graphics within the timeline.
								FlashTimeline t = ((FlashTimelineObject)o).Timeline;
								for ( int k = 0; k < t.SheetsUsed.Length; ++k )
								{
									// Names are kept once each, in the order they are first seen.
									if ( sheetNameList.Contains( t.SheetsUsed[k] ) == false )
									{
										sheetNameList.Add( t.SheetsUsed[k] );
									}
								}
							}
							break;

						case FlashObjectType.Graphic:
							{
								string sheetName = ((FlashGraphic)o).Sheet;
								if ( sheetNameList.Contains( sheetName ) == false )
								{
									sheetNameList.Add( sheetName );
								}
							}
							break;
					}
				}
			}
			sheetsUsed = sheetNameList.ToArray();
		}

		public void InitializeGraphics( GraphicsManager graphicsManager )
		{
			for ( int i = 0; i < keyFrames.Length; ++i )
			{
				keyFrames[i].InitializeGraphics( graphicsManager );
			}
		}

		public void UpdateAudio( AudioManager audio, int timelineFrame )
		{
			FlashKeyFrame frame = GetKeyFrame( timelineFrame );
			// A frame outside the layer plays no audio.
			if ( frame == null )
			{
				return;
			}

			frame.UpdateAudio( audio, timelineFrame );
		}

		public void ResetAudio()
		{
			for ( int i = 0; i < keyFrames.Length; ++i )
			{
				keyFrames[i].ResetAudio();
			}
		}

		/// <summary>
		/// Obtains the keyframe that is associated with the provided frame.
		/// If the frame is outside of the valid range, null is returned.
		/// </summary>
		public FlashKeyFrame GetKeyFrame( int timelineFrame )
		{
			// A frame outside 0 to totalFrames - 1 returns null. A frame inside that range that no
			// keyframe covers throws, so keyframes must cover every frame with no gaps.
			if ( timelineFrame < 0 || timelineFrame >= totalFrames )
			{
				return null;
			}

			for ( int i = 0; i < keyFrames.Length; ++i )
			{
				// Each keyframe covers StartFrame up to, but not including, StartFrame + Duration.
				// For example, start 5 with duration 3 covers frames 5, 6 and 7. If ranges
				// overlap, the earliest keyframe in the array wins.
				if ( timelineFrame >= keyFrames[i].StartFrame && timelineFrame < keyFrames[i].StartFrame + keyFrames[i].Duration )
				{
					return keyFrames[i];
				}
			}
			throw new Exception( "Keyframe not found at: " + timelineFrame );
		}

		/// <summary>
		/// Draws the layer at the specified timeline frame.
		/// Nothing is drawn if the frame is outside of the valid range.
		/// </summary>
		public void Draw( SpriteBatch spriteBatch, int timelineFrame )
		{
			FlashKeyFrame frame = GetKeyFrame( timelineFrame );
			if ( frame == null )
			{
				return;
			}

			// Draw elements in the frame.
			frame.Draw( spriteBatch, timelineFrame );
		}
	}
}
