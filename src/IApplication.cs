/*
 * Declares the application contract: an ApplicationState of Initial, Editing or Solution, a
 * settable Dirty flag, a read-only Model, and an undo stack taking IApplicationData values, which
 * can copy themselves through Duplicate.
 */
using System;

namespace Solrator
{
    #region Enumerables

    /// <summary>
    /// Application States
    /// </summary>
    public enum ApplicationState
    {
        Initial,

        Editing,

        Solution
    }
    #endregion

    #region Interfaces
    public partial interface IApplicationData
    {
        #region Methods
        IApplicationData Duplicate();
        #endregion
    }

    public interface IApplication
    {
        #region Properties
        Boolean Dirty { get; set; }
        Model Model { get; }
        ApplicationState State { get; }
        #endregion

        #region Methods
        void PushUndoStack(IApplicationData value);
        #endregion
    }
    #endregion
}
