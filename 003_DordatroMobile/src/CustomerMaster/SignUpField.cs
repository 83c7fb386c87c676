/*
 * Describes one sign-up form field: label, field key, required flag, ordering position, input kind
 * from FieldType, and a list of string values.
 */
using System.Collections.Generic;

namespace Dordatro.Mobile.CustomerMaster
{
    public enum FieldType
    {
        Text,
        Date,
        StoreLocator,
        Select
    }

    public class SignUpField
    {
        public string Label { get; set; }

        public string Field { get; set; }

        public bool Required { get; set; }

        public int Position { get; set; }

        public FieldType Type { get; set; }

        public IEnumerable<string> Values { get; set; }
    }
}
