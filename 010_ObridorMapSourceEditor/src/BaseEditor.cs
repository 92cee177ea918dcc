/*
 * Base form for editor panels that tracks unsaved changes and passes them up to the enclosing
 * MapSourceEditor. SetDirtyTag does nothing until FirstRun is set false, so changes made while the
 * form is first filled are ignored. After that it sets Dirty, and a true value walks the Parent
 * chain to the first MapSourceEditor and calls its setDirtyTag(true). A false value only clears
 * the local flag.
 */
using log4net;
using System.Windows.Forms;

namespace Obridor.MapSource.Editor
{
    public class BaseEditor : Obridor.Studio.Controls.FormWithScrollbars.Form, IEditor
    {

        #region Class Variables and Properties

        /// <summary>
        /// Mechanism for indicating that a control has unsaved changes.
        /// </summary>
        public virtual bool Dirty { get; set; }
        /// <summary>
        /// Starts true, so SetDirtyTag has no effect until something sets FirstRun to false.
        /// </summary>
        protected bool _firstRun = true;

        public bool FirstRun
        {
            get { return _firstRun; }
            set { _firstRun = value; }
        }

        /// <summary>
        /// Mechanism for notifying closing of child box
        /// </summary>
        public MapSourceEditor ParentContainer { get; set; }

        #endregion

        #region Methods

        public virtual void SetDirtyTag(bool isDirty)
        {
            // This is the control Parent chain, not ParentContainer.
            if (base.Parent == null)
                return;

            if (!_firstRun)
            {
                var current = base.Parent;

                Dirty = isDirty;

                if (isDirty)
                {
                    // Stops at the nearest MapSourceEditor ancestor, or at the top of the chain if
                    // there is none.
                    while (true)
                    {
                        if (current is MapSourceEditor)
                        {
                            ((MapSourceEditor)current).setDirtyTag(true);
                            break;
                        }

                        if (current.Parent != null)
                        {
                            current = current.Parent;
                        }
                        else
                            break;
                    }
                }
            }
        }

        #endregion
    }
}
