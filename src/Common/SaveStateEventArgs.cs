/*
 * Hands SaveState handlers the dictionary they fill with state to be given back on the next visit.
 */
using System;
using System.Collections.Generic;

namespace Calsania.WinRT.Common
{
    public class SaveStateEventArgs : EventArgs
    {
        public SaveStateEventArgs(Dictionary<string, object> pageState)
        {
            PageState = pageState;
        }

        public Dictionary<string, object> PageState { get; private set; }
    }
}
