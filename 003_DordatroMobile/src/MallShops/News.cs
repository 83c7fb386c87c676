/*
 * Holds one news item. PublisherId links it to a MallShop Id, and GetNewsWithMallShopsNames copies
 * that shop's Name into MallShopName.
 */
using System;
using System.Collections.Generic;

namespace Dordatro.Mobile.MallShops
{
    public class News
    {
        public String Id { get; set; }
        public String Title { get; set; }
        public String Content { get; set; }
        public String ImageUri { get; set; }
        public String PublisherId { get; set; }
        public String MallShopName { get; set; }
        public IEnumerable<String> publisherHobbies { get; set; }
    }
}
