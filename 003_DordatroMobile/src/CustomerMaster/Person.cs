/*
 * Data holders for a member's record and for a bare reference to a member by Id. Each property is
 * a plain auto-property with no checks, so any of them may be left null, Birthdate included
 * through its nullable type.
 */
using System;
using System.Collections.Generic;
using Dordatro.Mobile.Games;

namespace Dordatro.Mobile.CustomerMaster
{
    /// <summary>
    /// A member as the customer master holds it. FirstName and LastName come from PersonBase.
    /// </summary>
    public class Person : PersonBase
    {
        public string Id { get; set; }

        public string Civility { get; set; }

        public DateTime? Birthdate { get; set; }

        public string Email { get; set; }

        public string Mobile { get; set; }

        public string Address1 { get; set; }

        public string ZipCode { get; set; }

        public string City { get; set; }

        public LoyaltyInformation Loyalty { get; set; }

        public MobileApp MobileApp { get; set; }

        public StoreInformation Store { get; set; }

        public IEnumerable<string> Hobbies { get; set; }
    }

    public class PersonSummary
    {
        public string Id { get; set; }
    }
}
