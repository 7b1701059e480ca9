/*
 * Which cached documents answer a request: those of the given type whose wire fields equal the
 * given values. With includeInServerResponse, the matches also join the server's answer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Evrario
{
    public class CacheSearchCriteria
    {
        public Type type;

        public Dictionary<string, string> fieldData = new Dictionary<string, string>();

        public bool includeInServerResponse;

        public bool Matches(Hashtable document)
        {
            if (type != null && (string)document[ServerObjectDocument.OBJECT_TYPE_KEY] != ServerObjectDocument.GetObjectType(type))
                return false;
            foreach (KeyValuePair<string, string> field in fieldData)
            {
                if (Convert.ToString(document[field.Key], CultureInfo.InvariantCulture) != field.Value)
                    return false;
            }
            return true;
        }
    }
}
