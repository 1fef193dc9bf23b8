/*
 * Fetches the available editions as soon as the model is constructed and exposes them through a
 * property that notifies bindings when the list arrives.
 */
using System;
using System.Collections.Generic;
using Calsania.WinRT.API;
using Calsania.WinRT.API.Models;
using Calsania.WinRT.Models;

namespace Calsania.WinRT.ViewModels
{
    public class RegionModel : BaseModel
    {
        #region private vars
        private List<Edition> _editions;
        #endregion

        #region public vars/properties
        public List<Edition> Editions
        {
            get { return _editions; }
            set { _editions = value; this.NotifyPropertyChanged(); }
        }
        #endregion

        #region constructor
        public RegionModel()
        {
            // Not awaited: the constructor returns before Editions is set, and Editions stays null
            // until the fetch completes.
            loadEditions();
        }
        #endregion

        private async void loadEditions()
        {
            IsLoading = true;
            Editions = await App.vineClient.GetEditionsAsync();
            IsLoading = false;
        }
    }
}
