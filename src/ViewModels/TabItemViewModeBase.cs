/*
 * Adds Prism's IActiveAware to the base view model, so a tab's view model learns when its tab
 * becomes selected or deselected. Setting IsActive to a new value stores it and then raises
 * IsActiveChanged, while setting the same value does nothing.
 */
using Prism;
using Prism.Navigation;
using System;

namespace Elmezo.ViewModels
{
    public class TabItemViewModeBase : ViewModelBase, IActiveAware
    {
        public event EventHandler IsActiveChanged;
        private bool _isActive;
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                if (_isActive == value)
                    return;
                SetProperty(ref _isActive, value, RaiseIsActiveChanged);
            }
        }

        /// <summary>
        /// Protected virtual, so subclasses can react to activation before or instead of raising
        /// the event.
        /// </summary>
        protected virtual void RaiseIsActiveChanged()
        {
            IsActiveChanged?.Invoke(this, EventArgs.Empty);
        }

        public TabItemViewModeBase(INavigationService navigationService)
           : base(navigationService)
        {

        }
    }
}
