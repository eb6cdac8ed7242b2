/*
 * Holds two static flags that decide whether rendering output is produced: ShouldRender is true
 * unless disabled, and then only when a feature match was found or Processing has forced
 * rendering.
 */
using BaseLibrary;
using System.Drawing.Printing;

internal class RenderState : ProcessorBase
{
    #region Processing(object state)
    public void Processing(object state)
    {
        // Within this class, only SetForceRender can clear this again.
        forceRender = true;
    }
    #endregion

    #region Variables
        private static bool disabled;

        private static bool forceRender;
    #endregion

    #region Property internal bool Disabled
    internal static bool IsDisabled()
    {
        return disabled;
    }

    internal static void SetDisabled(bool value)
    {
        disabled = value;
    }
    #endregion

        #region Property internal bool ShouldRender
    internal static bool ShouldRender()
        {
            return (!disabled && (Matching.FeatureFlags.Matched() || forceRender));
        }
        #endregion

    #region Property internal bool ForceRender
    internal static void SetForceRender(bool c)
    {
        forceRender = c;
    }
    #endregion
}
