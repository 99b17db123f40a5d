/*
 * Turns a JSON object string into a name-to-value dictionary using JavaScriptSerializer, creating
 * a new serializer on each call.
 */
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace IxraVan
{
    public class JSONParser
    {
        /// <summary>
        /// parse a JSON string
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public IDictionary<string, object> parseString(string request)
        {
            JavaScriptSerializer js = new JavaScriptSerializer();
            return js.Deserialize<IDictionary<string, object>>(request);
        }
    }
}
