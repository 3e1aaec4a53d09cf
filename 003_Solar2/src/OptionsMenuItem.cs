/*
 * Provides three menu item kinds for the options screens. OptionsMenuItem shows a label plus
 * either a cycling list of choices or a slider, with the current value right-aligned.
 * OptionsMiniMenuItem is a plain highlighted label, and ControlMenuItem pairs a label with grey
 * instruction text. Both public OptionsMenuItem constructors chain to a private one that builds
 * the two text boxes and audio, then set up either the selection list or the slider. Whether the
 * slider exists decides which input methods act: selector items use InputStepLeft/Right, while
 * slider items use the Down variants and mouse input. Draw recomputes colours and scale from
 * HighlightTransition every frame.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Power;
using SpriteSheetRuntime;

namespace Solar2
{
	#region OptionsMenuItem
	
	public class OptionsMenuItem : MenuItem
	{
		/// <summary>
		/// Used in the private constructor as the width of both the label box and the setting box;
		/// the slider constructor later narrows the setting box to 490.
		/// </summary>
		public const int OptionsWidth = 700;
		
		/// <summary>
		/// When true, the step and mouse input methods return at once and Draw switches to the
		/// disabled colours; NoStepInput still reaches the slider.
		/// </summary>
		public bool IsDisabled;
		public string DisabledMessage;
		
		TextBox settingBox;
		
		// slider
		SliderBox slider;
		
		// selector
		SelectedOptionChanged selectionCallback;
		/// <summary>
		/// Set only by the selector constructor; slider items leave this null and currentSelection
		/// at 0, and Draw reads the slider instead.
		/// </summary>
		string[] selections;
		/// <summary>
		/// Draw indexes selections with this every frame, so it must stay inside
		/// 0..selections.Length-1; SetSelectedSelection stores its argument without checking.
		/// </summary>
		int currentSelection;
		public int CurrentSelected
		{
			get { return currentSelection; }
		}
		
		/// <summary>
		/// Reads the slider directly, so it only applies to items built with the slider
		/// constructor; slider is null on selector items.
		/// </summary>
		public float CurrentSliderValue
		{
			get { return slider.CurrentValue; }
		}
		public string[] Selections
		{
			get { return selections; }
		}
		public SelectedOptionChanged SelectionCallback
		{
			get { return selectionCallback; }
		}
		
		// and is selected?
		public bool isSelected;
		
		/// <summary>
		/// Selector item: the activation callback goes to the base, and selectionCallback receives
		/// the new index whenever the left or right step changes it.
		/// </summary>
		public OptionsMenuItem(Power.AudioManager audioManager, MenuItemSelected callback, SpriteFont font, string optionText, string descriptionText, SelectedOptionChanged selectionCallback, string[] selections, int currentSelection)
			: this(audioManager, callback, font, optionText)
		{
			this.selectionCallback = selectionCallback;
			this.selections = selections;
			this.currentSelection = currentSelection;
			this.Description = descriptionText;
		}
		
		/// <summary>
		/// Slider item: it gets no activation callback. The slider is 200 by 20 and starts at
		/// Vector2.Zero until SetSlider places it. The value text is narrowed to 490 and
		/// right-aligned, so it ends before the slider at +500.
		/// </summary>
		public OptionsMenuItem(Power.AudioManager audioManager, SpriteFont font, string optionText, string descriptionText, SliderRatioCallback sliderCallback, float sliderInitialValue, float sliderMin, float sliderMax, float sliderStep, int digits = 0)
			: this(audioManager, null, font, optionText)
		{
			slider = new SliderBox(Vector2.Zero, 200,20,sliderCallback, sliderInitialValue, sliderMin, sliderMax, sliderStep, digits);
			settingBox.TextBoxWidth = 490f;
			settingBox.SetAlign(TextBoxAlign.Right);
			this.Description = descriptionText;
		}
		
		/// <summary>
		/// Setup shared by both item kinds: a large left-aligned label and a medium right-aligned
		/// setting text, both outlined, plus an eased highlight and the rollover and select cues.
		/// </summary>
		private OptionsMenuItem(Power.AudioManager audioManager, MenuItemSelected callback, SpriteFont font, string optionText)
			: base(callback)
		{
			this.TextBox = new TextBox(font, optionText, MenuScreen.GetSize (FontSize.Large), OptionsWidth, TextBoxAlign.Left);
			this.TextBox.SetOutline(1, MenuScreen.OutlineColor);
			this.HighlightTransition = new EasedFloat(.15f, Ease.quadEaseInOut);
			this.settingBox = new TextBox(font, null, MenuScreen.GetSize (FontSize.Medium), OptionsWidth, TextBoxAlign.Right)
			{
				Color = MenuScreen.MenuBasic,
			};
			this.settingBox.SetOutline(1, MenuScreen.OutlineColor);
			SetAudio(audioManager, "menu_rollover", "menu_select");
		}

		public void SetSelectedSelection(int newSelected)
		{
			currentSelection = newSelected;
		}
		public void SetSliderValue(float newValue)
		{
			slider.CurrentValue = newValue;
		}
		
		// max 500 from settingBox text
		public void SetSlider()
		{
			// The slider position is absolute, so this must run after Position is final; before
			// that call the slider stays at Vector2.Zero.
			if (slider != null)
			{
				slider.SetPosition(Position + new Vector2(500, 0));
				slider.HitAreaOnSliderWidth(0);
			}
		}

		/// <summary>
		/// Moves back one choice with wrap-around: with three choices, index 0 becomes 2. The
		/// callback gets the new index before the select cue plays. Slider items ignore this call
		/// and use InputStepLeftDown.
		/// </summary>
		public void InputStepLeft()
		{
			if (IsDisabled)
				return;
			
			if (slider == null)
			{
				currentSelection--;
				if (currentSelection < 0)
					currentSelection = selections.Length - 1;
				if (selectionCallback != null)
					selectionCallback(currentSelection);
				PlaySelectedCue();
			}
		}

		public void InputStepRight()
		{
			if (IsDisabled)
				return;
			if (slider == null)
			{
				currentSelection++;
				// Wraps forward: with three choices, index 2 becomes 0.
				if (currentSelection >= selections.Length)
					currentSelection = 0;
				if (selectionCallback != null)
					selectionCallback(currentSelection);
				PlaySelectedCue();
			}
		}
		
		public void InputStepLeftDown()
		{
			if (IsDisabled)
				return;
			// The cue plays only when the slider's step call returns true.
			if (slider != null)
				if (slider.InputStepLeft())
					PlaySelectedCue();
		}
		public void InputStepRightDown()
		{
			if (IsDisabled)
				return;
			if (slider != null)
				if (slider.InputStepRight())
					PlaySelectedCue();
		}
		public void NoStepInput()
		{
			// No IsDisabled check here, so a slider still gets told that stepping stopped after
			// the item is disabled.
			if (slider != null)
				slider.NoStepInput();
		}
		public void SliderMouseInput(Vector2 mousePosition, bool mouseClicked, bool mouseDown)
		{
			if (IsDisabled)
				return;
			if (slider != null)
				slider.MouseInput(mousePosition, mouseClicked, mouseDown);
		}
		
		public void SetSelected(bool isSelected)
		{
			this.isSelected = isSelected;
		}
		
		public override void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet, float alpha)
		{
			// color
			Color rectColor = MenuScreen.SolarYellow;
			// Background alpha is rectColor times (multScale*alpha*highlight + add); an unselected
			// item at highlight 0 has a fully transparent background.
			float add = 0f;
			float multScale = .4f;
			if (isSelected)
			{
				rectColor = Color.Lerp(MenuScreen.MenuSelected, MenuScreen.SolarYellow, .3f + .3f * HighlightTransition.Value);
				// Selected items keep a base of 0.4: at alpha 1 and highlight 0.5 the factor is
				// 0.4*0.5+0.4 = 0.6.
				add = .4f;
				multScale = .4f;
			}
			// Disabled wins over selected and drops the base, so the rectangle shows only as far
			// as the highlight rises.
			if (IsDisabled) { rectColor = MenuScreen.DisabledBackground; add = 0f; multScale = .4f; }
			
			spriteBatch.Draw(PowerMain.BlankTexture, this.HitArea, rectColor * (multScale * alpha * HighlightTransition.Value + add));
			
			// slider
			if (slider != null)
			{
				Vector2 vecOffset = new Vector2(0,3);
				Color sliderColor = IsDisabled ? new Color(50,50,50) : new Color(150,150,150);
				spriteBatch.Draw(spriteSheet.Texture, slider.Position + vecOffset, spriteSheet.GetAnimRect((int)MenuSheet.menu_bar_lower), sliderColor * alpha, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
				Rectangle fillRect = spriteSheet.GetAnimRect((int)MenuSheet.menu_bar_upper);
				// Fill width scales the upper bar to the 200-pixel slider width: a ratio of 0.25
				// gives 50 pixels over the full lower bar.
				fillRect.Width = (int)System.Math.Round((slider.CurrentRatio * 200));
				Color sliderFillColor = IsDisabled ? MenuScreen.DisabledText : Color.Lerp(MenuScreen.MenuBasic, MenuScreen.MenuHighlight, HighlightTransition.Value);
				spriteBatch.Draw(spriteSheet.Texture, slider.Position + vecOffset, fillRect, sliderFillColor * alpha, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
				// The value text is rebuilt every frame from the slider or the current choice, so
				// outside changes show up without any refresh call.
				settingBox.Text= slider.GetStringRepresentation();
			}
			else
				settingBox.Text = selections[currentSelection];
			
			//colors
			TextBox.Color = Color.Lerp(MenuScreen.MenuBasic, MenuScreen.MenuHighlight, HighlightTransition.Value);
			// Highlight blending comes first. A selected item then gets fixed selected colour and
			// full highlight scale. Disabled replaces only the colours and keeps the scale.
			TextBox.Scale = Vector2.Lerp(MenuScreen.GetSize (FontSize.Large), MenuScreen.GetSizeHighlight (FontSize.Large), HighlightTransition.Value);
		
			settingBox.Color = Color.Lerp(MenuScreen.MenuBasic, MenuScreen.MenuHighlight, HighlightTransition.Value);
			settingBox.Scale = Vector2.Lerp(MenuScreen.GetSize (FontSize.Medium), MenuScreen.GetSizeHighlight (FontSize.Medium), HighlightTransition.Value);
			settingBox.SetAlign(TextBoxAlign.Right);

			if (isSelected)
			{
				TextBox.Color = MenuScreen.MenuSelected;
				TextBox.Scale = MenuScreen.GetSizeHighlight (FontSize.Large);
				
				settingBox.Color = MenuScreen.MenuSelected;
				settingBox.Scale = MenuScreen.GetSizeHighlight (FontSize.Medium);
				settingBox.SetAlign(TextBoxAlign.Right);
			}
			if (IsDisabled)
			{
				TextBox.Color = MenuScreen.DisabledText;
				settingBox.Color = MenuScreen.DisabledText;
			}
			
			// Drawn at the item Position before base.Draw.
			settingBox.Draw(spriteBatch, Position, alpha);
			
			base.Draw(spriteBatch, spriteSheet, alpha);
		}
	}
	#endregion
	
	
	#region OptionsMiniMenuItem

	/// <summary>
	/// Same background formula as OptionsMenuItem with a base of 0, so the rectangle appears only
	/// as the highlight rises; it has no selected or disabled states.
	/// </summary>
	public class OptionsMiniMenuItem : MenuItem
	{
		public OptionsMiniMenuItem(Power.AudioManager audioManager, MenuItemSelected callback, SpriteFont font, string text)
			: base(callback)
		{
			this.TextBox = new TextBox(font, text, MenuScreen.GetSize (FontSize.Medium));
			this.TextBox.SetOutline(1, MenuScreen.OutlineColor);
			HighlightTransition = new EasedFloat(.15f, Ease.quadEaseInOut);
			
			SetAudio(audioManager, "menu_rollover", "menu_select");
		}
		
		public override void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet, float alpha)
		{
			// color
			Color rectColor = MenuScreen.SolarYellow;
			float add = 0f;
			float multScale = .4f;
	
			spriteBatch.Draw(PowerMain.BlankTexture, this.HitArea, rectColor * (multScale * alpha * HighlightTransition.Value + add));
	
			//colors
			TextBox.Color = Color.Lerp(MenuScreen.MenuBasic, MenuScreen.MenuHighlight, HighlightTransition.Value);
			TextBox.Scale = Vector2.Lerp(MenuScreen.GetSize (FontSize.Medium), MenuScreen.GetSizeHighlight (FontSize.Medium), HighlightTransition.Value);
		
			base.Draw(spriteBatch, spriteSheet, alpha);
		}
	}

	#endregion
	
	
	#region ControlMenuItem
	/// <summary>
	/// Unlike the other two kinds, it sets no rollover or select audio.
	/// </summary>
	public class ControlMenuItem : MenuItem
	{
		TextBox instructionBox;

		public ControlMenuItem(MenuItemSelected callback, SpriteFont font, string text, string instructionsText)
			:base (callback)
		{
			this.TextBox = new TextBox(font, text, MenuScreen.GetSize (FontSize.Medium));
			this.TextBox.SetOutline(1, MenuScreen.OutlineColor);
			HighlightTransition = new EasedFloat(.15f, Ease.quadEaseInOut);
			// Zero width with right alignment and a -10 offset; the box is drawn relative to the
			// item Position in Draw.
			instructionBox = new TextBox(font, instructionsText, MenuScreen.GetSize (FontSize.Medium), 0, TextBoxAlign.Right)
			{
				Position = new Vector2 (-10, 0),
				Color = new Color (160, 160, 160),
			};
			instructionBox.SetOutline(1, MenuScreen.OutlineColor);
		}

		
		/// <summary>
		/// Builds the hit area from the union of both text rectangles moved to Position, then grows
		/// it by the buffers. Example: a union at (100,50) sized 200x30 with buffers 5,5,2,2 gives
		/// (95,48) sized 210x34. It must be called after Position and both texts are set.
		/// </summary>
		public void ControlHitArea(int bufferLeft, int bufferRight, int bufferUp, int bufferDown)
		{
			var r1 = this.TextBox.BoundingRectangle();
			r1.X += (int)Position.X;
			r1.Y += (int)Position.Y;
			var r2 = this.instructionBox.BoundingRectangle();
			r2.X += (int)Position.X;
			r2.Y += (int)Position.Y;
			Rectangle.Union(ref r1, ref r2, out this.HitArea);
			
			this.HitArea = this.HitArea;
			this.HitArea.X -= bufferLeft;
			this.HitArea.Y -= bufferUp;
			this.HitArea.Width += bufferLeft + bufferRight;
			this.HitArea.Height += bufferUp + bufferDown;
		}

		public override void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet, float localAlpha)
		{
			// color
			Color rectColor = MenuScreen.SolarYellow;
			float add = 0.1f;
			float multScale = .3f;
	
			// The 0.1 base keeps the rectangle faintly visible at all times; at full highlight the
			// factor is 0.4, and both are scaled by localAlpha.
			spriteBatch.Draw(PowerMain.BlankTexture, this.HitArea, rectColor * (multScale * HighlightTransition.Value + add) * localAlpha);

			//colors
			TextBox.Color = Color.Lerp(MenuScreen.MenuBasic, MenuScreen.MenuHighlight, HighlightTransition.Value);
			TextBox.Scale = Vector2.Lerp(MenuScreen.GetSize (FontSize.Medium), MenuScreen.GetSizeHighlight (FontSize.Medium), HighlightTransition.Value);

			base.Draw(spriteBatch, spriteSheet, localAlpha);

			// The instruction text is drawn after the label, at the item Position.
			instructionBox.Draw(spriteBatch, Position, localAlpha);
		}
	}
	#endregion
}
