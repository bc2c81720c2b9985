using UnityEngine;

namespace Dreamteck.Splines
{
    /// <summary>
    /// This is a blank user script which you can use as a base for your own scripts which need to use SplineUser
    /// Feel free to rename this script and use it
    /// </summary>
    public class BlankUser : SplineUser
    {
        void Start()
        {

        }

        /// <summary>
        /// Each override calls its base so SplineUser still runs its own update and build steps.
        /// </summary>
        protected override void LateRun()
        {
            base.LateRun();
        }

        protected override void Build()
        {
            base.Build();
        }

        protected override void PostBuild()
        {
            base.PostBuild();
        }
    }
}
