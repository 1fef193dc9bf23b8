/*
 * Describes a selectable edition with bindable selection state, and wraps the list of editions the
 * API returns.
 */
using System.Collections.Generic;
using Calsania.WinRT.Models;
using Newtonsoft.Json;

namespace Calsania.WinRT.API.Models
{
    public class Edition : BaseModel
    {
        public string editionId { get; set; }
        public string name { get; set; }
        private bool _curr;
        [JsonIgnore]
        public bool isCurrent { get { return _curr; } set { _curr = value; NotifyPropertyChanged("isCurrent"); } }
        /// <summary>
        /// True when this edition matches the client's current edition; it is recomputed on each
        /// read and raises no notification.
        /// </summary>
        [JsonIgnore]
        public bool IsSystemRegion { get { return editionId == App.vineClient.CurrentEdition; } }
    }

    public class EditionResponse : BaseResponse
    {
        public List<Edition> data { get; set; }
    }


}
