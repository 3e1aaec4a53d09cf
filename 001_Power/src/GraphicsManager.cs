using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace Power {
    /// <summary>
    /// An object that manages drawing and sorting objects. Supports orthogonal sorting
    /// </summary>
    public class GraphicsManager {
        /// <summary>
        /// Per-object draw settings, kept here rather than on the drawable itself. They are looked
        /// up by object in depthVariables.
        /// </summary>
        private struct DepthContainerVariables {
            public int sheetIndex;
            public int depth;
            public DrawMethod drawMethod;
            public CameraMethod cameraMethod;
            public ShouldDraw shouldDraw;
        }

        /// <summary>
        /// Clamped addressing with point filtering. Every Begin in Draw uses this sampler.
        /// </summary>
        public SamplerState DefaultSamplerState = new SamplerState() {
            AddressU = TextureAddressMode.Clamp,
            AddressV = TextureAddressMode.Clamp,
            AddressW = TextureAddressMode.Clamp,
            Filter = TextureFilter.Point
        };

        private List<SpriteSheet> SpriteSheets;
        /// <summary>
        /// Maps a sheet name to its position in SpriteSheets. Sheets are only ever appended, so an
        /// index stored by AddDepth stays valid after later sheets are added.
        /// </summary>
        private Dictionary<string, int> indexOnName;

        private List<IDrawableObject> depthObjects;
        /// <summary>
        /// Keyed by object, so each object can be registered once. A second AddDepth for the same
        /// object throws from Dictionary.Add.
        /// </summary>
        private Dictionary<IDrawableObject, DepthContainerVariables> depthVariables;

        // Variables specific to dealing with the depth Temp Batch Buffer
        private List<TempBatchObject> tempBatchList;
        /// <summary>
        /// Number of slots in tempBatchList filled since the last SortAndDrawTemp. Slots [0,
        /// activeObjects) hold this frame's draws.
        /// </summary>
        private int activeObjects;

        /// <summary>
        /// The amount to increase the depth when a AddDepth is called
        /// </summary>
        private int culmativeDepth;
        /// <summary>
        /// Null leaves SpriteBatch on its default effect.
        /// </summary>
        private Effect effect = null;

        /// <summary>
        /// The constructor for the Graphics Manager
        /// </summary>
        public GraphicsManager() {
            // Fixed pool of ten reusable entries. DrawIntoTempBuffer ignores calls beyond ten
            // until SortAndDrawTemp empties the pool.
            int tempIDepthObjectBatchSize = 10;
            tempBatchList = new List<TempBatchObject>(tempIDepthObjectBatchSize);
            for (int i = 0; i < tempIDepthObjectBatchSize; i++) {
                tempBatchList.Add(new TempBatchObject());
            }
            depthObjects = new List<IDrawableObject>(100);
            depthVariables = new Dictionary<IDrawableObject, DepthContainerVariables>(100);

            SpriteSheets = new List<SpriteSheet>(10);
            indexOnName = new Dictionary<string, int>(10);
        }

        /// <summary>
        /// Adds multiple sheets to the internal list of Sprite Sheets
        /// </summary>
        /// <param name="spriteSheets">An array containing all the sprite sheets to be added</param>
        public void AddSheets(SpriteSheet[] spriteSheets) {
            // go through all the sheets
            for (int i = 0; i < spriteSheets.Length; i++) {
                // if it isn't already in the list
                if (!SpriteSheets.Contains(spriteSheets[i]))
                    SpriteSheets.Add(spriteSheets[i]); // add the sprite sheet in
            }
            // Rebuilt after every batch so the name lookup covers the newly added sheets.
            BuildListDictionary();
        }

        /// <summary>
        /// Adds a single sprite sheet to the internal list of Sprite Sheets
        /// </summary>
        /// <param name="spriteSheet">The Sprite Sheet to be added</param>
        public void AddSheet(SpriteSheet spriteSheet) {
            if (!SpriteSheets.Contains(spriteSheet)) {
                SpriteSheets.Add(spriteSheet);
            }

            BuildListDictionary();
        }

        private void BuildListDictionary() {
            // Rebuilt from scratch. Two different sheet instances with the same Name both pass the
            // Contains check, and the second Add here then throws.
            indexOnName.Clear();

            for (int i = 0; i < SpriteSheets.Count; i++) {
                indexOnName.Add(SpriteSheets[i].Name, i);
            }
        }

        /// <summary>
        /// Retrieves a SpriteSheet given the name of the sheet
        /// </summary>
        /// <param name="name">The name to look for</param>
        /// <returns>Returns the SpriteSheet instance if found</returns>
        public SpriteSheet GetSheetOnName(string name) {
            // An unknown name throws KeyNotFoundException rather than returning null.
            return SpriteSheets[indexOnName[name]];
        }

        /// <summary>
        /// Returns the index of a Sprite Sheet within the manager given the name
        /// </summary>
        /// <param name="name">The name of the Sprite Sheet</param>
        /// <returns>The index of the Sprite Sheet</returns>
        public int GetIndexOnName(string name) {
            return indexOnName[name];
        }

        /// <summary>
        /// Returns an animation based on the sheet name and the index of the animation
        /// </summary>
        /// <param name="sheetName">The sheet name the animation belongs to</param>
        /// <param name="animIndex">The index of the animation <see cref="SpriteSheetRuntime.SpriteSheet.AnimationNameDictionary"/></param>
        /// <returns>Returns the animation from the given sheet at the index</returns>
        public Anim GetAnim(string sheetName, int animIndex) {
            return SpriteSheets[indexOnName[sheetName]].GetAnim(animIndex);
        }

        /// <summary>
        /// Returns an annimation based on the sheet name and the name of the animation
        /// </summary>
        /// <param name="sheetName">The sheet name the animation belongs to</param>
        /// <param name="animName">The name of the animation to look for</param>
        /// <returns>The animation fromt he given sheet with the name</returns>
        public Anim GetAnim(string sheetName, string animName) {
            return SpriteSheets[indexOnName[sheetName]].GetAnim(animName);
        }

        /// <summary>
        /// Allows the user to sort the depths list by the depth of each object.
        ///</summary>
        public void SortDepths() {
            // Runs a custom indirect sort function
            // this just tells which direction to sort
            depthObjects.Sort(DepthSortFunction);
            // reverse it because we don't want the bottom most item to be drawn first
            depthObjects.Reverse();
        }

        // sorts the elements
        private int DepthSortFunction(IDrawableObject obj1, IDrawableObject obj2) {
            // we need to get the depths of the objects
            int firstDepth = depthVariables[obj1].depth;
            // then, we need to compare the depths of them
            return firstDepth.CompareTo(depthVariables[obj2].depth);
        }

        /// <summary>
        /// Sets the effect to apply to the spritebatch
        /// </summary>
        /// <param name="effect">the effect to set</param>
        public void SetEffect(Effect effect) {
            this.effect = effect;

        }

        /// <summary>
        /// Adds a Depth object to the depth drawer. Uses the current culmative depth
        /// </summary>
        /// <param name="depthObject">the depth object to add to the manager</param>
        public void AddDepth(IDrawableObject depthObject, string sheetName) {
            // A two-argument call binds to this overload rather than to the one with optional
            // parameters, so it gets AlphaBlend. A call with only the object gets NoSpriteBatch.
            AddDepth(depthObject, sheetName,DrawMethod.AlphaBlend, CameraMethod.Camera, null);
        }

        /// <summary>
        /// Adds a Depth object to the depth drawer. Uses the current cumative depth,
        /// and passes in a given drawmethod.
        /// </summary>
        /// <param name="depthObject">the depth object to add to the manager</param>
        /// <param name="drawMethod">the draw method to pass in to the manager</param>
        public void AddDepth(IDrawableObject depthObject, string sheetName = null,DrawMethod drawMethod = DrawMethod.NoSpriteBatch) {
            // With defaults this registers an object with no sheet that draws outside any
            // SpriteBatch session.
            AddDepth(depthObject, sheetName,drawMethod, CameraMethod.Camera, null);
        }

        /// <summary>
        /// Adds a Depth object to the depth drawer. Uses the current cumative depth,
        /// and passes in a given drawmethod.
        /// </summary>
        /// <param name="depthObject">the depth object to add to the manager</param>
        /// <param name="drawMethod">the draw method to pass in to the manager</param>
        public void AddDepth(IDrawableObject depthObject, string sheetName,DrawMethod drawMethod, CameraMethod cameraMethod) {
            AddDepth(depthObject, sheetName,drawMethod, cameraMethod, null);
        }

        public void AddDepth(IDrawableObject depthObject, string sheetName,DrawMethod drawMethod, CameraMethod cameraMethod, ShouldDraw shouldDraw) {
            // Each call takes the next depth, so later additions get a greater depth. After
            // SortDepths reverses the order they are drawn first, underneath earlier ones.
            this.AddDepth(depthObject, this.culmativeDepth, sheetName, drawMethod,cameraMethod, shouldDraw);
            this.culmativeDepth++;
        }

        /// <summary>
        /// An explicit depth does not advance culmativeDepth.
        /// </summary>
        public void AddDepth(IDrawableObject depthObject, int depth, string sheetName,DrawMethod drawMethod, CameraMethod cameraMethod, ShouldDraw shouldDraw) {


            DepthContainerVariables tempContainer = new DepthContainerVariables();
            tempContainer.depth = depth;
            tempContainer.drawMethod = drawMethod;
            tempContainer.cameraMethod = cameraMethod;
            tempContainer.shouldDraw = shouldDraw;
            // A null or empty name stores -1, and Draw then passes a null sheet to the object.
            if (string.IsNullOrEmpty(sheetName) == true) {
                tempContainer.sheetIndex = -1;
            } else {
                // The sheet must already be added; otherwise this throws KeyNotFoundException.
                tempContainer.sheetIndex = this.GetIndexOnName(sheetName);
            }

            this.depthObjects.Add(depthObject);
            this.depthVariables.Add(depthObject, tempContainer);
        }

        /// <summary>
        /// Removes a depth object from the manager
        /// </summary>
        /// <param name="depthObject">the depth object to remove from the manager</param>
        public void RemoveDepth(IDrawableObject depthObject) {
            // it only works if the depth object is inside the list
            if (this.depthObjects.Contains(depthObject)) {
                // first, remove the depth object itself
                this.depthObjects.Remove(depthObject);
                // and then, remove it's pointer too
                this.depthVariables.Remove(depthObject);
            }
        }

        public void Draw(SpriteBatch spriteBatch, Matrix cameraMatrix, Matrix halfCameraMatrix) {
            // Opened with AlphaBlend and the full camera to match the starting values below, so
            // leading objects with those settings need no restart.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, DefaultSamplerState, null, null, effect, cameraMatrix);

            DrawMethod currentDrawMethod = DrawMethod.AlphaBlend;
            CameraMethod currentCameraMethod = CameraMethod.Camera;
            // Tracks whether Begin is outstanding, because SpriteBatch throws on End without a
            // matching Begin.
            bool insideSpriteBatch = true;

            for (int depthObjectIndex = 0; depthObjectIndex < this.depthObjects.Count; depthObjectIndex++) {
                // get the depth object and it's variables holder
                IDrawableObject depthObject = this.depthObjects[depthObjectIndex];
                DepthContainerVariables depthVars = this.depthVariables[depthObject];

                // only draw the object if it shouldn't be hidden, or if null
                if (depthVars.shouldDraw == null || depthVars.shouldDraw()) {
                    // retrieve the sprite sheet to that object to render
                    SpriteSheet sheet = depthVars.sheetIndex == -1 ? null : this.SpriteSheets[depthVars.sheetIndex];

                    // if the draw method is changing
                    if ((currentDrawMethod != depthVars.drawMethod) || (currentCameraMethod != depthVars.cameraMethod)) {
                        // should we call end and begin again?
                        if (insideSpriteBatch) {
                            // end the current drawing sesssion
                            spriteBatch.End();
                            // Objects switching to NoSpriteBatch draw with no session open.
                            insideSpriteBatch = false;
                        }

                        // the assign new draw method is not NoSpriteBatch,
                        if (depthVars.drawMethod != DrawMethod.NoSpriteBatch) {
                            // get which blend state we want to be using
                            BlendState newBlend = BlendState.Opaque;
                            // Any draw method not listed falls back to Opaque.
                            switch (depthVars.drawMethod) {
                                case DrawMethod.NoBlend:
                                    newBlend = BlendState.Opaque;
                                    break;
                                case DrawMethod.AlphaBlend:
                                    newBlend = BlendState.AlphaBlend;
                                    break;
                                case DrawMethod.AdditiveBlend:
                                    newBlend = BlendState.Additive;
                                    break;
                            }

                            // Any camera method not listed falls back to the identity transform.
                            Matrix newCameraMatrix = Matrix.Identity;
                            switch (depthVars.cameraMethod) {
                                case CameraMethod.NoCamera:
                                    newCameraMatrix = Matrix.Identity;
                                    break;
                                case CameraMethod.HalfCamera:
                                    newCameraMatrix = halfCameraMatrix;
                                    break;
                                case CameraMethod.Camera:
                                    newCameraMatrix = cameraMatrix;
                                    break;
                            }

                            // start the drawing session back up again
                            spriteBatch.Begin(SpriteSortMode.Deferred, newBlend, DefaultSamplerState, null, null, effect, newCameraMatrix);
                            insideSpriteBatch = true;
                        }

                        // set the current draw method
                        currentDrawMethod = depthVars.drawMethod;
                        // Recorded even for NoSpriteBatch, so consecutive NoSpriteBatch objects do
                        // not try to End again.
                        currentCameraMethod = depthVars.cameraMethod;
                    }
                    // finally, call the next object's drawing method
                    depthObject.Draw(spriteBatch, sheet);
                }
            }

            // end the current sprite batch session, if there's one
            if (insideSpriteBatch) {
                // Closes the last session so the next frame's Begin does not throw.
                spriteBatch.End(); insideSpriteBatch = false;
            }
        }

        public void DrawIntoTempBuffer(Texture2D texture, Vector2 position, Rectangle sourceRectangle, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth) {
            // Pool full: the draw is silently dropped.
            if (activeObjects >= tempBatchList.Count)
                return;

            // grab the first in-active TempBatchObject
            TempBatchObject batchObject = tempBatchList[activeObjects];

            batchObject.texture = texture;
            batchObject.position = position;
            batchObject.sourceRectangle = sourceRectangle;
            batchObject.color = color;
            batchObject.rotation = rotation;
            batchObject.origin = origin;
            batchObject.scale = scale;
            batchObject.effects = effects;
            batchObject.layerDepth = layerDepth;
            // The slot is filled in place, so no allocation happens per draw.
            batchObject.active = true;

            // go to the next inactive item
            activeObjects++;
        }

        /// <summary>
        /// Sorting uses TempBatchObject's own comparison and covers the whole pool.
        /// </summary>
        public void SortAndDrawTemp(SpriteBatch spriteBatch) {
            // sort, then draw all the objects inside them
            tempBatchList.Sort();

            // Only the slots filled this frame are drawn and cleared.
            for (int i = 0; i < activeObjects; i++) {
                var obj = tempBatchList[i];
                spriteBatch.Draw(obj.texture, obj.position, obj.sourceRectangle, obj.color, obj.rotation, obj.origin, obj.scale, obj.effects, obj.layerDepth);

                // clears up the item so it can be used later
                obj.Clear();
            }
            // Resets the pool so filling starts again at slot 0.
            activeObjects = 0;
        }
    }
}
