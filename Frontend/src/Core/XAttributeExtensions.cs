/*
 * Reads typed values from XML attributes, treating a missing attribute as null, 0 or false and a
 * blank one as 0 or false.
 */
namespace Frontend.Core
{
    using System;
    using System.Xml.Linq;

    public static class XAttributeExtensions
    {
        public static string ReadStringValue(this XAttribute attribute)
        {
            return attribute?.Value;
        }

        public static long ReadLongValue(this XAttribute attribute)
        {
            if (string.IsNullOrWhiteSpace(attribute?.Value))
            {
                return 0;
            }

            // Non-numeric or out-of-range text throws, as long.Parse does.
            return long.Parse(attribute.Value);
        }

        public static bool ReadYesNoValue(this XAttribute attribute)
        {
            if (string.IsNullOrWhiteSpace(attribute?.Value))
            {
                return false;
            }

            // Only "yes" in any letter case is true; "true" or "1" give false.
            return attribute.Value.Equals("yes", StringComparison.OrdinalIgnoreCase);
        }
    }
}
