/*
 * Tracks whether the UI is in Menu or Pane mode and announces the mode as UIModeChangedEventArgs
 * through EventMediatorFacade. The constructor and the Mode setter change the mode without
 * publishing. SetMenuModeAndNotify, SetPaneModeAndNotify, ToggleMode and NotifyMode each publish
 * the current value.
 */
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorInterface;
using System;


namespace Torrimex.Navsuite.SharedLocalModules
{
    #region UIModeChanged

    [Serializable]
    public class UIModeChangedEventArgs : PublishableEventArgs
    {
        /// <summary>
        /// The mode is passed to the base class as a one-element object array.
        /// </summary>
        public UIModeChangedEventArgs(UIMode mode)
            : base(new object[] { mode }) // Supply the parameter in the base class constructor
        {
        }
    }
    #endregion UIModeChanged


    #region UIModeHandler
    /// <summary>
    /// Handles the provider independent UI state specifically mode:
    /// </summary>
    public class UIModeHandler : SharedModule
    {
        #region Construction
        /// <summary>
        /// Constructor.
        /// </summary>
        public UIModeHandler()
        {
            this.Mode = UIMode.Menu;
        }
        #endregion

        #region Public
        public UIMode Mode
        {
            get { return _Mode; }
            set
            {
                _Mode = value;
            }
        }
        public void SetMenuModeAndNotify()
        {
            _Mode = UIMode.Menu;
            this.NotifyMode();
        }
        public void SetPaneModeAndNotify()
        {
            _Mode = UIMode.Pane;
            this.NotifyMode();
        }
        public UIMode ToggleMode()
        {
            // Pane switches to Menu. Any other value, including Menu, switches to Pane.
            _Mode = (_Mode == UIMode.Pane ? UIMode.Menu : UIMode.Pane);
            this.NotifyMode();
            return _Mode;
        }
        /// <summary>
        /// Publishes even when the mode has not changed, so repeated calls send repeated events.
        /// </summary>
        public void NotifyMode()
        {
            EventMediatorFacade.Publish(new UIModeChangedEventArgs(_Mode));
        }
        #endregion

        #region Members
        private UIMode _Mode;
        #endregion

    }
    #endregion UIModeHandler
}
