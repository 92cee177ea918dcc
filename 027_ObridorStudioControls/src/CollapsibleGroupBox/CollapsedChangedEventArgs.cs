using System;

namespace Obridor.Studio.Controls.CollapsibleGroupBox
{
    /// <summary>
    /// Passed with CollapsedChanged; Movement is the change in the group box's height, negative
    /// when it collapses and positive when it expands, and can be handed straight to
    /// ReorganiseControls.
    /// </summary>
    public class CollapsedChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Sets the definition of the args.
        /// </summary>
        /// <param name="collapsed">Is the control collapsed?</param>
        /// <param name="movement">How much the heights should change.</param>
        public CollapsedChangedEventArgs(bool collapsed, int movement)
        {
            Collapsed = collapsed;
            Movement = movement;
        }

        /// <summary>
        /// The current collapsed state of the group box.
        /// </summary>
        public bool Collapsed { get; private set; }

        /// <summary>
        /// The amount to move other controls.
        /// </summary>
        public int Movement { get; private set; }
    }
}
