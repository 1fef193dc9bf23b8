/*
 * Carries to LoadState handlers the parameter passed with the navigation and the state dictionary
 * saved when the page was last left.
 */
using System;
using System.Collections.Generic;

namespace Calsania.WinRT.Common
{
    public class LoadStateEventArgs : EventArgs
    {
        public LoadStateEventArgs(object navigationParameter, Dictionary<string, object> pageState)
        {
            NavigationParameter = navigationParameter;
            PageState = pageState;
        }

        public object NavigationParameter { get; private set; }

        public Dictionary<string, object> PageState { get; private set; }
    }
}
