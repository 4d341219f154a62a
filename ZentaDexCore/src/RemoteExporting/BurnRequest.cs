using System;
using System.Collections.Generic;

namespace ZentaDex.Core.RemoteExporting
{
    class BurnRequest
    {
        /// <summary>
        /// Each new instance gets a fresh GUID. A value set afterwards, such as by a deserializer,
        /// replaces it.
        /// </summary>
        public string BurnRequestId { get; set; } = Guid.NewGuid().ToString();
        public List<BurnItem> BurnItems { get; set; } = new List<BurnItem>();
        public bool DeleteSourceFilesOnCompletion { get; set; }

        /// <summary>
        /// The string that will be displayed in the "Writing X of 3" section of the Burning Progress screen
        /// e.g. "Writing Files", "Writing Layer 1", etc.
        /// </summary>
        public string CurrentStatus { get; set; }

        public string BurnerPromptText { get; set; }
    }
}
