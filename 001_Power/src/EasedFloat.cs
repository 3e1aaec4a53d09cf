/*
 * Moves a float toward a target over transitionTime seconds, calling the ease function with
 * elapsed time, start, change and duration. Setting Value starts a transition that Update advances
 * each frame, while AbsoluteValue jumps straight to a value and cancels any transition.
 */
using Microsoft.Xna.Framework;

namespace Power
{
   public class EasedFloat
   {
      #region Variables
      private float internalValue;
      private float targetValue;

      private float startValue;
      private EaseFunction ease;
      private bool isTransitioning;

      private float currentTime;
      private float transitionTime;
      #endregion

      #region Properties
      public float Value
      {
         get { return internalValue; }
         // Starts from the value shown now, so a change made mid-transition eases on from the
         // partly eased value rather than from the old target.
         set
         {
            startValue = internalValue;
            targetValue = value;
            currentTime = 0;
            isTransitioning = true;
         }
      }

      public float AbsoluteValue
      {
         get { return targetValue; }
         set
         {
            internalValue = value;
            targetValue = value;
            if (isTransitioning)
               isTransitioning = false;
         }
      }

      public float TransitionTime
      {
         get { return transitionTime; }
         set
         {
            // Scales elapsed time so the same fraction of the transition is done: 0.5 of 2 seconds
            // becomes 0.75 of 3 seconds.
            if (isTransitioning)
               currentTime = value * currentTime / transitionTime;

            transitionTime = value;
         }
      }

      public EaseFunction EaseFunction
      {
         get { return ease; }
         set { ease = value; }
      }
      #endregion

      #region Constructor
      public EasedFloat(float transitionTime)
      {
         this.transitionTime = transitionTime;
         ease = Ease.linear;
      }

      public EasedFloat(float transitionTime, EaseFunction ease)
      {
         this.transitionTime = transitionTime;
         this.ease = ease;
      }

      #endregion
      #region Updating
      public void Update(float elapsed)
      {
         if (isTransitioning)
         {
            currentTime += elapsed;
            // Past transitionTime the value snaps to the exact target, so rounding in the ease
            // function cannot leave it short.
            if (currentTime > transitionTime)
            {
               isTransitioning = false;
               internalValue = targetValue;
            }
            else
            {
               internalValue = ease(currentTime, startValue,
                   (targetValue - startValue), transitionTime);
            }
         }
      }
      #endregion

   }
}
