using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpriteSheetRuntime
{
	public class SpriteSheetReader : ContentTypeReader<SpriteSheet>
	{
		protected override SpriteSheet Read(ContentReader input, SpriteSheet existingInstance)
		{
			return new SpriteSheet(input);
		}
	}

	/// <summary>
	/// Used to store animation clips within a SpriteSheet.
	/// </summary>
	public class Anim
	{
		SpriteSheet spriteSheet;
		string name;
		int firstFrame;
		int lastFrame;
		int totalFrames;


		public string Name
		{
			get { return name; }
		}


		public string SheetName
		{
			get { return spriteSheet.Name; }
		}


		public int FirstFrame
		{
			get { return firstFrame; }
		}


		public int LastFrame
		{
			get { return lastFrame; }
		}


		public int TotalFrames
		{
			get { return totalFrames; }
		}


		public Anim(SpriteSheet spriteSheet, string name)
		{
			this.spriteSheet = spriteSheet;
			this.name = name;
		}


		internal void SetFrames(int firstFrame, int lastFrame)
		{
			this.firstFrame = firstFrame;
			this.lastFrame = lastFrame;
			// The range is inclusive: frames 3 to 5 give 3 frames.
			totalFrames = lastFrame - firstFrame + 1;
		}


		public Rectangle GetRectangle()
		{
			return spriteSheet.GetRectangle(firstFrame);
		}


		/// <summary>
		/// animFrame is relative to this anim and is not checked against lastFrame, so a larger
		/// value reads a later anim's frame.
		/// </summary>
		public Rectangle GetRectangle(int animFrame)
		{
			return spriteSheet.GetRectangle(firstFrame + animFrame);
		}


		public Vector2 GetOrigin()
		{
			return spriteSheet.GetOrigin(firstFrame);
		}


		public Vector2 GetOrigin(int animFrame)
		{
			return spriteSheet.GetOrigin(firstFrame + animFrame);
		}
	}

	/// <summary>
	/// Runtime data for SpriteSheets loaded from XNASpriteSheetProcessor XNB files.
	/// 
	/// Instantiate through loading from sprite sheet XNB files with ContentManager.
	/// </summary>
	public class SpriteSheet
	{
		string name;
		Texture2D texture;
		Rectangle[] rectangles;
		Vector2[] origins;

		Anim[] compiledAnims;
		Dictionary<string, Anim> animByKey;
		int totalTextures;


		internal SpriteSheet(ContentReader input)
		{
			// These reads must stay in the same order the content writer used.
			name = input.ReadObject<string>();
			texture = input.ReadObject<Texture2D>();
			rectangles = input.ReadObject<Rectangle[]>();
			origins = input.ReadObject<Vector2[]>();

			string[] animNames = null;
			try
			{
				// warning: this "try" helps avoid crashing during development if the XNB files weren't regenerated, 
				//       but this try will mess up subsequent reads and further crash for new content types maybe!
				animNames = input.ReadObject<string[]>();
			}
			catch (Exception exception)
			{
				// Every fallback name is the same, so the loop below builds a single anim spanning
				// every frame.
				animNames = new string[origins.Length];
				for (int i=0; i<animNames.Length; i++)
				{
					animNames[i] = "";
				}
			}

			// This counts frame rectangles, not anims.
			totalTextures = rectangles.Length;

			List<Anim> compiled = new List<Anim>();
			Anim anim = null;
			int firstFrame = 0;
			int animFrame = 0;
			// Each run of consecutive frames sharing a name becomes one Anim. For example, the
			// names "a","a","b" give anim "a" covering frames 0..1 and anim "b" covering frame 2.
			for (int frame=0; frame<animNames.Length; frame++)
			{
				if (anim == null || anim.Name != animNames[frame])
				{
					if (anim != null)
					{
						anim.SetFrames(firstFrame, firstFrame + animFrame - 1);
					}

					anim = new Anim(this, animNames[frame]);
					compiled.Add(anim);

					firstFrame = frame;
					animFrame = 0;
				}

				animFrame++;
			}

			// Closes the final run. With zero frames no anim exists and compiledAnims stays empty.
			if (anim != null)
			{
				anim.SetFrames(firstFrame, firstFrame + animFrame - 1);
			}

			compiledAnims = compiled.ToArray();

			// create a key map for fast loading of animations from the sheet
			animByKey = new Dictionary<string, Anim>(compiledAnims.Length);
			for (int i=0; i<compiledAnims.Length; i++)
			{
				// Add throws if a name reappears after a different name, because that second run
				// becomes a second Anim with the same key.
				animByKey.Add(compiledAnims[i].Name, compiledAnims[i]);
			}
		}


		public Texture2D Texture
		{
			get { return texture; }
		}


		public string Name
		{
			get { return name; }
		}


		public Rectangle GetRectangle(int spriteIndex)
		{
			return rectangles[spriteIndex];
		}


		public Rectangle GetAnimRect(int animIndex)
		{
			return compiledAnims[animIndex].GetRectangle();
		}


		/// <summary>
		/// get origin for the sprite frame
		/// </summary>
		/// <param name="spriteIndex">zero-based index, as many as rectangles in the source file</param>
		/// <returns>the frame origin</returns>
		public Vector2 GetOrigin(int spriteIndex)
		{
			return origins[spriteIndex];
		}


		public Vector2 GetAnimOrigin(int animIndex)
		{
			return compiledAnims[animIndex].GetOrigin();
		}


		public int TotalTextures
		{
			get { return totalTextures; }
		}


		public Anim GetAnim(string name)
		{
			// An unknown name throws KeyNotFoundException.
			return animByKey[name];
		}


		public Anim GetAnim(int index)
		{
			return compiledAnims[index];
		}
	}
}
