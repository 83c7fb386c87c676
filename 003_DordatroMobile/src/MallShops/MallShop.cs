/*
 * Holds one mall shop. GetMallShopsWithCurrentNews assigns CurrentNews by matching a news item's
 * PublisherId against this Id.
 */
using System;
using System.Collections.Generic;

namespace Dordatro.Mobile.MallShops
{
    public class MallShop
    {
        public String Id { get; set; }
        public String Name { get; set; }
        public String ImageUri { get; set; }
        public String WebSiteUri { get; set; }
        public IEnumerable<String> Hobbies { get; set; }
        public IEnumerable<String> HobbiesLabels { get; set; }
		public String ConcatenatedHobbiesLabels { get; set; }
        public News CurrentNews { get; set; }
    }
}
