/*
 * Drives a small vertical menu of MenuItem objects, which stays inactive until CreateMiniMenu
 * supplies a list and a highlighted index. Pad or keyboard input and mouse input move a single
 * highlight and report selections through onSelected. On cancel, or on selection when
 * destroyOnSelect is set, they call DestroyMiniMenu, which drops the list and calls onDestroyed.
 * The layout and formatting methods throw unless the menu is active, so they must follow
 * CreateMiniMenu. Update and Draw do nothing while the menu is inactive.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SpriteSheetRuntime;

using Power;

namespace Solar2 {
	class StandardMiniMenu {
		AudioManager audioManager;

		bool miniMenuActive = false;
		List<MenuItem> miniMenu;
		int highlightedMiniItem = 0;

		bool destroyOnSelect;
		SelectedOptionChanged onSelected;
		MenuItemSelected onDestroyed;

		public bool MenuActive { get { return miniMenuActive; } }

		public StandardMiniMenu(AudioManager audioManager, bool destroyOnSelect, SelectedOptionChanged onSelected, MenuItemSelected onDestroyed) {
			this.audioManager = audioManager;
			this.destroyOnSelect = destroyOnSelect;
			this.onSelected = onSelected;
			this.onDestroyed = onDestroyed;
		}

		/// <summary>
		/// currentHighlighted must be a valid index into menu. The list is held by reference, so
		/// later changes the caller makes to it show up here.
		/// </summary>
		public void CreateMiniMenu(List<MenuItem> menu, int currentHighlighted) {
			miniMenu = menu;
			highlightedMiniItem = currentHighlighted;
			miniMenu[highlightedMiniItem].SetHighlighted(true);
			miniMenuActive = true;
		}

		public void InitMediumMiniMenu(Vector2 menuPos) {
			if(!miniMenuActive) { throw new Exception("Mini Menu must be initiated to init it"); }

			// Items are stacked with a 4 unit gap using the tallest item's height, so a height of
			// 20 places items at 0, 24 and 48 below menuPos. Each hit area starts 5 left and 3 up,
			// and is 10 wider and 2 taller than the widest and tallest item.
			int width = MenuItem.WidestWidth(miniMenu);
			int height = MenuItem.HighestHeight(miniMenu);

			for(int i = 0; i < miniMenu.Count; i++) {
				miniMenu[i].Position = menuPos + new Vector2(0, i * (height + 4));
				miniMenu[i].HitAreaOnSet(-5, -3, width + 10, height + 2);
			}
		}

		public void InitFormatting(float textBoxWidth, TextBoxAlign align) {
			if(!miniMenuActive) { throw new Exception("Mini Menu must be initiated to init it"); }
			for(int i = 0; i < miniMenu.Count; i++) {
				miniMenu[i].TextBox.TextBoxWidth = textBoxWidth;
				miniMenu[i].TextBox.SetAlign(align);
			}
		}

		public void DestroyMiniMenu() {
			miniMenuActive = false;
			miniMenu = null;

			if(onDestroyed != null) {
				onDestroyed();
			}
		}

		public void HandleInput(InputState input, PlayerIndex? ControllingPlayer) {
			if(!miniMenuActive) { return; }

			// Up and down wrap around: down from the last item goes to 0, and up from 0 goes to
			// Count - 1.
			if(input.IsMenuDown(ControllingPlayer)) {
				var nextItem = highlightedMiniItem;
				nextItem++;

				if(nextItem >= miniMenu.Count) {
					nextItem = 0;
				}

				UpdateHighlightedMiniItem(nextItem);
			} else if(input.IsMenuUp(ControllingPlayer)) {
				var nextItem = highlightedMiniItem;
				nextItem--;

				if(nextItem < 0) {
					nextItem = miniMenu.Count - 1;
				}

				UpdateHighlightedMiniItem(nextItem);
			} else {
				PlayerIndex tmpPlayerIndex;
				if(input.IsMenuSelect(ControllingPlayer, out tmpPlayerIndex)) {
					miniMenu[highlightedMiniItem].Selected();

					if(onSelected != null) {
						onSelected(highlightedMiniItem);
					}

					if(destroyOnSelect) {
						DestroyMiniMenu();
					}
				} else if(input.IsMenuCancel(ControllingPlayer, out tmpPlayerIndex)) {
					// Cancel plays menu_back and always tears the menu down, whatever
					// destroyOnSelect says.
					audioManager.PlayBasicCue("menu_back");
					DestroyMiniMenu();
				}
			}
		}
		public void MouseInput(Vector2 mousePosition, bool mouseClicked) {
			if(!miniMenuActive) { return; }

			for(int i = 0; i < miniMenu.Count; i++) {
				// Hovering highlights an item even without a click. A click handles only the first
				// item under the mouse. With destroyOnSelect the method returns right after
				// destroying, because miniMenu is then null and the loop must not read it again.
				if(miniMenu[i].MouseOver(mousePosition)) {
					UpdateHighlightedMiniItem(i);
				}

				if(miniMenu[i].MouseOver(mousePosition) && mouseClicked) {
					miniMenu[i].Selected();
					if(onSelected != null) {
						onSelected(i);
					}

					if(!destroyOnSelect) { break; }
						
					DestroyMiniMenu();
					return;
				}
			}
		}

		private void UpdateHighlightedMiniItem(int newMiniHighlightedItem) {
			// Returning on an equal index keeps the same item from being unhighlighted and then
			// highlighted again.
			if(newMiniHighlightedItem == highlightedMiniItem) { return; }
			miniMenu[highlightedMiniItem].SetHighlighted(false);
			highlightedMiniItem = newMiniHighlightedItem;
			miniMenu[highlightedMiniItem].SetHighlighted(true);
		}

		public void Update(float elapsed) {
			if(!miniMenuActive) { return; }

			for(int i = 0; i < miniMenu.Count; i++) {
				miniMenu[i].Update(elapsed);
			}
		}

		public void Draw(SpriteBatch spriteBatch, SpriteSheet sheet, float localAlpha) {
			if(!miniMenuActive) { return; }

			for(int i = 0; i < miniMenu.Count; i++) {
				miniMenu[i].Draw(spriteBatch, sheet, localAlpha);
			}
		}
	}
}
